// Stand-in for the maker's usage tracking service (Syromex.CBS): it sends nothing and only logs.
using System.Diagnostics;

namespace Syromex.CBS
{
    public enum TrackingState
    {
        kv_dr_Installed,
        kv_dr_Uninstalled
    }

    public static class UsageTracker
    {
        public static void Start(TrackingState state, int productId, string version)
        {
            Trace.WriteLine(string.Format("[UsageTracker] Start {0} {1} {2}", state, productId, version));
        }

        public static void Stop()
        {
            Trace.WriteLine("[UsageTracker] Stop");
        }
    }
}
