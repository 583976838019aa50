// Stand-in for the maker's licence service client ("ProductClient") and its key check (WSProductReg). The real ones
// talk to the maker's licence server; this one only keeps the product id and logs. It never registers a copy: every
// key and every activation is refused (ClientCheckStatus.Invalid).
using System.Diagnostics;
using System.Threading;

namespace ZALRELIN.Common
{
    public enum ClientCheckStatus
    {
        Valid,
        Invalid,
        Revoked,
        Notice
    }

    public enum RegisterMode
    {
        Activate
    }

    public delegate void CheckCallback(ClientCheckStatus status, string message);

    /// <summary>The key check of the maker's registration service: no key is known, so every key is refused.</summary>
    public static class WSProductReg
    {
        public static bool DoRegistration(string email, string name, string code)
        {
            Trace.WriteLine("[WSProductReg] DoRegistration " + email + ": refused");
            return false;
        }
    }

    public static class LicenseService
    {
        public enum ProductState
        {
            kv_dr_Installed,
            kv_dr_Uninstalled
        }

        private static int productId;

        private static CheckCallback checkComplete;

        /// <summary>Subscribes to the end of an activation or check.</summary>
        public static void c(CheckCallback callback)
        {
            checkComplete += callback;
        }

        /// <summary>Unsubscribes from the end of an activation or check.</summary>
        public static void b(CheckCallback callback)
        {
            checkComplete -= callback;
        }

        /// <summary>Starts the online activation; its answer, always a refusal here, comes on a worker thread.</summary>
        public static void b(string email, string machineId, RegisterMode mode)
        {
            Trace.WriteLine(string.Format("[LicenseService] {0} {1} on {2}: refused", mode, email, machineId));
            ThreadPool.QueueUserWorkItem(delegate
            {
                CheckCallback callback = checkComplete;
                if (callback != null)
                {
                    callback(ClientCheckStatus.Invalid, "The licence service refused the activation: the registration code is not valid.");
                }
            });
        }

        /// <summary>Reports a completed registration to the licence service.</summary>
        public static void h(string email, string code)
        {
            Trace.WriteLine("[LicenseService] registration reported for " + email);
        }

        public static void Init(int id, string version, string channel)
        {
            productId = id;
            Trace.WriteLine(string.Format("[LicenseService] Init product {0} version {1}", id, version));
        }

        public static void Start()
        {
            Trace.WriteLine("[LicenseService] Start: unregistered");
        }

        public static void SetProductId(int id)
        {
            productId = id;
        }

        public static void ReportInstallState(string productName, ProductState state)
        {
            Trace.WriteLine(string.Format("[LicenseService] {0} {1}", productName, state));
        }

        public static void RefreshProduct(int id)
        {
            productId = id;
        }

        /// <summary>The licence server of this stand-in knows no key: no copy is registered.</summary>
        public static bool IsRegistered()
        {
            return false;
        }

        public static void Stop()
        {
            Trace.WriteLine("[LicenseService] Stop");
        }

        public static void SaveState()
        {
        }

        public static void Release()
        {
        }
    }
}
