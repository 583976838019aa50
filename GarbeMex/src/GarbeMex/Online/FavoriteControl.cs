/*
 * Shows a grid of favorite sites that the user can click and reorder by dragging. The list is
 * stored in fav.ini under the user data folder. LoadSites, run from OnLoad, first copies a default
 * ini from the application folder if none exists, then reads a fixed number of slots into
 * FavoriteItem entries and prunes unused png files. Clicking an item raises SiteClickEvent with
 * its url, and dropping one item onto another moves it and sets FavoriteItem.DataChanged.
 * SaveSites, run from OnFormClosed, rewrites the ini in the current view order, but only when that
 * flag is set.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using WUL.Forms;
using WUL.Tasks;
using WUL.Configuration;

namespace GarbeMex.Online
{
    [ToolboxItem(true)]
    public partial class FavoriteControl : BasePage
    {
        /// <summary>
        /// Raised only with a non-empty url, because OnSiteClick ignores items whose url is empty.
        /// </summary>
        public event Action<string> SiteClickEvent;

        private static string IniSectionName = "FavSites";
        /// <summary>
        /// Key templates filled with the slot index. For example, slot 3 reads Site3Href,
        /// Site3Snapshot, Site3Ico and Site3Title from the FavSites section.
        /// </summary>
        private static string IniKeyNameHref = "Site{0}Href";
        private static string IniKeyNameSnapshot = "Site{0}Snapshot";
        private static string IniKeyNameFavicon = "Site{0}Ico";
        private static string IniKeyNameTitle = "Site{0}Title";

        /// <summary>
        /// LoadSites reads exactly this many slots and adds one item per slot, whether or not that
        /// slot's keys exist.
        /// </summary>
        private static readonly int MaxSitesCount = 12;

        private string dataPath = AppHelpers.GetUserDataFolder();

        public FavoriteControl()
        {           
            this.InitializeComponent();
            this.InitializeView();        
        }

        #region Default Sites

        private void InitializeView()
        {
            this.favView.ThumbnailSize = WUL.Forms.ThumbnailSize.Huge;
            this.favView.ThumbSize = new System.Drawing.Size(AppHelpers.DPI(153), AppHelpers.DPI(103));
            this.favView.IconSpacing = new System.Drawing.Size(AppHelpers.DPI(24), AppHelpers.DPI(6));

            //Binding mouse events.
            this.favView.MouseMove += new MouseEventHandler(favView_MouseMove);
            this.favView.DragDrop += new DragEventHandler(favView_DragDrop);
            this.favView.DragOver += new DragEventHandler(favView_DragOver);
        }

        /// <summary>
        /// Deleting the user's ini before reloading makes LoadSites copy the default file again,
        /// which brings back the default favorites. If the default file is absent, the view is left
        /// empty.
        /// </summary>
        public void ClearFavorites()
        {
            String configPath = Path.Combine(dataPath, "fav", "fav.ini");
            if (File.Exists(configPath)) File.Delete(configPath);

            this.favView.Items.Clear();
            this.LoadSites();
        }

        #endregion
        #region Methods of Interface

        /// <summary>
        /// Load page data.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // Skipped in the designer, so design-time hosting reads no files.
            if (!this.DesignMode)
            {
                this.LoadSites();
            }
        }

        /// <summary>
        /// Saves the favourite sites.
        /// </summary>
        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            base.OnFormClosed(e);
            this.SaveSites();
        }

        #endregion

        #region Load and Save Sites Methods

        private void LoadSites()
        { 
            String configPath = Path.Combine(dataPath, "fav", "fav.ini");

            //如果收藏夹配置文件不存在，则还原缺省配置文件
            if (!File.Exists(configPath))
            {
                string strDefConfig = Path.Combine(AppHelpers.GetAppFolder(), "fav", "fav_bak.ini");
                // With neither the user file nor the default file, the method returns and the view
                // stays empty.
                if (!File.Exists(strDefConfig)) return;
                // The fav folder may not exist yet; CreateDirectory does nothing if it already
                // does.
                Directory.CreateDirectory(Path.GetDirectoryName(configPath));

                File.Copy(strDefConfig, configPath);
            }

            List<String> existSites = new List<string>();

            IniFile favIni = new IniFile(configPath);

            //加载 .ini 文件中所有的收藏夹
            for (int i = 0; i < MaxSitesCount; i++)
            {
                // A missing key reads as an empty string, so an absent slot still becomes an item
                // built from empty values.
                string strHref = favIni.ReadValue(IniSectionName, string.Format(IniKeyNameHref, i), String.Empty);
                string strSnapshot = favIni.ReadValue(IniSectionName, string.Format(IniKeyNameSnapshot, i), String.Empty);
                string strFavicon = favIni.ReadValue(IniSectionName, string.Format(IniKeyNameFavicon, i), String.Empty);
                string strTitle = favIni.ReadValue(IniSectionName, string.Format(IniKeyNameTitle, i), String.Empty);

                SiteData siteInfo = new SiteData(strHref, strTitle, strSnapshot, strFavicon);
                // Collects the snapshot path of every slot. The cleanup below keeps only png files
                // whose full path matches one of these strings exactly.
                existSites.Add(siteInfo.backimage);
                FavoriteItem item = new FavoriteItem(siteInfo);
                item.SiteClickEvent += new Action<SiteData>(this.OnSiteClick);
                this.favView.Items.Add(item);
            }

            //清除冗余的无用图标文件
            try
            {
                string strFaviconPath = System.IO.Path.Combine(dataPath, "fav", "sitelogo");
                string[] arrSites = Directory.GetFiles(strFaviconPath, "*.png");
                foreach (string strSite in arrSites)
                {
                    // Paths shorter than this are skipped and never deleted.
                    if (strSite.Length < 36) continue; //有效的图标长度定义为36  
                    if (existSites.IndexOf(strSite) == -1) File.Delete(strSite);
                }
            }
            catch { }
        }

        /// <summary>
        /// This method will called while user click on the favourite item.
        /// </summary>
        private void OnSiteClick(SiteData siteData)
        {
            string url = siteData.url;
            if (string.IsNullOrEmpty(url)) return;
            // Copying the handler to a local avoids calling null if the last subscriber is removed
            // between the check and the call.
            Action<string> handler = this.SiteClickEvent;
            if (handler != null) handler(url);
        }

        /// <summary>
        /// Saving favourite sites.
        /// </summary>
        private void SaveSites()
        {
            // DataChanged is static on FavoriteItem and is set after a drag move, so nothing is
            // written when the order never changed.
            if (!FavoriteItem.DataChanged) return;
            String parentDir = Path.Combine(dataPath, "fav") + Path.DirectorySeparatorChar;
            String configPath = Path.Combine(parentDir, "fav.ini");

            // Deleting the file first ensures that slots beyond the current item count do not
            // survive from an older file.
            if (File.Exists(configPath)) File.Delete(configPath);

            IniFile favIni = new IniFile(configPath);

            // Keys use each item's current position, so a drag reorder is saved as renumbered
            // slots.
            for (int i = 0; i <= this.favView.Items.Count - 1; i++)
            {
                FavoriteItem item = this.favView.Items[i] as FavoriteItem;
                if (item != null)
                {
                    SiteData siteInfo = item.SiteInfo;
                    favIni.WriteValue(IniSectionName, string.Format(IniKeyNameHref, i), siteInfo.url + string.Empty);
                    favIni.WriteValue(IniSectionName, string.Format(IniKeyNameTitle, i), siteInfo.title + string.Empty);

                    // An image that exists on disk is stored with the fav folder prefix removed,
                    // so parentDir plus "sitelogo\a.png" becomes "sitelogo\a.png". A path that
                    // does not exist is stored unchanged.
                    string imgFile = System.IO.File.Exists(siteInfo.backimage) ? siteInfo.backimage.Replace(parentDir, string.Empty) : siteInfo.backimage;
                    favIni.WriteValue(IniSectionName, string.Format(IniKeyNameSnapshot, i), imgFile+ string.Empty);

                    imgFile = System.IO.File.Exists(siteInfo.icon) ? siteInfo.icon.Replace(parentDir, string.Empty) : siteInfo.icon;
                    // Every item except the last gets a line break appended to its icon value.
                    if (i < this.favView.Items.Count - 1)
                    {
                        imgFile = imgFile + "\r\n";
                    }
                    favIni.WriteValue(IniSectionName, string.Format(IniKeyNameFavicon, i), imgFile + string.Empty);
                }
            }
        }

        #endregion
        #region Event Handlers of Favourite Control

        private void favView_DragOver(object sender, DragEventArgs e)
        {
            // Starts from None, so any position that fails the checks below refuses the drop.
            e.Effect = DragDropEffects.None;
            FavoriteItem favoriteItem = this.favView.GetItemAt(this.favView.PointToClient(new Point(e.X, e.Y))) as FavoriteItem;
            if (favoriteItem != null && this.favView.SelectedItem != null)
            {
                SiteData siteInfo = favoriteItem.SiteInfo;
                // The add-new placeholder can be neither dragged nor used as a drop target.
                if (!siteInfo.IsAddNew())
                {
                    SiteData siteInfoSel = ((FavoriteItem)this.favView.SelectedItem).SiteInfo;
                    if (!siteInfoSel.IsAddNew())
                    {
                        e.Effect = DragDropEffects.Move;
                    }
                }
            }
        }

        private void favView_DragDrop(object sender, DragEventArgs e)
        {
            FavoriteItem selItem = this.favView.SelectedItem as FavoriteItem;
            if (selItem == null) return;

            FavoriteItem item = this.favView.GetItemAt(this.favView.PointToClient(new Point(e.X, e.Y))) as FavoriteItem;
            if (item == null) return;

            int index = item.Index;

            // Dropping an item onto itself changes nothing and leaves DataChanged as it was.
            if (selItem.Index != index)
            {
                // BeginUpdate and EndUpdate bracket the move so the view redraws only once.
                this.favView.BeginUpdate();
                this.favView.Items.MoveItem(selItem.Index, index);
                this.favView.EndUpdate();
                FavoriteItem.DataChanged = true;
            }
        }

        private void favView_MouseMove(object sender, MouseEventArgs e)
        {
            // Each mouse move with the left button held starts a drag of the selected item, but
            // only while the view allows dropping.
            if (e.Button == MouseButtons.Left && this.favView.AllowDrop)
            {
                this.favView.DoDragDrop(this.favView.SelectedItem, DragDropEffects.Move);
            }
        }

        #endregion
    }
}
