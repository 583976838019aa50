using System.IO;

namespace GarbeMex.Online
{
    /// <summary>
    /// One favorite tile: the site's address and title and the full paths of its snapshot and favicon files
    /// (fav.ini keeps them relative to the fav folder).
    /// </summary>
    public class SiteData
    {
        public string url;

        public string title;

        public string backimage;

        public string icon;

        public SiteData(string href, string title, string snapshot, string favicon)
        {
            this.url = href;
            this.title = title;
            this.backimage = GetFullPath(snapshot);
            this.icon = GetFullPath(favicon);
        }

        /// <summary>An empty tile, shown as "Add New".</summary>
        public bool IsAddNew()
        {
            return string.IsNullOrEmpty(this.url);
        }

        /// <summary>The placeholder shown while a site has no snapshot.</summary>
        public string GetDefaultImage()
        {
            return Path.Combine(AppHelpers.GetAppFolder(), "fav", "loading.gif");
        }

        /// <summary>
        /// Empties every field, so IsAddNew then returns true and the tile shows as "Add New".
        /// </summary>
        public void ResetDefault()
        {
            this.url = string.Empty;
            this.title = string.Empty;
            this.backimage = string.Empty;
            this.icon = string.Empty;
        }

        /// <summary>
        /// Rooted paths and null or empty values pass through unchanged; a relative name such as
        /// "a.png" becomes the user data folder plus "fav\a.png".
        /// </summary>
        private static string GetFullPath(string path)
        {
            if (string.IsNullOrEmpty(path) || Path.IsPathRooted(path))
            {
                return path;
            }
            return Path.Combine(AppHelpers.GetUserDataFolder(), "fav", path);
        }
    }
}
