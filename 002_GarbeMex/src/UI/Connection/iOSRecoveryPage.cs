using System.Drawing;
using System.Windows.Forms;
using WUL.Ctrls;
using WUL.Localization;

namespace UI.Connection
{
    /// <summary>
    /// Shown when the iOS device is in Recovery mode; a later device event leaves it.
    /// </summary>
    public class iOSRecoveryPage : GarbeMex.BasePage
    {
        private GLabel labTitle;
        private GLabel labTip;
        private DeviceConnection device;

        public iOSRecoveryPage(DeviceConnection device)
        {
            this.InitializeComponent();
            this.device = device;
        }

        protected override void OnLanguageChanged(System.EventArgs args)
        {
            base.OnLanguageChanged(args);
            this.labTitle.Text = string.Format(ML.GetText("INF_iOSRecoveryTitle", "{0} is in Recovery mode"), this.device.GetInfo().DisplayName);
            this.labTip.Text = ML.GetText("INF_iOSRecoveryTip", "Restore the device or exit Recovery mode with iTunes, then un-plug and plug the USB cable.");
        }

        private void InitializeComponent()
        {
            this.labTitle = new GLabel();
            this.labTip = new GLabel();
            this.SuspendLayout();
            this.labTitle.Font = new Font("Tahoma", 15F);
            this.labTitle.ForeColor = Color.Black;
            this.labTitle.Location = new Point(100, 160);
            this.labTitle.Size = new Size(700, 30);
            this.labTitle.TextAlign = ContentAlignment.TopCenter;
            this.labTip.ForeColor = Color.Black;
            this.labTip.Location = new Point(100, 210);
            this.labTip.Size = new Size(700, 60);
            this.labTip.TextAlign = ContentAlignment.TopCenter;
            this.GControls.Add(this.labTitle);
            this.GControls.Add(this.labTip);
            this.Name = "iOSRecoveryPage";
            this.Size = new Size(913, 485);
            this.ResumeLayout(false);
        }
    }
}
