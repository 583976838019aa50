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

    private static FormatCatalog instance;

    private bool loaded;

    private List<ProfileCategory> categories = new List<ProfileCategory>();

    private List<TFormatItem> formats = new List<TFormatItem>();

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
        xmlDocument.XmlResolver = null;
        xmlDocument.Load(path);
        foreach (System.Xml.XmlNode node in xmlDocument.DocumentElement.ChildNodes) {
            if (node.Name == CategoryNodeName) {
                ProfileCategory category = new ProfileCategory();
                int result = 0;
                int.TryParse(node.Attributes["id"].Value, out result);
                category.Id = result;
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
                TFormatItem tFormatItem = new TFormatItem();
                int result = 0;
                int.TryParse(node.Attributes["ID"].Value, out result);
                tFormatItem.ID = result;
                tFormatItem.Icon = node.Attributes["Icon"].Value;
                int result2 = 0;
                int.TryParse(node.Attributes["Categoryid"].Value, out result2);
                tFormatItem.CateID = result2;
                tFormatItem.FourCC = FourCcCodec.Encode(node.Attributes["FourCC"].Value);
                tFormatItem.FormatExt = node.Attributes["Format"].Value;
                if (node.Attributes["SupportCUDA"] != null) {
                    bool result3 = false;
                    bool.TryParse(node.Attributes["SupportCUDA"].Value, out result3);
                    tFormatItem.SupportCUDA = result3;
                }
                if (node.Attributes["SupportLossLess"] != null) {
                    bool result4 = false;
                    bool.TryParse(node.Attributes["SupportLossLess"].Value, out result4);
                    tFormatItem.SupportLossLess = result4;
                }
                if (node.Attributes["SupportTransferToDevice"] != null) {
                    bool result5 = false;
                    bool.TryParse(node.Attributes["SupportTransferToDevice"].Value, out result5);
                    tFormatItem.SupportTransferToDevice = result5;
                }
                if (node.Attributes["Format3DType"] != null) {
                    int result6 = 0;
                    int.TryParse(node.Attributes["Format3DType"].Value, out result6);
                    tFormatItem.Format3DType = (Mode)result6;
                }
                if (node.Attributes["deviceid"] != null) {
                    tFormatItem.DeviceID = node.Attributes["deviceid"].Value;
                }
                foreach (System.Xml.XmlNode childNode in node.ChildNodes) {
                    if (childNode.Name == "Name") {
                        tFormatItem.Name = childNode.InnerText;
                    }
                    if (childNode.Name == "Description") {
                        tFormatItem.Description = childNode.InnerText;
                    }
                    if (childNode.Name == "VideoEnc") {
                        tFormatItem.LoadVideoInfo(childNode);
                    }
                    if (childNode.Name == "AudioEnc") {
                        tFormatItem.LoadAudioInfo(childNode);
                    }
                }
                tFormatItem.ApplySelectedParams();
                formats.Add(tFormatItem);
            }
        }
        ApplyLocalization();
    }

    public void ApplyLocalization() {
        System.Xml.XmlNode customNode = ML.ActiveLanguage.GetCustomNode("Formats");
        if (customNode != null) {
            foreach (System.Xml.XmlNode childNode in customNode.ChildNodes) {
                if (childNode.Name == FormatInfoNodeName) {
                    int result = 0;
                    int.TryParse(childNode.Attributes["ID"].Value, out result);
                    TFormatItem tFormatItem = FindFormat(result);
                    if (tFormatItem != null) {
                        if (childNode.ChildNodes[0] != null) {
                            string innerText = childNode.ChildNodes[0].InnerText;
                            if (!string.IsNullOrEmpty(innerText)) {
                                tFormatItem.Name = innerText;
                            }
                        }
                        if (childNode.ChildNodes[1] != null) {
                            string innerText2 = childNode.ChildNodes[1].InnerText;
                            if (!string.IsNullOrEmpty(innerText2)) {
                                tFormatItem.Description = innerText2;
                            }
                        }
                    }
                }
            }
        }
        customNode = ML.ActiveLanguage.GetCustomNode("profiles");
        if (customNode != null) {
            foreach (System.Xml.XmlNode childNode2 in customNode.ChildNodes) {
                if (childNode2.Name == CategoryNodeName) {
                    int result2 = 0;
                    int.TryParse(childNode2.Attributes["id"].Value, out result2);
                    ProfileCategory category = FindCategory(result2);
                    if (category != null && !string.IsNullOrEmpty(childNode2.Attributes["title"].Value)) {
                        category.Title = childNode2.Attributes["title"].Value;
                    }
                }
            }
        }
    }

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
