/*
 * Base page control that sets Tahoma 9.5 and DPI auto-scaling in its layout code, then applies the
 * application's child-form colors after the base load runs.
 */
using WUL.Ctrls;
using System.Drawing;
using WUL.Core;
using WUL.Configuration;

namespace GarbeMex
{
    public class BasePage : GUserControl
    {
        public BasePage()
        {
            InitializeComponent();
        }

        protected override void OnLoad(System.EventArgs e)
        {
            base.OnLoad(e);
            AppHelpers.SetChildFormColor(this);
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Font = new Font("Tahoma", 9.5f);
            this.Name = "BasePage";
            this.ResumeLayout(false);
        }
    }

}
