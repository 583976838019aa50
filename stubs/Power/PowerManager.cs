// Stand-in for the operating system's power calls (shut down, sleep) behind the "when all tasks are complete" action.
// It never powers the machine off: it only logs the request.
using System.Diagnostics;

public static class PowerManager
{
    public static void Shutdown()
    {
        Trace.WriteLine("[PowerManager] Shutdown requested (stand-in: the machine stays on)");
    }

    public static void Sleep()
    {
        Trace.WriteLine("[PowerManager] Sleep requested (stand-in: the machine stays on)");
    }
}
