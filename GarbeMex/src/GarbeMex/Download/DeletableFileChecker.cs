using System;

namespace GarbeMex.Download
{
    /// <summary>The file of kind T whose side files (subtitles) may be deleted now; null while there is none.</summary>
    public class DeletableFileChecker<T>
    {
        /// <summary>
        /// There is one per type T, and each new checker replaces the last.
        /// </summary>
        private static DeletableFileChecker<T> instance;

        private readonly string fileName;

        public DeletableFileChecker(string fileName)
        {
            this.fileName = fileName;
            instance = this;
        }

        public static DeletableFileChecker<T> GetInstance()
        {
            return instance;
        }

        public bool IsCurrent(string name)
        {
            // Case is ignored, so "A.MP4" matches "a.mp4".
            return string.Equals(this.fileName, name, StringComparison.OrdinalIgnoreCase);
        }
    }
}
