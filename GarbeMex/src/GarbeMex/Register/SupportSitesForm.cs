/*
 * Shows a modal dialog with a headline, a flow panel of site entries and an image for other sites.
 * LoadSites runs on load and turns each name and host pair in the sites table into a SiteListItem
 * whose skin name carries that entry's position. ApplyLayout centers the count label and title
 * horizontally as one block.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using WUL.Ctrls;
using WUL.Localization;

namespace GarbeMex.Register
{
    public partial class SupportSitesForm : BaseForm
    {
        private Dictionary<string, string> sites = new Dictionary<string, string> {
            { "YouTube","www.youtube.com"},
            { "Facebook","www.facebook.com"},
            { "Vimeo","www.vimeo.com"},
            { "Dailymotion","www.dailymotion.com"},
            { "BBC","www.bbc.com"},
            { "NBC","www.nbc.com"},
            { "YaHoo","www.yahoo.com"},
            { "ESPN","sports.espn.go.com"},
            { "Niconico","www.nicovideo.jp"},
            { "FC2","www.fc2.com"},
            { "CBS","www.cbsnews.com"},
            { "YouKu","www.youku.com"},
            { "Lynda","www.lynda.com"},
            { "Fox","www.fox.com"},
            { "GyaO","gyao.yahoo.co.jp"},
            { "MTV","www.mtv.com"},
        };
        /// <summary>
        /// Index 0 gives "SupportSite0"; the number is the entry's position in the dictionary's
        /// enumeration.
        /// </summary>
        private string SiteSkinName = "SupportSite{0}";
        public static void ShowSupportSites(IWin32Window owner)
        {
            // The using block disposes the form once the modal dialog closes.
            using (var frm = new SupportSitesForm())
            {
                frm.ShowDialog(owner);
            }
        }

        public SupportSitesForm()
        {
            InitializeComponent();
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            LoadSites();
        }

        protected override void ApplyLayout()
        {
            base.ApplyLayout();
            // Centers count plus title plus a DPI-scaled 2-unit gap as one block; with width 808,
            // count 118 and title 196, the gap of 2 gives (808-118-196-2)/2 = 246.
            this.lblSiteCount.Left = (this.Width - this.lblSiteCount.Width - this.lblTitle.Width - AppHelpers.DPI(2)) / 2;
            AppHelpers.CenterVertical(lblTitle, lblSiteCount, 2, false);
        }

        private void LoadSites()
        {
            var index = 0;
            foreach (var item in sites)
            {
                var site = new SiteListItem(string.Format(SiteSkinName, index), item.Key, item.Value);
                this.pnlSites.GControls.Add(site);
                index++;
            }
        }
    }
}
