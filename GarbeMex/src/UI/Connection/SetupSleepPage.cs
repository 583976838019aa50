/*
 * Shows a fixed page telling the user that the device is asleep or badly connected, with two
 * numbered tips, a divider line and an illustration over a stretched background. The constructor
 * builds the layout and then keeps the given DeviceConnection.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using WUL.Localization;
using WUL.CommonFunctions;
using WUL.Ctrls;

namespace UI.Connection
{
    /// <summary>
    /// Summary description for SetupSleepPage.
    /// </summary>
    public class SetupSleepPage : GarbeMex.BasePage
    {
        private  System.ComponentModel.IContainer components;
        private WUL.Ctrls.GImage gImage1;
        private WUL.Ctrls.GLabel labSleepTitle;
        private GLabel labTip1;
        private GLabel labTip2;
        private GImage imgSleep2;
        private GImage imgHline;

        /// <summary>
        /// Connection passed to the constructor and held for the life of the page.
        /// </summary>
        private  DeviceConnection device;

        protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			// The base class gets the call in both the disposing and the finalizing paths, so its
			// own resources are released either way.
			base.Dispose( disposing );
        }

        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.labSleepTitle = new WUL.Ctrls.GLabel();
            this.labTip1 = new WUL.Ctrls.GLabel();
            this.gImage1 = new WUL.Ctrls.GImage();
            this.labTip2 = new WUL.Ctrls.GLabel();
            this.imgSleep2 = new WUL.Ctrls.GImage();
            this.imgHline = new WUL.Ctrls.GImage();
            ((System.ComponentModel.ISupportInitialize)(this.gImage1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.imgSleep2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.imgHline)).BeginInit();
            this.SuspendLayout();
            // 
            // labSleepTitle
            // 
            this.labSleepTitle.AutoHeight = true;
            this.labSleepTitle.Font = new System.Drawing.Font("Tahoma", 14F);
            this.labSleepTitle.ForeColor = System.Drawing.Color.Black;
            this.labSleepTitle.Location = new System.Drawing.Point(332, 158);
            this.labSleepTitle.Name = "labSleepTitle";
            this.labSleepTitle.Size = new System.Drawing.Size(519, 46);
            this.labSleepTitle.Text = "Oops! Your device is sleeping or not well connected. Here are some tips.";
            this.labSleepTitle.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
            // 
            // labTip1
            // 
            this.labTip1.ForeColor = System.Drawing.Color.Black;
            this.labTip1.Location = new System.Drawing.Point(333, 274);
            this.labTip1.Name = "labTip1";
            this.labTip1.Size = new System.Drawing.Size(519, 30);
            this.labTip1.Text = "1. Reconnect this Android device to this PC via USB.";
            // 
            // gImage1
            // 
            this.gImage1.Anchor = (System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right));
            this.gImage1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gImage1.Location = new System.Drawing.Point(0, 0);
            this.gImage1.Name = "gImage1";
            this.gImage1.Size = new System.Drawing.Size(948, 545);
            this.gImage1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.gImage1.SkinName = "DeviceInfoBkg";
            this.gImage1.TabIndex = 1;
            // 
            // labTip2
            // 
            this.labTip2.ForeColor = System.Drawing.Color.Black;
            this.labTip2.Location = new System.Drawing.Point(333, 310);
            this.labTip2.Name = "labTip2";
            this.labTip2.Size = new System.Drawing.Size(519, 41);
            this.labTip2.TabIndex = 4;
            this.labTip2.Text = "2. Si la versión de su Android es 4.2.2 o superior, autorice a su PC en su dispos"
                +"itivo como se muestra en la siguiente imagen.";
            // 
            // imgSleep2
            // 
            this.imgSleep2.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.imgSleep2.Location = new System.Drawing.Point(94, 93);
            this.imgSleep2.Name = "imgSleep2";
            this.imgSleep2.Size = new System.Drawing.Size(148, 372);
            this.imgSleep2.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.imgSleep2.SkinName = "imgConnectFail";
            this.imgSleep2.TabIndex = 3;
            // 
            // imgHline
            // 
            this.imgHline.Location = new System.Drawing.Point(336, 240);
            this.imgHline.Name = "imgHline";
            this.imgHline.Size = new System.Drawing.Size(519, 2);
            this.imgHline.SkinName = "imgLine";
            this.imgHline.TabIndex = 5;
            // 
            // SetupSleepPage
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.GControls.Add(this.gImage1);
            this.GControls.Add(this.labTip1);
            this.GControls.Add(this.labSleepTitle);
            this.GControls.Add(this.imgSleep2);
            this.GControls.Add(this.labTip2);
            this.GControls.Add(this.imgHline);
            this.Name = "SetupSleepPage";
            this.Size = new System.Drawing.Size(948, 545);
            ((System.ComponentModel.ISupportInitialize)(this.gImage1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.imgSleep2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.imgHline)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
		#endregion

        public SetupSleepPage( DeviceConnection deviceConnection )
        {
            InitializeComponent();
            // Assigned after InitializeComponent, so the field is still null while the controls
            // are being built.
            device = deviceConnection;
        }
        


    }
}
