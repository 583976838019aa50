// Stand-in for the maker's WUL multi-language service: no language files exist, so every text is the
// default the caller passes; loading a language only records its id.
using System;
using System.ComponentModel;
using System.Xml;

namespace WUL.Localization
{
    public static class ML
    {
        public static string ActiveLanguageId { get; private set; } = "ENG";

        public static LanguageResource ActiveLanguage { get; } = new LanguageResource();

        public static string LanguagePattern { get; private set; }

        public static string ProductKey { get; private set; }

        public static string GetText(string key, string text)
        {
            return text;
        }

        /// <summary>A text with no default: with no language file only the key is known.</summary>
        public static string GetText(string key)
        {
            return key;
        }

        public static void LoadDefaultLanguages(string pattern, string productKey)
        {
            LanguagePattern = pattern;
            ProductKey = productKey;
        }

        public static void LoadLangResById(string languageId)
        {
            if (!string.IsNullOrEmpty(languageId))
            {
                ActiveLanguageId = languageId;
            }
        }
    }

    /// <summary>The active language's resource; with no language file it has no custom nodes.</summary>
    public class LanguageResource
    {
        public XmlNode GetCustomNode(string name)
        {
            return null;
        }
    }

    /// <summary>Per-component language/skin hook: a form may change the name a component is looked up by.</summary>
    public class CustomComponentLanguageEventArgs : EventArgs
    {
        public CustomComponentLanguageEventArgs(Component component, string componentName)
        {
            Component = component;
            ComponentName = componentName;
        }

        public Component Component { get; }

        public string ComponentName { get; set; }
    }

    public static class GML
    {
        public static void LoadComponentLangRes(Component component)
        {
        }
    }
}
