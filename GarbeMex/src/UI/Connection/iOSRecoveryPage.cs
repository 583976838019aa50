using WUL.Localization;

namespace UI.Connection
{
    /// <summary>
    /// Shown when the iOS device is in Recovery mode; a later device event leaves it. The layout is SetupAuthPage's.
    /// </summary>
    public class iOSRecoveryPage : SetupAuthPage
    {
        public iOSRecoveryPage(DeviceConnection device) : base(device)
        {
            // Set after the base constructor, so this name replaces the one the base layout gives.
            this.Name = "iOSRecoveryPage";
        }

        protected override string TitleFormat
        {
            // Title format; translations must keep the single {0} placeholder.
            get { return ML.GetText("INF_iOSRecoveryTitle", "{0} is in Recovery mode"); }
        }

        protected override string TipText
        {
            get { return ML.GetText("INF_iOSRecoveryTip", "Restore the device or exit Recovery mode with iTunes, then un-plug and plug the USB cable."); }
        }
    }
}
