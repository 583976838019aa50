/*
 * Keeps an INI file as case-insensitive sections of case-insensitive keys, parsed once in the
 * constructor. Reads come from memory. Every write updates memory and then rewrites the whole file
 * in one go. After a read failure sets unreadable, writes still change memory but never reach the
 * disk. The public reads and writes go through a lock on the sections dictionary.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

/// <summary>
/// An INI file: [section] and key=value lines, read when created and written back on every change
/// (never over a file that could not be read: its settings would be lost).
/// </summary>
public class IniFile
{
    private readonly string path;

    private bool unreadable;

    private readonly Dictionary<string, Dictionary<string, string>> sections = new Dictionary<string, Dictionary<string, string>>(StringComparer.OrdinalIgnoreCase);

    public IniFile(string path)
    {
        this.path = path;
        // A missing file leaves no sections but stays writable; the first write creates it.
        if (!File.Exists(path))
        {
            return;
        }
        try
        {
            Dictionary<string, string> section = null;
            foreach (string rawLine in File.ReadAllLines(path, Encoding.UTF8))
            {
                string line = rawLine.Trim();
                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    // A bracketed line opens or reuses that section.
                    section = GetSection(line.Substring(1, line.Length - 2).Trim());
                }
                else if (section != null && line.IndexOf('=') > 0 && !line.StartsWith(";"))
                {
                    int index = line.IndexOf('=');
                    // Lines before any section, comment lines and lines with no key before '=' are
                    // skipped. The split is at the first '=', so "a = b=c" gives key a and value
                    // b=c, and a repeated key keeps its last value.
                    section[line.Substring(0, index).Trim()] = line.Substring(index + 1).Trim();
                }
            }
        }
        catch (Exception ex)
        {
            // Sections parsed before the failure stay in memory.
            unreadable = true;
            System.Diagnostics.Trace.WriteLine("IniFile read failed, defaults used and the file left as it is: " + path + " " + ex.Message);
        }
    }

    public string FileName
    {
        get { return path; }
    }

    public string ReadValue(string section, string key, string defaultValue)
    {
        lock (sections)
        {
            Dictionary<string, string> values;
            string value;
            if (sections.TryGetValue(section, out values) && values.TryGetValue(key, out value))
            {
                return value;
            }
            return defaultValue;
        }
    }

    public void WriteValue(string section, string key, string value)
    {
        lock (sections)
        {
            // A null value is stored as empty.
            GetSection(section)[key] = value ?? string.Empty;
            Save();
        }
    }

    public bool ReadBool(string section, string key, bool defaultValue)
    {
        // Any nonzero integer reads as true, so "2" is true; a missing or non-numeric value gives
        // the default.
        return ReadInt(section, key, defaultValue ? 1 : 0) != 0;
    }

    public void WriteBool(string section, string key, bool value)
    {
        WriteInt(section, key, value ? 1 : 0);
    }

    public int ReadInt(string section, string key, int defaultValue)
    {
        int value;
        // A value that does not parse as an int falls back to the default.
        return int.TryParse(ReadValue(section, key, null), out value) ? value : defaultValue;
    }

    public void WriteInt(string section, string key, int value)
    {
        WriteValue(section, key, value.ToString());
    }

    private Dictionary<string, string> GetSection(string name)
    {
        Dictionary<string, string> values;
        if (!sections.TryGetValue(name, out values))
        {
            values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            sections[name] = values;
        }
        return values;
    }

    private void Save()
    {
        if (unreadable)
        {
            return;
        }
        StringBuilder text = new StringBuilder();
        // Sections and keys are written in the dictionaries' enumeration order.
        foreach (KeyValuePair<string, Dictionary<string, string>> section in sections)
        {
            text.AppendLine("[" + section.Key + "]");
            foreach (KeyValuePair<string, string> pair in section.Value)
            {
                text.AppendLine(pair.Key + "=" + pair.Value);
            }
        }
        string folder = Path.GetDirectoryName(path);
        if (!string.IsNullOrEmpty(folder))
        {
            // Creates the folder first so the write does not fail for lack of it.
            Directory.CreateDirectory(folder);
        }
        File.WriteAllText(path, text.ToString(), Encoding.UTF8);
    }
}
