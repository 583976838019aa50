// Stand-in for the maker's WUL browser switches, which set Internet Explorer feature keys in the registry. The
// stand-in GWebBrowser has no engine to tune, so there is nothing to switch.
namespace WUL.Ctrls
{
    public static class BrowserSettings
    {
        public static void HideBrowserEvent()
        {
        }

        public static void KeepKeyboardFocusEvent(bool enable)
        {
        }

        public static void EnableStyleOptimizeEvent(bool enable)
        {
        }
    }
}
