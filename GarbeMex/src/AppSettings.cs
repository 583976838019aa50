/*
 * Holds the application's product identity constants and groups its persisted preferences into
 * five section objects, each created once by the AppSettings constructor with the instance as
 * owner. Callers reach a section through GetGeneralSettings, GetUpdateSettings and the other
 * getters. Each section reads and writes named keys through its SettingsBase base class, passing a
 * fallback value with every read. The data folder path is static and shared by all instances: the
 * constructor sets it under the roaming application-data folder, and SetDataFolder can replace it
 * afterwards. Several getters create folders on disk as a side effect of computing their default
 * paths.
 */
using System;
using System.IO;
using System.Globalization;
using Syromex.CBS;

public class AppSettings : SettingsBase
{
	public static uint SeedPrimary = 1110525089U;

	public static uint SeedSecondary = 850162321U;

	public static string ProductGuid = "{9F20F3F1-5766-48EF-AD34-149D3E383197}";

	public static string DataSubfolder = Path.Combine("GarbeMex", "GarbeMex Pro");

	public static int ProductId = 2578;

	public static string ProductName = "GarbeMex Pro";

	public static string RegistryRoot = "GarbeMex GarbeMex Pro";

	/// <summary>
	/// Static initializers run in declaration order, so this must stay below ProductName and
	/// ProductId; with the current values it is the name followed directly by 2578, with no
	/// separator. If it were moved above them, it would read a null name and a zero id and become
	/// "0".
	/// </summary>
	public static string ProductKey = AppSettings.ProductName + AppSettings.ProductId;

	public static string RecorderTitle = "GarbeMex Video Recorder";

	public static int DefaultTimeout = 30;

	private AppSettings.PathSettings pathSettings;

	public static AppSettings Instance;

	/// <summary>
	/// Overwritten on each constructor call with the directory that holds the running executable.
	/// </summary>
	public static string ExecutableDirectory;

	private AppSettings.GeneralSettings generalSettings;

	private AppSettings.UpdateSettings updateSettings;

	private AppSettings.DownloadSettings downloadSettings;

	private AppSettings.RecorderSettings recorderSettings;

	/// <summary>
	/// Sets the static DataFolderPath before building the sections, which replaces any folder
	/// chosen earlier through SetDataFolder. On Windows, ApplicationData is the roaming AppData
	/// folder, so the result is that folder plus the two levels of DataSubfolder. Each section then
	/// receives this instance as its owner.
	/// </summary>
	public AppSettings(string configPath) : base(configPath, AppSettings.ProductId, AppSettings.ProductName, AppSettings.RegistryRoot)
	{
		AppSettings.ExecutableDirectory = Path.GetDirectoryName(ProgramInfo.GetExecutablePath());
		string folderPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
		SettingsBase.DataFolderPath = Path.Combine(folderPath, AppSettings.DataSubfolder);
		this.generalSettings = new AppSettings.GeneralSettings(this, AppSettings.ProductId, AppSettings.ProductName, AppSettings.RegistryRoot);
		this.updateSettings = new AppSettings.UpdateSettings(this);
		this.downloadSettings = new AppSettings.DownloadSettings(this);
		this.pathSettings = new AppSettings.PathSettings(this);
		this.recorderSettings = new AppSettings.RecorderSettings(this);
	}

	/// <summary>
	/// Static, so the change applies to every AppSettings instance; a later constructor call resets
	/// it to the application-data default.
	/// </summary>
	public static void SetDataFolder(string folder)
	{
		SettingsBase.DataFolderPath = folder;
	}

	public static string GetDataFolder()
	{
		return SettingsBase.DataFolderPath;
	}

	public AppSettings.GeneralSettings GetGeneralSettings()
	{
		return this.generalSettings;
	}

	public AppSettings.UpdateSettings GetUpdateSettings()
	{
		return this.updateSettings;
	}

	public AppSettings.DownloadSettings GetDownloadSettings()
	{
		return this.downloadSettings;
	}

	public AppSettings.RecorderSettings GetRecorderSettings()
	{
		return this.recorderSettings;
	}

	public AppSettings.PathSettings GetPathSettings()
	{
		return this.pathSettings;
	}

	/// <summary>
	/// Returns the same PathSettings object as GetPathSettings, so cache paths and save paths share
	/// one section.
	/// </summary>
	public AppSettings.PathSettings GetCacheSettings()
	{
		return this.pathSettings;
	}

	/// <summary>
	/// Preferences stored as key-value pairs; each getter passes its fallback to GetValue, and the
	/// matching setter stores under the identical key string.
	/// </summary>
	public class GeneralSettings : SettingsBase.KeyValueSettings
	{
		/// <summary>
		/// Held only in this object and never passed to SetValue, so unlike the other preferences
		/// it is not persisted and starts at default(Stage) for each new instance.
		/// </summary>
		private Stage closeBehavior;

		public GeneralSettings(SettingsBase owner, int productId, string productName, string registryRoot) : base(owner, productId, productName, registryRoot)
		{
		}

		public string GetDefaultLanguage()
		{
			return base.GetValue("DefLanguage", "ENG");
		}

		public void SetDefaultLanguage(string value)
		{
			base.SetValue("DefLanguage", value);
		}

		public string GetCbsJumpType()
		{
			return base.GetValue("CBSJumpType", "1");
		}

		public void SetCbsJumpType(string value)
		{
			base.SetValue("CBSJumpType", value);
		}

		public string GetNonPhoneDeviceId()
		{
			return base.GetValue("NonPhoneDeviceID", string.Empty);
		}

		public void SetNonPhoneDeviceId(string value)
		{
			base.SetValue("NonPhoneDeviceID", value);
		}

		public bool GetSyncConvertUseDeviceRes()
		{
			return base.GetValue("SyncConvertUseDeviceRes", false);
		}

		public void SetSyncConvertUseDeviceRes(bool value)
		{
			base.SetValue("SyncConvertUseDeviceRes", value);
		}

		public string GetRecentUseFormat()
		{
			return base.GetValue("RecentUseFormat", string.Empty);
		}

		public void SetRecentUseFormat(string value)
		{
			base.SetValue("RecentUseFormat", value);
		}

		public bool GetCloseAsked()
		{
			return base.GetValue("CloseAsked", true);
		}

		public void SetCloseAsked(bool value)
		{
			base.SetValue("CloseAsked", value);
		}

		public bool GetCloseToTray()
		{
			return base.GetValue("CloseToTray", false);
		}

		public void SetCloseToTray(bool value)
		{
			base.SetValue("CloseToTray", value);
		}

		public string GetUninstallJump()
		{
			// The fallback URL is built by AppHelpers.GetPageUrl on every call, before GetValue
			// runs, even when a stored value exists; GetUpdateJumpPage follows the same pattern.
			return base.GetValue("UninstallJump", AppHelpers.GetPageUrl("ut", "UnRegisterUninstallJumpPage"));
		}

		public void SetUninstallJump(string value)
		{
			base.SetValue("UninstallJump", value);
		}

		public string GetUpdateJumpPage()
		{
			return base.GetValue("UpdateJumpPage", AppHelpers.GetPageUrl("ot", "UnRegisterUpdatejumpPage"));
		}

		public void SetUpdateJumpPage(string value)
		{
			base.SetValue("UpdateJumpPage", value);
		}

		public Stage GetCloseBehavior()
		{
			return this.closeBehavior;
		}

		public void SetCloseBehavior(Stage value)
		{
			this.closeBehavior = value;
		}

		public bool GetShowChromePluginGuide()
		{
			return base.GetValue("ShowChromePluginGuide", true);
		}

		public void SetShowChromePluginGuide(bool value)
		{
			base.SetValue("ShowChromePluginGuide", value);
		}

		public bool GetShowQuitHint()
		{
			return base.GetValue("ShowQuitHint", true);
		}

		public void SetShowQuitHint(bool value)
		{
			base.SetValue("ShowQuitHint", value);
		}

		public string GetDownloadUpdateVersion()
		{
			return base.GetValue("DownloadUpdateVersion", "99.99.99.99");
		}

		public void SetDownloadUpdateVersion(string value)
		{
			base.SetValue("DownloadUpdateVersion", value);
		}

		public string GetGaUserId()
		{
			return base.GetValue("GAUserID", "");
		}

		public void SetGaUserId(string value)
		{
			base.SetValue("GAUserID", value);
		}

		public bool GetDisplaySupportedSite()
		{
			return base.GetValue("DisplaySupportedSite", true);
		}

		/// <summary>Where FeedbackMailer fetches the SMTP settings.</summary>
		public string GetSmtpInfoUrl()
		{
			return base.GetValue("SmtpInfoUrl", "https://settings.example/interface.php?m=smtpinfo");
		}
	}

	/// <summary>
	/// Unlike the other sections, reads and writes go straight to the owner's storage cast to
	/// IniFile, in the section named "Update". The cast throws InvalidCastException if that storage
	/// is of another type.
	/// </summary>
	public class UpdateSettings : SettingsBase.SettingsSection
	{
		private const string AutoCheckKey = "AutoCheck";

		private const string PeriodKey = "Period";

		public UpdateSettings(AppSettings owner) : base(owner, "Update")
		{
		}

		public bool GetAutoCheck()
		{
			return ((IniFile)base.GetStorage()).ReadBool(base.GetSectionName(), "AutoCheck", true);
		}

		public void SetAutoCheck(bool value)
		{
			((IniFile)base.GetStorage()).WriteBool(base.GetSectionName(), "AutoCheck", value);
		}

		public int GetPeriod()
		{
			return ((IniFile)base.GetStorage()).ReadInt(base.GetSectionName(), "Period", 7);
		}

		public void SetPeriod(int value)
		{
			((IniFile)base.GetStorage()).WriteInt(base.GetSectionName(), "Period", value);
			// After the file is written, the new period is also handed to
			// AppConfig.SetUpdatePeriod, so that object holds the same value as the stored
			// setting.
			AppConfig.SetUpdatePeriod(value);
		}
	}

	/// <summary>
	/// Booleans in this section are stored as the integers 0 or 1 rather than through a boolean
	/// overload.
	/// </summary>
	public class RecorderSettings : SettingsBase.SettingsSection
	{
		public RecorderSettings(AppSettings owner) : base(owner, "Recorder")
		{
		}

		public bool GetForceSaveRecordFile()
		{
			// Only a stored 1 counts as true; 0, 2 or -1 all read as false. The key string is
			// matched exactly, so changing its spelling would stop values already stored under it
			// from being read.
			if (base.GetValue("FoceSaveRecordFileToIni", 0) != 1)
			{
				return false;
			}
			return true;
		}

		public void SetForceSaveRecordFile(bool value)
		{
			base.SetValue("FoceSaveRecordFileToIni", (!value) ? 0 : 1);
		}

		public bool GetRegistered()
		{
			int num = base.GetValue("Registered", 0);
			if (num != 1)
			{
				return false;
			}
			return true;
		}

		public void SetRegistered(bool value)
		{
			base.SetValue("Registered", (!value) ? 0 : 1);
		}

		public string GetRecordFiles()
		{
			return base.GetValue("RecordFiles", string.Empty);
		}

		public void SetRecordFiles(string value)
		{
			base.SetValue("RecordFiles", value);
		}

		public string GetRecordedSavePath()
		{
			// The default folder under Documents, "<ProductName> Recorded", is created on every
			// call before GetValue runs, even when a stored path is returned instead.
			string defaultPath = this.EnsureDocumentFolder(string.Format("{0} Recorded", AppSettings.ProductName));
			return base.GetValue("RecordedSavePath", defaultPath);
		}

		public void SetRecordedSavePath(string value)
		{
			base.SetValue("RecordedSavePath", value);
		}

		/// <summary>
		/// Combines the Documents folder with the given name and creates it if missing;
		/// CreateDirectory also creates any missing parents, and an I/O or permission failure
		/// propagates to the caller.
		/// </summary>
		private string EnsureDocumentFolder(string folderName)
		{
			string path = Path.Combine(AppHelpers.GetDocumentsFolder(), folderName);
			if (!Directory.Exists(path))
			{
				Directory.CreateDirectory(path);
			}
			return path;
		}

		public string GetRecorderMutex()
		{
			return base.GetValue("RecorderMutex", "KVSrceenCapture");
		}

		public void SetRecorderMutex(string value)
		{
			base.SetValue("RecorderMutex", value);
		}

		public void SetRecorderAppName(string value)
		{
			base.SetValue("RecorderAppName", value);
		}
	}

	public class DownloadSettings : SettingsBase.SettingsSection
	{
		private const string ParallelTaskCountKey = "ParallelTaskCount";

		private const string KeepLastSelectedInfoKey = "KeepLastSelectedInfo";

		private const string ResolutionKey = "Resolution";

		private const string AudioBitrateKey = "AudioBitrate";

		private const string MediaTypeKey = "MediaType";

		private const string VideoFormatKey = "VideoFormat";

		private const string AudioFormatKey = "AudioFormat";

		private const string DownloadSubtitleKey = "DownloadSubtitle";

		private const string SubtitleLanguageKey = "SubtitleLanguage";

		private const string SpeedUpKey = "SpeedUp";

		private const string AutoConvertKey = "AutoConvert";

		private const string AutoConvertFormatIdKey = "AutoConvertFormatID";

		private const string AutoDownloadYouTubePlaylistCaptionsKey = "AutoDownloadYouTubePlaylistCaptions";

		private const string ShowDownloadCompleteKey = "ShowDownloadComplete";

		private const string AutoResumeTaskKey = "AutoResumeTask";

		private const string ShowSpeedGuideKey = "ShowSpeedGuide";

		private const string ShowRemoveHintKey = "KeyShowRemoveHint";

		private const string DeleteOriginalFileKey = "DeleteOriginalFile";

		private const string DeleteTempFileKey = "DeleteTempFile";

		private const string DefaultVideoFormat = "mp4";

		private const string DefaultAudioFormat = "mp3";

		private const string DefaultLanguage = "en";

		private const int DefaultResolution = 720;

		public DownloadSettings(AppSettings owner) : base(owner, "Download")
		{
		}

		/// <summary>
		/// Reads the language from ActivationStore, not from this section. Only LanguageCode.JPN
		/// maps to "ja"; every other language maps to "en".
		/// </summary>
		public string GetDisplayLanguage()
		{
			if (ActivationStore.GetLanguage() == LanguageCode.JPN)
			{
				return "ja";
			}
			return "en";
		}

		public int GetParallelTaskCount()
		{
			// Defaults to 5; the setter stores any integer as given, with no range check.
			return base.GetValue("ParallelTaskCount", 5);
		}

		public void SetParallelTaskCount(int value)
		{
			base.SetValue("ParallelTaskCount", value);
		}

		public bool GetDownloadSubtitle()
		{
			return base.GetValue("DownloadSubtitle", true);
		}

		public void SetDownloadSubtitle(bool value)
		{
			base.SetValue("DownloadSubtitle", value);
		}

		public bool GetKeepLastSelectedInfo()
		{
			return base.GetValue("KeepLastSelectedInfo", false);
		}

		public void SetKeepLastSelectedInfo(bool value)
		{
			base.SetValue("KeepLastSelectedInfo", value);
		}

		public int GetAudioBitrate()
		{
			return base.GetValue("AudioBitrate", 320);
		}

		public void SetAudioBitrate(int value)
		{
			base.SetValue("AudioBitrate", value);
		}

		public int GetResolution()
		{
			return base.GetValue("Resolution", 720);
		}

		public void SetResolution(int value)
		{
			base.SetValue("Resolution", value);
		}

		public DownloadMediaKind GetMediaType()
		{
			// Stored as the enum's integer. Casting back does not validate, so an integer with no
			// matching DownloadMediaKind member comes back as an undefined enum value rather than
			// an error.
			return (DownloadMediaKind)base.GetValue("MediaType", (int)DownloadMediaKind.Video);
		}

		public void SetMediaType(DownloadMediaKind mediaType)
		{
			base.SetValue("MediaType", (int)mediaType);
		}

		public string GetVideoFormat()
		{
			return base.GetValue("VideoFormat", "mp4");
		}

		public void SetVideoFormat(string value)
		{
			base.SetValue("VideoFormat", value);
		}

		public string GetDefaultAudioFormat()
		{
			// Always returns the fixed "mp3"; this section has no stored key or setter for the
			// audio format.
			return "mp3";
		}

		public string GetSubtitleLanguage()
		{
			// With nothing stored, the fallback is recomputed from the current UI culture on each
			// call, so the result follows the user's display language.
			return base.GetValue("SubtitleLanguage", this.GetDefaultSubtitleLanguage());
		}

		public void SetSubtitleLanguage(string value)
		{
			base.SetValue("SubtitleLanguage", value);
		}

		private string GetDefaultSubtitleLanguage()
		{
			// TwoLetterISOLanguageName reduces a culture to its language code, so de-DE gives
			// "de". The code is kept only when AppHelpers.GetSubtitleLanguages() has it as a key;
			// otherwise the result is "en".
			string key = CultureInfo.CurrentUICulture.TwoLetterISOLanguageName;
			if (AppHelpers.GetSubtitleLanguages().ContainsKey(key))
			{
				return key;
			}
			return "en";
		}

		public bool GetAutoDownloadYouTubePlaylistCaptions()
		{
			return base.GetValue("AutoDownloadYouTubePlaylistCaptions", true);
		}

		public void SetAutoDownloadYouTubePlaylistCaptions(bool value)
		{
			base.SetValue("AutoDownloadYouTubePlaylistCaptions", value);
		}

		public bool GetShowDownloadComplete()
		{
			return base.GetValue("ShowDownloadComplete", true);
		}

		public void SetShowDownloadComplete(bool value)
		{
			base.SetValue("ShowDownloadComplete", value);
		}

		public bool GetAutoResumeTask()
		{
			return base.GetValue("AutoResumeTask", true);
		}

		public void SetAutoResumeTask(bool value)
		{
			base.SetValue("AutoResumeTask", value);
		}

		public bool GetSpeedUp()
		{
			return base.GetValue("SpeedUp", false);
		}

		public void SetSpeedUp(bool value)
		{
			base.SetValue("SpeedUp", value);
		}

		public bool GetAutoConvert()
		{
			return base.GetValue("AutoConvert", false);
		}

		public void SetAutoConvert(bool value)
		{
			base.SetValue("AutoConvert", value);
		}

		public int GetAutoConvertFormatId()
		{
			return base.GetValue("AutoConvertFormatID", 10031);
		}

		public void SetAutoConvertFormatId(int value)
		{
			base.SetValue("AutoConvertFormatID", value);
		}

		public bool GetAutoConvertMergeSubtitle()
		{
			return base.GetValue("AutoConvertMergeSubtitle", false);
		}

		public void SetAutoConvertMergeSubtitle(bool value)
		{
			base.SetValue("AutoConvertMergeSubtitle", value);
		}

		public bool GetShowSpeedGuide()
		{
			return base.GetValue("ShowSpeedGuide", true);
		}

		public void SetShowSpeedGuide(bool value)
		{
			base.SetValue("ShowSpeedGuide", value);
		}

		public bool GetKeyShowRemoveHint()
		{
			return base.GetValue("KeyShowRemoveHint", true);
		}

		public void SetKeyShowRemoveHint(bool value)
		{
			base.SetValue("KeyShowRemoveHint", value);
		}

		public bool GetDeleteOriginalFile()
		{
			return base.GetValue("DeleteOriginalFile", true);
		}

		public void SetDeleteOriginalFile(bool value)
		{
			base.SetValue("DeleteOriginalFile", value);
		}

		public bool GetDeleteTempFile()
		{
			return base.GetValue("DeleteTempFile", true);
		}

		public void SetDeleteTempFile(bool value)
		{
			base.SetValue("DeleteTempFile", value);
		}
	}

	/// <summary>
	/// Folder locations. The temp and cache getters never consult stored values and build their
	/// paths from AppHelpers folders.
	/// </summary>
	public class PathSettings : SettingsBase.FolderSettings
	{
		public PathSettings(AppSettings owner) : base(owner)
		{
		}

		public string GetThumbnailCachePath()
		{
			// GetTempFolder creates the temp folder first, then this subfolder is created inside
			// it if missing.
			string path = Path.Combine(this.GetTempFolder(), "ThumbnailCache");
			if (!Directory.Exists(path))
			{
				Directory.CreateDirectory(path);
			}
			return path;
		}

		public string GetOneClickConvertTempPath()
		{
			// Only the parent temp folder is created here; the OneClickConvertTempFileCachePath
			// subfolder itself is not.
			return Path.Combine(this.GetTempFolder(), "OneClickConvertTempFileCachePath");
		}

		public string GetTempFolder()
		{
			// Rebuilt and checked on every call, so a temp folder deleted while the program runs
			// is recreated on the next access.
			string path = Path.Combine(AppHelpers.GetUserDataFolder(), "temp");
			if (!Directory.Exists(path))
			{
				Directory.CreateDirectory(path);
			}
			return path;
		}

		private string EnsureDocumentFolder(string folderName)
		{
			string path = Path.Combine(AppHelpers.GetDocumentsFolder(), folderName);
			if (!Directory.Exists(path))
			{
				Directory.CreateDirectory(path);
			}
			return path;
		}

		public string GetDownloadedSavePath()
		{
			string path = base.GetValue("DownloadedSavePath", string.Empty);
			// A stored path is used only if it exists and is absolute. An empty value fails
			// Directory.Exists, and a relative path such as "Videos" is rejected even if it exists
			// relative to the working directory. In either case the Documents folder
			// "<ProductName> Downloaded" is created and saved back, so the next call finds a valid
			// stored path.
			if (!Directory.Exists(path) || !Path.IsPathRooted(path))
			{
				path = this.EnsureDocumentFolder(string.Format("{0} Downloaded", AppSettings.ProductName));
				this.SetDownloadedSavePath(path);
			}
			return path;
		}

		public void SetDownloadedSavePath(string value)
		{
			base.SetValue("DownloadedSavePath", value);
		}

		public string GetConvertedSavePath()
		{
			// Unlike GetDownloadedSavePath, the stored value is returned without checking that it
			// exists, and the Documents default is created on every call whether or not it is
			// used.
			string defaultPath = this.EnsureDocumentFolder(string.Format("{0} Converted", AppSettings.ProductName));
			return base.GetValue("ConvertedSavePath", defaultPath);
		}

		public void SetConvertedSavePath(string value)
		{
			base.SetValue("ConvertedSavePath", value);
		}

		public string GetCommonDownloadFolder()
		{
			// CommonApplicationData is the all-users data folder (ProgramData on Windows). The
			// fixed subpath is joined with a backslash, and the folder is not created here.
			string folderPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
			return Path.Combine(folderPath, "GarbeMex Application Common Data\\Download");
		}
	}
}
