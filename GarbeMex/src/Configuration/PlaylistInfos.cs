using System.Collections.Generic;

namespace Configuration
{
    /// <summary>A downloaded playlist: the name of the folder its items are saved in.</summary>
    public class PlaylistInfo
    {
        public PlaylistInfo(string name)
        {
            this.Name = name;
        }

        public string Name { get; private set; }
    }

    /// <summary>The playlists downloaded in this session, by folder name; a new playlist's folder name is made unique against them.</summary>
    public static class PlaylistInfos
    {
        /// <summary>
        /// Keyed by folder name with the default comparer, so names differ by case and adding a
        /// name already present throws.
        /// </summary>
        public static readonly Dictionary<string, PlaylistInfo> Instance = new Dictionary<string, PlaylistInfo>();
    }
}
