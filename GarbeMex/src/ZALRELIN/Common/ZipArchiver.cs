using System.IO;
using System.IO.Compression;

namespace ZALRELIN.Common
{
    /// <summary>Packs files into a zip; files below the zip's folder keep their relative path.</summary>
    public static class ZipArchiver
    {
        public static void CreateZip(string[] files, string zipPath)
        {
            // The trailing separator stops a sibling folder sharing the name prefix from matching,
            // and keeps it out of entry names. With the zip in C:\logs, C:\logs\sub\a.txt is
            // stored as "sub\a.txt".
            string folder = Path.GetDirectoryName(Path.GetFullPath(zipPath)) + Path.DirectorySeparatorChar;
            using (ZipArchive archive = ZipFile.Open(zipPath, ZipArchiveMode.Create))
            {
                foreach (string file in files)
                {
                    string path = Path.GetFullPath(file);
                    // The zip itself and missing files are skipped. Files outside the folder keep
                    // only their name, so two of them can share an entry name.
                    if (path == Path.GetFullPath(zipPath) || !File.Exists(path))
                    {
                        continue;
                    }
                    string name = path.StartsWith(folder) ? path.Substring(folder.Length) : Path.GetFileName(path);
                    // The log is still open for writing, so it is read with sharing.
                    using (FileStream source = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete))
                    using (Stream target = archive.CreateEntry(name).Open())
                    {
                        source.CopyTo(target);
                    }
                }
            }
        }
    }
}
