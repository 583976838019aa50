/*
 * Wraps one INI file and hands out named sections of it. Each SettingsSection keeps the
 * SettingsBase that created it and reads and writes its keys through that owner's single IniFile,
 * so all sections share one storage and see each other's writes. The typed GetValue and SetValue
 * overloads pick the file's string, int or bool method by the type of the value or default given.
 * KeyValueSettings works on the "General" section and FolderSettings on the "Path" section.
 */
using System;
using System.IO;

/// <summary>
/// The settings file (an INI file in the user data folder) and the sections AppSettings reads and writes through.
/// </summary>
public class SettingsBase
{
    /// <summary>
    /// Created once in the constructor and shared by every section built on this owner.
    /// </summary>
    private readonly IniFile storage;

    public SettingsBase(string configPath, int productId, string productName, string registryRoot)
    {
        storage = new IniFile(configPath);
    }

    public static string DataFolderPath { get; set; }

    /// <summary>
    /// Typed as object, so a caller must cast it to IniFile to use it.
    /// </summary>
    public object GetStorage()
    {
        return storage;
    }

    /// <summary>A named section of the settings file.</summary>
    public class SettingsSection
    {
        private readonly SettingsBase owner;

        /// <summary>
        /// Fixed at construction; every read and write of this section goes under this name.
        /// </summary>
        private readonly string sectionName;

        public SettingsSection(SettingsBase owner, string sectionName)
        {
            this.owner = owner;
            this.sectionName = sectionName;
        }

        public object GetStorage()
        {
            return owner.storage;
        }

        public string GetSectionName()
        {
            return sectionName;
        }

        /// <summary>
        /// The default is passed on to the file's reader together with this section's name, e.g.
        /// GetValue("Skin", "Default") in the General section.
        /// </summary>
        protected string GetValue(string key, string defaultValue)
        {
            return owner.storage.ReadValue(sectionName, key, defaultValue);
        }

        protected int GetValue(string key, int defaultValue)
        {
            return owner.storage.ReadInt(sectionName, key, defaultValue);
        }

        protected bool GetValue(string key, bool defaultValue)
        {
            return owner.storage.ReadBool(sectionName, key, defaultValue);
        }

        protected void SetValue(string key, string value)
        {
            owner.storage.WriteValue(sectionName, key, value);
        }

        protected void SetValue(string key, int value)
        {
            owner.storage.WriteInt(sectionName, key, value);
        }

        protected void SetValue(string key, bool value)
        {
            owner.storage.WriteBool(sectionName, key, value);
        }
    }

    /// <summary>The product's general values: language, skin, product id and the keys of GeneralSettings.</summary>
    public class KeyValueSettings : SettingsSection
    {
        private readonly int productId;

        /// <summary>
        /// The section name is always "General", and the product id is kept only as the default for
        /// GetProductId.
        /// </summary>
        public KeyValueSettings(SettingsBase owner, int productId, string productName, string registryRoot) : base(owner, "General")
        {
            this.productId = productId;
        }

        public string GetLanguage()
        {
            return GetValue("Language", "ENG");
        }

        public string GetSkin()
        {
            return GetValue("Skin", "Default");
        }

        /// <summary>
        /// The product id given to the constructor is the default passed to the reader; after
        /// SetProductId writes ProductID, reads go through the stored key.
        /// </summary>
        public int GetProductId()
        {
            return GetValue("ProductID", productId);
        }

        public void SetProductId(int value)
        {
            SetValue("ProductID", value);
        }
    }

    /// <summary>The folders the program saves to, and its own cache folder.</summary>
    public class FolderSettings : SettingsSection
    {
        public FolderSettings(SettingsBase owner) : base(owner, "Path")
        {
        }

        /// <summary>
        /// Not read from the Path section: the result is always the user data folder plus "cache",
        /// whatever the file holds.
        /// </summary>
        public string GetCacheFolder()
        {
            return Path.Combine(AppHelpers.GetUserDataFolder(), "cache");
        }
    }
}
