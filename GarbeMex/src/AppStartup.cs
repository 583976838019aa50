/*
 * Starts the Windows Forms downloader application as a single instance. Main stops early when
 * another copy holds the updater or product mutex, and hands its first argument to the running
 * window. Otherwise it loads settings, then logging, then UI and crash reporting, then licensing,
 * in that order, because each step reads state the earlier ones set up. It runs the main form
 * while a worker thread prepares the download runtime. On exit, it kills helper processes, deletes
 * temporary folders and stops licensing and usage tracking. TimestampedTraceListener writes every
 * trace line to a log file, with a time prefix on most lines.
 */
#pragma warning disable 1591

using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using GarbeMex;
using MediaDownloader;
using ZALRELIN.Device;
using ZALRELIN.Common;
using Syromex.CBS;
using WsMediaInfo;
using WUL.Engine;
using WUL.Forms;
using WUL.Localization;
using Drawing = System.Drawing;

/// <summary>
/// Holds process-wide state in static fields, such as the main form, the modal depth, the shutdown
/// flag and the single-instance mutex, and exposes it through static getters and setters.
/// </summary>
static class AppStartup
{
    public static MainForm GetActiveMainForm()
    {
        return AppStartup.mainForm;
    }

    /// <summary>
    /// The value rises on each EnterThreadModal and falls on each LeaveThreadModal, so a nonzero
    /// count means a modal dialog is open on the UI thread.
    /// </summary>
    public static int GetActiveModalCount()
    {
        return AppStartup.activeModalCount;
    }

    public static void SetActiveModalCount(int value)
    {
        AppStartup.activeModalCount = value;
    }

    public static bool GetShutdownRequested()
    {
        return AppStartup.shutdownRequested;
    }

    public static void SetShutdownRequested(bool value)
    {
        AppStartup.shutdownRequested = value;
    }

    public static string[] GetCommandLineArgs()
    {
        return AppStartup.commandLineArgs;
    }

    /// <summary>
    /// Windows Forms and its COM-based dialogs need the UI thread to run in a single-threaded
    /// apartment.
    /// </summary>
    [STAThread]
    private static void Main(string[] args)
    {
        AppStartup.commandLineArgs = args;
        // The instance check comes first, so a second launch returns before it creates any
        // settings files, logs or license sessions.
        if (AppStartup.CheckRunningInstance())
        {
            return;
        }
        // InitSettings must run before the other steps, because they all read
        // AppSettings.Instance, and InitLog must run before InitApp, because the runtime thread
        // that InitApp starts reads the resource folder InitLog sets.
        AppStartup.InitSettings();
        AppStartup.InitLog();
        AppStartup.InitApp();
        AppStartup.InitProductClient();
        AppStartup.mainForm = new MainForm();
        // Reading Handle creates the native window before the message loop starts.
        IntPtr handle = AppStartup.mainForm.Handle;
        try
        {
            DownloadRuntime.Start();
            Application.Run(AppStartup.mainForm);
        }
        finally
        {
            AppHelpers.SetAppActive(false);
            AppStartup.ReleaseGlobalMutex();
            AppStartup.ExitAppDataCollect();
        }
        Trace.WriteLine("Program.Exit.");
    }

    private static void InitApp()
    {
        AppHelpers.InitializeEnvironment();
        // The runtime thread starts before the rest of the setup and is not waited on.
        // DownloadRuntime is only marked initialized when InitDownloadRuntime finishes.
        AppStartup.StartRuntimeInitThread();
        AppStartup.InitCrashReporter();
        // If any step in this block throws, the exception is traced and the later steps are
        // skipped, but startup goes on.
        try
        {
            DeviceSupport.Initialize(MobilePlatformID.Android);
            Application.EnterThreadModal += new EventHandler(AppStartup.OnEnterThreadModal);
            Application.LeaveThreadModal += new EventHandler(AppStartup.OnLeaveThreadModal);
            SkinForm.DefaultTextRenderingHint = Drawing.Text.TextRenderingHint.ClearTypeGridFit;
            Application.EnableVisualStyles();
            // Windows Forms only accepts this call before the first window is created, and
            // MainForm is only built after InitApp returns.
            Application.SetCompatibleTextRenderingDefault(false);
            Application.ApplicationExit += AppStartup.OnApplicationExit;
            ProfessionalColorTable colorTable = new LightBlueColorTable();
            ToolStripProfessionalRenderer renderer = new ToolStripProfessionalRenderer(colorTable);
            // UseSystemColors is turned off so the renderer draws with the LightBlueColorTable
            // colors instead of the system palette.
            renderer.ColorTable.UseSystemColors = false;
            ToolStripManager.Renderer = renderer;
            // The language files are loaded before the configured language is selected, and the
            // skin is applied after that.
            ML.LoadDefaultLanguages("*.dat", AppSettings.ProductKey);
            ML.LoadLangResById(AppSettings.Instance.GetGeneralSettings().GetLanguage());
            SkinEngine.ChangeSkin(AppSettings.Instance.GetGeneralSettings().GetSkin(), AppSettings.ProductKey);
            ConfirmationDialog.Initialize();
        }
        catch (Exception ex)
        {
            Trace.WriteLine("InitApp Exception:" + ex.ToString());
        }
    }

    /// <summary>
    /// The ThreadStart delegate is cached in a static field, and each call starts a new foreground
    /// thread that runs InitDownloadRuntime.
    /// </summary>
    private static void StartRuntimeInitThread()
    {
        if (AppStartup.initRuntimeThreadStart == null)
        {
            AppStartup.initRuntimeThreadStart = new ThreadStart(AppStartup.InitDownloadRuntime);
        }
        new Thread(AppStartup.initRuntimeThreadStart).Start();
    }

    private static void OnEnterThreadModal(object sender, EventArgs e)
    {
        AppStartup.SetActiveModalCount(AppStartup.GetActiveModalCount() + 1);
    }

    private static void OnLeaveThreadModal(object sender, EventArgs e)
    {
        AppStartup.SetActiveModalCount(AppStartup.GetActiveModalCount() - 1);
    }

    private static void InitProductClient()
    {
        string folder = AppHelpers.GetAppFolder();
        string cus = Path.Combine(folder, "Customization.xml");
        // KVDEFAULT stays in place when the setting cannot be parsed as a LanguageCode, because
        // the catch below swallows the parse error.
        LanguageCode languageCode = LanguageCode.KVDEFAULT;
        AppSettings settings = AppSettings.Instance;
        string language = settings.GetGeneralSettings().GetLanguage();
        // "ENU" is matched case-insensitively and renamed "ENG" before parsing, so "enu" becomes
        // the ENG code.
        if (string.Compare(language, "ENU", true) == 0)
        {
            language = "ENG";
        }
        try
        {
            languageCode = (LanguageCode)Enum.Parse(typeof(LanguageCode), language, true);
        }
        catch
        {
        }
        ActivationStore.Load(cus, languageCode);
        // A product id from the customization store overrides the stored setting only when the
        // store's id is non-empty and differs from the setting's id as text.
        if (!string.IsNullOrEmpty(ActivationStore.GetProductId()) && settings.GetGeneralSettings().GetProductId().ToString() != ActivationStore.GetProductId())
        {
            settings.GetGeneralSettings().SetProductId(int.Parse(ActivationStore.GetProductId()));
        }
        Logger.Write(string.Format("ProductClient.Init, product lang: {0} id: {1}", ActivationStore.GetLanguage(), settings.GetGeneralSettings().GetProductId()), LogLevel.Info);
        // The license service is started with the settings' product id, and only afterwards given
        // AppSettings.ProductId and the install state.
        LicenseService.Init(settings.GetGeneralSettings().GetProductId(), Application.ProductVersion, "");
        LicenseService.Start();
        Logger.Write("ProductClient.Start()", LogLevel.Info);
        LicenseService.SetProductId(AppSettings.ProductId);
        LicenseService.ReportInstallState(AppSettings.ProductName, LicenseService.ProductState.kv_dr_Uninstalled);
        UsageTracker.Start(TrackingState.kv_dr_Uninstalled, AppSettings.ProductId, Application.ProductVersion);
        LicenseService.RefreshProduct(settings.GetGeneralSettings().GetProductId());
        Analytics.Track(CollectAction.Start_System);
    }

    /// <summary>
    /// Crash reports are submitted without prompting the user, and each report carries the
    /// application log, the ScreenCapture.log file in the same folder, and a .dmp file named after
    /// the log.
    /// </summary>
    private static void InitCrashReporter()
    {
        try
        {
            string appId = "GarbeMex_ZenveVex";
            string appName = Assembly.GetExecutingAssembly().GetName().Name;
            string version = Assembly.GetExecutingAssembly().GetName().Version.ToString();
            ErrorReporter.Initialize(appId, appName, version);
            ErrorReporter.SetQuietMode(true);
            ErrorReporter.SetAutoSubmit(true);
            ErrorReporter.SetExceptionCallback(new ErrorReporter.ExceptionCallback(AppStartup.OnBugSplatEvent));
            // Both UI-thread exceptions and unhandled exceptions on any thread are routed to the
            // error reporter.
            Application.ThreadException += new ThreadExceptionEventHandler(ErrorReporter.OnThreadException);
            AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(ErrorReporter.OnUnhandledException);
            string logFilePath = AppStartup.GetLogFilePath();
            string captureLogPath = Path.Combine(Path.GetDirectoryName(logFilePath), "ScreenCapture.log");
            string dumpPath = Path.ChangeExtension(logFilePath, ".dmp");
            ErrorReporter.GetAttachedFiles().Add(logFilePath);
            ErrorReporter.GetAttachedFiles().Add(captureLogPath);
            ErrorReporter.GetAttachedFiles().Add(dumpPath);
        }
        catch (Exception ex)
        {
            Trace.WriteLine(ex);
        }
    }

    private static void OnBugSplatEvent(Exception exception)
    {
        // The callback does nothing while a debugger is attached, or when the exception or its
        // message is null.
        if (exception != null && exception.Message != null && !Debugger.IsAttached)
        {
            // The error box is shown only when the message contains "kv_dr" and kv_dr.exe is
            // missing from the executable's folder.
            if (!string.IsNullOrEmpty(exception.Message) && exception.Message.IndexOf("kv_dr") != -1)
            {
                string helperPath = Path.Combine(Path.GetDirectoryName(Application.ExecutablePath), "kv_dr.exe");
                if (!File.Exists(helperPath))
                {
                    MessageBox.Show("Failed to launch the program.\r\n\r\nIf you open any anti-virus program, please close it and then reinstall our program for using. We can assure you of our program's security.\r\n\r\nIf you still fail to, please contact our Customer Service. http://support.downloader.example/", "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                }
            }
            Trace.WriteLine("[Program] - OnBugSplatEvent...");
            Trace.WriteLine(exception.StackTrace);
            Trace.WriteLine(exception.Message);
            // Walks the whole InnerException chain and logs each level's stack trace and message.
            for (Exception innerException = exception.InnerException; innerException != null; innerException = innerException.InnerException)
            {
                Trace.WriteLine("OnBugSplatEvent - InnerException...");
                Trace.WriteLine(innerException.StackTrace);
                Trace.WriteLine(innerException.Message);
            }
            Trace.Flush();
        }
    }

    /// <summary>
    /// The calls run in a fixed order, and an exception stops the remaining calls; it is traced and
    /// not rethrown.
    /// </summary>
    private static void ExitAppDataCollect()
    {
        try
        {
            UsageTracker.Stop();
            LicenseService.Stop();
            LicenseService.SaveState();
            LicenseService.Release();
        }
        catch (Exception ex)
        {
            Trace.WriteLine("[Program] - ExitAppDataCollect Expetion: " + ex.Message);
        }
    }

    private static void OnApplicationExit(object sender, EventArgs e)
    {
        AppHelpers.KillProcess("WsMediaInfo", false);
        AppHelpers.KillProcess("WsConverter", false);
        AppHelpers.KillProcess("CT_LossLessCopy", true);
        AppHelpers.KillProcess("ffmpeg", true);
        AppHelpers.KillProcess("URLReqService", true);
        // The shutdown flag is set after the helper processes are killed and before the temporary
        // and cache folders are deleted.
        AppStartup.SetShutdownRequested(true);
        AppHelpers.DeleteFolder(AppSettings.Instance.GetCacheSettings().GetTempFolder());
        AppHelpers.DeleteFolder(AppSettings.Instance.GetPathSettings().GetTempFolder());
        AppHelpers.DeleteFolder(AppSettings.Instance.GetPathSettings().GetTempFolder());
        AppHelpers.DeleteFolder(AppSettings.Instance.GetPathSettings().GetCacheFolder());
        AppHelpers.DeleteFolder(AppSettings.Instance.GetPathSettings().GetCacheFolder());
    }

    /// <summary>
    /// Pumps window messages until the splash form reports Finished or is hidden. A null form
    /// returns at once.
    /// </summary>
    private static void WaitForFlashForm(FlashForm flashForm)
    {
        if (flashForm == null)
        {
            return;
        }
        while (!flashForm.Finished && flashForm.Visible)
        {
            Application.DoEvents();
        }
    }

    /// <summary>
    /// Returns true when this process should exit. That happens when the updater mutex already
    /// exists, or when the product-name mutex already exists, whether or not a running copy was
    /// found to activate.
    /// </summary>
    private static bool CheckRunningInstance()
    {
        bool createdNew;
        AppStartup.globalMutex = new Mutex(true, "KVDownloadUpdaterMutex", out createdNew);
        if (!createdNew)
        {
            return true;
        }
        // The updater mutex is only a probe, so it is closed again once it has been created here.
        AppStartup.ReleaseGlobalMutex();
        AppStartup.globalMutex = new Mutex(true, Application.ProductName, out createdNew);
        if (!createdNew)
        {
            Process process = AppStartup.FindRunningInstance();
            if (process != null)
            {
                AppStartup.ActivateInstance(process);
                return true;
            }
        }
        // At this point createdNew is true unless the product mutex existed and no matching
        // process was found, and then the method still returns true.
        return !createdNew;
    }

    [DllImport("User32.dll", EntryPoint = "SendMessage")]
    private static extern int SendMessage(IntPtr hWnd, int msg, int wParam, ref NativeItemInfo lParam);

    private static void ActivateInstance(Process process)
    {
        IntPtr mainWindowHandle = process.MainWindowHandle;
        if (mainWindowHandle != IntPtr.Zero)
        {
            // A minimized window is restored before it is brought to the foreground.
            if (Win32NativeMethods.IsIconic(new HandleRef(null, mainWindowHandle)))
            {
                Win32NativeMethods.ShowWindowAsync(new HandleRef(null, mainWindowHandle), 1);
            }
            Win32NativeMethods.SetForegroundWindow(new HandleRef(null, mainWindowHandle));
            if (AppStartup.commandLineArgs.Length > 0)
            {
                string argument = AppStartup.commandLineArgs[0];
                NativeItemInfo copyData;
                copyData.Handle = (IntPtr)0x385;
                // The size counts UTF-16 bytes including the terminating null character, so an
                // argument of "a.mp4" (5 characters) gives (5 + 1) * 2 = 12.
                copyData.Id = (argument.Length + 1) * 2;
                copyData.Text = argument;
                // Message 74 is the Win32 WM_COPYDATA message. SendMessage blocks until the other
                // instance has handled the argument.
                AppStartup.SendMessage(mainWindowHandle, 74, 0, ref copyData);
            }
        }
    }

    private static Process FindRunningInstance()
    {
        Process currentProcess = Process.GetCurrentProcess();
        Process[] processesByName = Process.GetProcessesByName(currentProcess.ProcessName);
        for (int i = 0; i < processesByName.Length; i++)
        {
            Process process = processesByName[i];
            // A match must have a different process id and the same executable path as this
            // assembly, so an unrelated program with the same process name is skipped.
            if (process.Id != currentProcess.Id && Assembly.GetExecutingAssembly().Location == process.MainModule.FileName)
            {
                return process;
            }
        }
        return null;
    }

    private static void ReleaseGlobalMutex()
    {
        // The field is cleared only after Close succeeds, and a null field makes repeated calls do
        // nothing.
        if (AppStartup.globalMutex != null)
        {
            try
            {
                AppStartup.globalMutex.Close();
                AppStartup.globalMutex = null;
            }
            catch (Exception ex)
            {
                Trace.WriteLine("[Program] - ReleaseGlobalMutex Expetion: " + ex.Message);
            }
        }
    }

    private static void InitSettings()
    {
        string appFolder = Path.GetDirectoryName(Application.ExecutablePath);
        FourCcCodec.Load(appFolder);
        string roamingAppData = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
        string roamingDataFolder = Path.Combine(roamingAppData, AppSettings.DataSubfolder);
        if (!Directory.Exists(roamingDataFolder))
        {
            Directory.CreateDirectory(roamingDataFolder);
        }
        string iniFileName = Path.GetFileNameWithoutExtension(Application.ExecutablePath) + ".ini";
        if (!Directory.Exists(AppHelpers.GetUserDataFolder()))
        {
            Directory.CreateDirectory(AppHelpers.GetUserDataFolder());
        }
        string settingsPath = Path.Combine(AppHelpers.GetUserDataFolder(), iniFileName);
        string roamingSettingsPath = Path.Combine(roamingDataFolder, iniFileName);
        // The roaming copy is made only when it is missing and a settings file exists in the user
        // data folder, and it never overwrites an existing file.
        if (!File.Exists(roamingSettingsPath) && File.Exists(settingsPath))
        {
            File.Copy(settingsPath, roamingSettingsPath, false);
            File.SetAttributes(roamingSettingsPath, FileAttributes.Normal);
        }
        AppStartup.MigrateSettingsFiles(roamingDataFolder);
        // Settings are always read from the user data folder, and the static instance is published
        // for the later startup steps.
        AppStartup.settings = new AppSettings(settingsPath);
        AppSettings.Instance = AppStartup.settings;
    }

    /// <summary>
    /// Moves each file from the folder into the user data folder, never overwriting a file that is
    /// already there. The source file is deleted in either case, so the folder is emptied of files.
    /// </summary>
    private static void MigrateSettingsFiles(string folder)
    {
        if (!Directory.Exists(folder))
        {
            return;
        }
        foreach (string file in Directory.GetFiles(folder))
        {
            string target = Path.Combine(AppHelpers.GetUserDataFolder(), Path.GetFileName(file));
            if (!File.Exists(target))
            {
                File.Copy(file, target);
                File.SetAttributes(target, FileAttributes.Normal);
            }
            AppHelpers.DeleteFile(file, false);
        }
    }

    private static string GetLogFilePath()
    {
        string path = Path.Combine(AppHelpers.GetUserDataFolder(), "logs");
        if (!Directory.Exists(path))
        {
            Directory.CreateDirectory(path);
        }
        // The log is named after the executable, so MyApp.exe logs to logs\MyApp.log under the
        // user data folder, and the logs folder is created when it is missing.
        return Path.Combine(path, Path.GetFileNameWithoutExtension(Application.ExecutablePath) + ".log");
    }

    private static void InitLog()
    {
        string logPath = AppStartup.GetLogFilePath();
        // A log larger than 3145728 bytes (3 × 1024 × 1024, which is 3 MiB) is deleted so the
        // listener starts a new file.
        AppStartup.DeleteIfLarger(logPath, 3145728L);
        // The DownloadRes folder sits next to the logs folder. InitDownloadRuntime reads it from
        // another thread later.
        UrlClassifier.SetResourceFolder(Path.Combine(Path.GetDirectoryName(logPath), "DownloadRes"));
        Directory.CreateDirectory(UrlClassifier.GetResourceFolder());
        AppStartup.DeleteIfLarger(logPath, 3145728L);
        // The existence check comes after the size check, so the OS version line is written to
        // both brand-new logs and logs deleted for size.
        bool isNewLog = !File.Exists(logPath);
        TextWriterTraceListener textWriterTraceListener = new TimestampedTraceListener(logPath);
        textWriterTraceListener.TraceOutputOptions |= TraceOptions.DateTime;
        // AutoFlush writes each line straight to the file, so the log stays complete even if the
        // process crashes.
        Trace.AutoFlush = true;
        Trace.Listeners.Add(textWriterTraceListener);
        if (isNewLog)
        {
            Trace.WriteLine(string.Format("OS Version: {0} {1}", OsInfo.Name, OsInfo.Architecture));
        }
        Trace.WriteLine("\r\n=======================================");
        Trace.WriteLine(string.Format("Program.Start Product={0}, Version={1}", Application.ProductName, Application.ProductVersion));
        Trace.WriteLine("Program.InitLog...");
    }

    private static void DeleteIfLarger(string path, long maxSize)
    {
        if (!File.Exists(path))
        {
            return;
        }
        try
        {
            // Files at exactly maxSize are kept, and any error while reading or deleting the file
            // is ignored.
            if (new FileInfo(path).Length > maxSize)
            {
                File.Delete(path);
            }
        }
        catch
        {
        }
    }

    private static void InitDownloadRuntime()
    {
        string appFolder = Path.GetDirectoryName(Application.ExecutablePath);
        // The path ends with a directory separator and is passed as both resource arguments. The
        // sniffer log goes to the DownloadRes folder that InitLog set.
        string resourceFolder = Path.Combine(appFolder, "DownloadRes") + Path.DirectorySeparatorChar;
        string logName = Path.Combine(UrlClassifier.GetResourceFolder(), "sniffer.log");
        VideoDownloader.InitRuntime(resourceFolder, resourceFolder, logName);
        DownloadRuntime.SetInitialized(true);
    }

    private static Mutex globalMutex;

    private static MainForm mainForm = null;

    private static AppSettings settings;

    private static string[] commandLineArgs;

    public static bool isExiting;

    private static int activeModalCount;

    private static bool shutdownRequested;

    private static ThreadStart initRuntimeThreadStart;
}

/// <summary>
/// Adds the current local time to each line only when the DateTime option is set. Base
/// TextWriterTraceListener does not apply that option to plain WriteLine calls.
/// </summary>
internal class TimestampedTraceListener : TextWriterTraceListener
{
    public TimestampedTraceListener(string fileName) : base(fileName)
    {
    }

    public override void WriteLine(string message)
    {
        // Null and empty messages are dropped completely, with no line break.
        if (string.IsNullOrEmpty(message))
        {
            return;
        }
        // Lines containing eight or more equals signs in a row, such as the startup separator, are
        // written without a time prefix.
        if (((base.TraceOutputOptions & TraceOptions.DateTime) == TraceOptions.DateTime) && (message.IndexOf("========") == -1))
        {
            base.Write(DateTime.Now.ToString());
            base.Write(" ");
        }
        base.WriteLine(message);
    }
}

#pragma warning restore 1591
