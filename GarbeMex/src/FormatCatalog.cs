/*
 * Loads the conversion format catalog from two XML files beside the executable: Profile.dat gives
 * profile categories and Format.dat gives format items with their video and audio encoder
 * settings. A shared instance is created on first use of Instance or Initialize, and every
 * construction loads both files through EnsureLoaded: profiles first, then formats, then localized
 * names from the active ML language. Callers then look items up by integer id with FindFormat and
 * FindCategory, or copy a format's settings into a ConversionProfile with WriteFormat.
 */
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using GarbeMex;
using GarbeMex.Format;
using WUL.Localization;

public class FormatCatalog {
    private const string ProfileFile = "Profile.dat";

    private const string FormatFile = "Format.dat";

    private const string CategoryNodeName = "category";

    private const string FormatInfoNodeName = "FormatInfo";

    public static string Separator = ";";

    /// <summary>
    /// Shared catalog, created lazily by Instance or Initialize and kept for the rest of the
    /// process.
    /// </summary>
    private static FormatCatalog instance;

    /// <summary>
    /// Set before either file is read, so a second EnsureLoaded call does nothing, even if the
    /// first load threw partway.
    /// </summary>
    private bool loaded;

    private List<ProfileCategory> categories = new List<ProfileCategory>();

    private List<TFormatItem> formats = new List<TFormatItem>();

    /// <summary>
    /// The constructor is public and loads immediately, so each new FormatCatalog reads both files
    /// into its own lists, separate from the shared instance.
    /// </summary>
    public FormatCatalog() {
        EnsureLoaded();
    }

    public static FormatCatalog Instance {
        get {
            if (instance == null) {
                instance = new FormatCatalog();
            }
            return instance;
        }
    }

    public static void Initialize() {
        if (instance == null) {
            instance = new FormatCatalog();
        }
    }

    /// <summary>
    /// Copies settings from every item whose ID equals id; the loop has no break, so with duplicate
    /// IDs the last match's values remain. Video setters run only when HasVideo is set and audio
    /// setters only when HasAudio is set. An unknown id leaves encodeParams untouched.
    /// </summary>
    public void WriteFormat(int id, ref ConversionProfile encodeParams) {
        foreach (TFormatItem item in formats) {
            if (item.ID == id) {
                encodeParams.SetFourCC(item.FourCC);
                encodeParams.SetFormatExt(item.FormatExt);
                if (item.HasVideo) {
                    encodeParams.SetVideoFourCC(item.VideoFourCC);
                    encodeParams.SetVideoBitRate(item.VideoBitRate);
                    encodeParams.SetFrameRate(item.FrameRate);
                    encodeParams.SetHeight(item.VideoSize.Height);
                    encodeParams.SetWidth(item.VideoSize.Width);
                }
                if (item.HasAudio) {
                    encodeParams.SetAudioFourCC(item.AudioFourCC);
                    encodeParams.SetAudioBitRate(item.AudioBitRate);
                    encodeParams.SetChannel(item.Channel);
                    encodeParams.SetSampleRate(item.SampleRate);
                }
            }
        }
    }

    /// <summary>
    /// Linear search that returns the first item with this ID, or null when none matches.
    /// FindCategory below does the same for categories.
    /// </summary>
    public TFormatItem FindFormat(int id) {
        foreach (TFormatItem item in formats) {
            if (item.ID == id) {
                return item;
            }
        }
        return null;
    }

    public ProfileCategory FindCategory(int id) {
        foreach (ProfileCategory category in categories) {
            if (category.Id == id) {
                return category;
            }
        }
        return null;
    }

    /// <summary>
    /// Profiles load before formats so that categories already exist when LoadFormats ends by
    /// calling ApplyLocalization, which also retitles categories.
    /// </summary>
    public void EnsureLoaded() {
        if (!loaded) {
            loaded = true;
            string directoryName = Path.GetDirectoryName(Application.ExecutablePath);
            LoadProfiles(Path.Combine(directoryName, ProfileFile));
            LoadFormats(Path.Combine(directoryName, FormatFile));
        }
    }

    private void LoadProfiles(string path) {
        System.Xml.XmlDocument xmlDocument = new System.Xml.XmlDocument();
        // With no resolver, external DTDs and entities named in the data files are not fetched.
        xmlDocument.XmlResolver = null;
        xmlDocument.Load(path);
        // Only direct children of the root element named "category" become categories; other nodes
        // are skipped.
        foreach (System.Xml.XmlNode node in xmlDocument.DocumentElement.ChildNodes) {
            if (node.Name == CategoryNodeName) {
                ProfileCategory category = new ProfileCategory();
                int id = 0;
                // The id, title and icon attributes must exist. A value that fails to parse gives
                // id 0; for example id="x" stores category 0.
                int.TryParse(node.Attributes["id"].Value, out id);
                category.Id = id;
                category.Title = node.Attributes["title"].Value;
                category.Icon = node.Attributes["icon"].Value;
                categories.Add(category);
            }
        }
    }

    private void LoadFormats(string path) {
        System.Xml.XmlDocument xmlDocument = new System.Xml.XmlDocument();
        xmlDocument.XmlResolver = null;
        xmlDocument.Load(path);
        foreach (System.Xml.XmlNode node in xmlDocument.DocumentElement.ChildNodes) {
            if (node.Name == FormatInfoNodeName) {
                TFormatItem format = new TFormatItem();
                int id = 0;
                // ID, Icon, Categoryid, FourCC and Format are required. Unparsable IDs become 0,
                // as with categories.
                int.TryParse(node.Attributes["ID"].Value, out id);
                format.ID = id;
                format.Icon = node.Attributes["Icon"].Value;
                int categoryId = 0;
                int.TryParse(node.Attributes["Categoryid"].Value, out categoryId);
                format.CateID = categoryId;
                // The text form of the FourCC is turned into the item's FourCC value by
                // FourCcCodec.Encode.
                format.FourCC = FourCcCodec.Encode(node.Attributes["FourCC"].Value);
                format.FormatExt = node.Attributes["Format"].Value;
                // Optional flags are read only when the attribute exists. A missing flag keeps the
                // item's default, and an unparsable one stores false.
                if (node.Attributes["SupportCUDA"] != null) {
                    bool supportCuda = false;
                    bool.TryParse(node.Attributes["SupportCUDA"].Value, out supportCuda);
                    format.SupportCUDA = supportCuda;
                }
                if (node.Attributes["SupportLossLess"] != null) {
                    bool supportLossLess = false;
                    bool.TryParse(node.Attributes["SupportLossLess"].Value, out supportLossLess);
                    format.SupportLossLess = supportLossLess;
                }
                if (node.Attributes["SupportTransferToDevice"] != null) {
                    bool supportTransferToDevice = false;
                    bool.TryParse(node.Attributes["SupportTransferToDevice"].Value, out supportTransferToDevice);
                    format.SupportTransferToDevice = supportTransferToDevice;
                }
                if (node.Attributes["Format3DType"] != null) {
                    int format3DType = 0;
                    int.TryParse(node.Attributes["Format3DType"].Value, out format3DType);
                    format.Format3DType = (Mode)format3DType;
                }
                if (node.Attributes["deviceid"] != null) {
                    format.DeviceID = node.Attributes["deviceid"].Value;
                }
                // Child elements are matched by name and unknown ones are ignored. A repeated Name
                // or Description overwrites the earlier one.
                foreach (System.Xml.XmlNode childNode in node.ChildNodes) {
                    if (childNode.Name == "Name") {
                        format.Name = childNode.InnerText;
                    }
                    if (childNode.Name == "Description") {
                        format.Description = childNode.InnerText;
                    }
                    if (childNode.Name == "VideoEnc") {
                        format.LoadVideoInfo(childNode);
                    }
                    if (childNode.Name == "AudioEnc") {
                        format.LoadAudioInfo(childNode);
                    }
                }
                // Runs only after the VideoEnc and AudioEnc children have been read into the item.
                format.ApplySelectedParams();
                formats.Add(format);
            }
        }
        // Localization runs at the end of each format load, after both lists are filled.
        ApplyLocalization();
    }

    /// <summary>
    /// Public, so it can run again to reapply text from the current ML.ActiveLanguage. It only
    /// overwrites names, descriptions and titles that have a non-empty localized value.
    /// </summary>
    public void ApplyLocalization() {
        System.Xml.XmlNode customNode = ML.ActiveLanguage.GetCustomNode("Formats");
        if (customNode != null) {
            foreach (System.Xml.XmlNode childNode in customNode.ChildNodes) {
                if (childNode.Name == FormatInfoNodeName) {
                    int id = 0;
                    int.TryParse(childNode.Attributes["ID"].Value, out id);
                    TFormatItem format = FindFormat(id);
                    if (format != null) {
                        // Name and description are taken by position, from the first and second
                        // child nodes, not by element name. An index past the end yields null and
                        // is skipped.
                        if (childNode.ChildNodes[0] != null) {
                            string name = childNode.ChildNodes[0].InnerText;
                            if (!string.IsNullOrEmpty(name)) {
                                format.Name = name;
                            }
                        }
                        if (childNode.ChildNodes[1] != null) {
                            string description = childNode.ChildNodes[1].InnerText;
                            if (!string.IsNullOrEmpty(description)) {
                                format.Description = description;
                            }
                        }
                    }
                }
            }
        }
        customNode = ML.ActiveLanguage.GetCustomNode("profiles");
        if (customNode != null) {
            foreach (System.Xml.XmlNode childNode in customNode.ChildNodes) {
                if (childNode.Name == CategoryNodeName) {
                    int id = 0;
                    int.TryParse(childNode.Attributes["id"].Value, out id);
                    ProfileCategory category = FindCategory(id);
                    // The localized category must carry a title attribute. An empty title keeps
                    // the title read from Profile.dat.
                    if (category != null && !string.IsNullOrEmpty(childNode.Attributes["title"].Value)) {
                        category.Title = childNode.Attributes["title"].Value;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Returns the live list, so changes made by callers alter the catalog itself. Categories below
    /// works the same way.
    /// </summary>
    public List<TFormatItem> Formats {
        get {
            return formats;
        }
    }

    public List<ProfileCategory> Categories {
        get {
            return categories;
        }
    }
}
