using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using Syromex.CBS;

/// <summary>
/// The customisation of this copy: Customization.xml beside the exe, whose root's child elements give the product id
/// (ProductId), the language (Language) and page URLs by key (C1, C2, ...). Without the file the defaults hold.
/// </summary>
public static class ActivationStore
{
    /// <summary>
    /// Keys match case-insensitively, so &lt;language&gt; and &lt;Language&gt; are one key, and a
    /// later duplicate element overwrites an earlier one.
    /// </summary>
    private static readonly Dictionary<string, string> values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

    private static LanguageCode language = LanguageCode.KVDEFAULT;

    public static void Load(string path, LanguageCode defaultLanguage)
    {
        // Cleared first so that a reload without the file, or with a broken one, keeps nothing
        // from the previous load.
        values.Clear();
        language = defaultLanguage;
        if (!File.Exists(path))
        {
            return;
        }
        try
        {
            XmlDocument document = new XmlDocument();
            document.Load(path);
            foreach (XmlNode node in document.DocumentElement.ChildNodes)
            {
                if (node.NodeType == XmlNodeType.Element)
                {
                    values[node.Name] = node.InnerText.Trim();
                }
            }
            if (GetValue("Language").Length > 0)
            {
                // An unknown name throws and is caught below. The language then stays
                // defaultLanguage, while the values already read are kept.
                language = (LanguageCode)Enum.Parse(typeof(LanguageCode), GetValue("Language"), true);
            }
        }
        catch (Exception ex)
        {
            System.Diagnostics.Trace.WriteLine("ActivationStore.Load " + path + ": " + ex.Message);
        }
    }

    public static string GetValue(string key)
    {
        string value;
        // A missing key gives "", never null, so callers test Length or IsNullOrEmpty.
        return values.TryGetValue(key, out value) ? value : string.Empty;
    }

    public static string GetProductId()
    {
        return GetValue("ProductId");
    }

    /// <summary>The customised FAQ page (key FAQ), or "" for the product's default page.</summary>
    public static string GetFaqUrl()
    {
        return GetValue("FAQ");
    }

    public static LanguageCode GetLanguage()
    {
        return language;
    }
}
