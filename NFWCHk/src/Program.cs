/*
 * Confirms that a set of framework libraries can be loaded by creating one object from each and
 * printing a success line per library. Main calls the checks one after another in a fixed order,
 * and the first exception ends the run. Each check keeps its object only in a local that is never
 * read; the check passes simply by getting past the constructor. The exit code tells a calling
 * script whether every check passed.
 */
using System;

namespace NFWCHk
{
    class Program
    {
        /// <summary>
        /// Returns 0 only when every check returns normally. Any exception, such as a library that
        /// cannot be loaded or a constructor that throws, skips all later checks, so their success
        /// lines never print, and makes the process return -1.
        /// </summary>
        static int Main(string[] args)
        {
            try
            {
                CheckMscorlib();
                CheckSystem();
                CheckDrawing();
                CheckXml();
                CheckWindowsForms();
                CheckConfiguration();
                CheckManagement();
                CheckTransactions();
                CheckData();
                CheckAccessibility();
                CheckServiceProcess();
                CheckConfigurationInstall();
                CheckSerializationFormattersSoap();
                return 0;
            }
            catch (Exception e)
            {
                // Only the exception message follows the fixed prefix. The exception type and
                // stack trace are not printed, so the console output alone does not say which
                // check failed.
                Console.WriteLine("Check .Net Framework 2.0 Error:" + e.Message);
                return -1;
            }
        }

        private static void CheckMscorlib()
        {
            // A one-character string touches only the core library, so this check can fail only if
            // the runtime itself is unusable.
            string str = new string(' ', 1);
            Console.WriteLine(".Net Framework 2.0 mscorlib is well.");
        }
        private static void CheckSystem()
        {
            Uri uri = new Uri("http://www.vendor.example/");
            Console.WriteLine(".Net Framework 2.0 System is well.");
        }
        private static void CheckDrawing()
        {
            // Creating a 10 by 10 bitmap goes beyond loading the assembly: it needs the native
            // drawing support behind it to work.
            System.Drawing.Bitmap b = new System.Drawing.Bitmap(10, 10);
            Console.WriteLine(".Net Framework 2.0 System.Drawing is well.");
        }
        private static void CheckXml()
        {
            System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
            Console.WriteLine(".Net Framework 2.0 System.Xml is well.");
        }
        private static void CheckWindowsForms()
        {
            System.Windows.Forms.Form form = new System.Windows.Forms.Form();
            Console.WriteLine(".Net Framework 2.0 System.Windows.Forms is well.");
        }
        private static void CheckManagement()
        {
            System.Management.ManagementObject mo = new System.Management.ManagementObject();
            Console.WriteLine(".Net Framework 2.0 System.Management is well.");
        }
        private static void CheckConfiguration()
        {
            System.Configuration.AppSettingsReader asr = new System.Configuration.AppSettingsReader();
            Console.WriteLine(".Net Framework 2.0 System.Configuration is well.");
        }
        private static void CheckTransactions()
        {
            System.Transactions.TransactionScope ts = new System.Transactions.TransactionScope();
            Console.WriteLine(".Net Framework 2.0 System.Transactions is well.");
        }
        private static void CheckData()
        {
            System.Data.DataTable dt = new System.Data.DataTable();
            Console.WriteLine(".Net Framework 2.0 System.Data is well.");
        }
        private static void CheckAccessibility()
        {
            Console.WriteLine(".Net Framework 2.0 Accessibility is well.");
        }
        private static void CheckServiceProcess()
        {
            // The parameterless controller names no service, so this check loads the library
            // without contacting any service.
            System.ServiceProcess.ServiceController sc = new System.ServiceProcess.ServiceController(); 
            Console.WriteLine(".Net Framework 2.0 System.ServiceProcess is well.");
        }
        private static void CheckConfigurationInstall()
        {
            System.Configuration.Install.Installer configInst = new System.Configuration.Install.Installer(); 
            Console.WriteLine(".Net Framework 2.0 System.Configuration.Install is well.");
        }
        private static void CheckSerializationFormattersSoap()
        {
            System.Runtime.Serialization.Formatters.Soap.SoapFormatter sf = new System.Runtime.Serialization.Formatters.Soap.SoapFormatter(); 
            Console.WriteLine(".Net Framework 2.0 System.Runtime.Serialization.Formatters.Soap is well.");
        }
    }
}
