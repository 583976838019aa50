/*
 * Shows two centred labels on a fixed 913 x 485 page, and their texts are set each time the
 * language changes. The title comes from TitleFormat filled with the device's display name, and
 * the tip comes from TipText. Both properties are virtual, so a subclass such as iOSRecoveryPage
 * keeps this layout with its own texts.
 */
using System.Drawing;
using System.Windows.Forms;
using WUL.Ctrls;
using WUL.Localization;

namespace UI.Connection
{
    /// <summary>
    /// Guide for an Android device that waits for "Allow USB debugging?" to be accepted; the next device step leaves it.
    /// </summary>
    public class SetupAuthPage : GarbeMex.BasePage
    {
        private GLabel labTitle;
        private GLabel labTip;
        private DeviceConnection device;

        public SetupAuthPage(DeviceConnection device)
        {
            this.InitializeComponent();
            this.device = device;
        }

        protected override void OnLanguageChanged(System.EventArgs args)
        {
            base.OnLanguageChanged(args);
            // Reads the text through the virtual property, so a subclass's override takes effect
            // here.
            this.labTitle.Text = string.Format(this.TitleFormat, this.device.GetInfo().DisplayName);
            this.labTip.Text = this.TipText;
        }

        /// <summary>The page's title, {0} being the device's name.</summary>
        protected virtual string TitleFormat
        {
            get { return ML.GetText("INF_AndroidAuthTitle", "Please allow USB debugging on {0}"); }
        }

        protected virtual string TipText
        {
            get { return ML.GetText("INF_AndroidAuthTip", "Tap \"Always allow from this computer\" and then \"OK\" in the \"Allow USB debugging?\" pop-up on your device."); }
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
            this.Name = "SetupAuthPage";
            this.Size = new Size(913, 485);
            this.ResumeLayout(false);
        }
    }
}
