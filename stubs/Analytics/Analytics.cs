// Stand-in for the maker's analytics service: it sends nothing, it only logs each event and its details.
using System;
using System.Diagnostics;

namespace GarbeMex
{
    public static class Analytics
    {
        public static void Track(Enum action, object info = null)
        {
            Trace.WriteLine(string.Format("[Analytics] {0} {1}", action, info));
        }
    }
}
