/*
 * Builds a trial-table row out of four labels, and a Download row whose limit text comes from the
 * trial allowance. Cell widths are logical pixels scaled by AppHelpers.DPI.
 */
using System.Drawing;
using System.Windows.Forms;
using WUL.Ctrls;
using WUL.Localization;

namespace GarbeMex.Register
{
    /// <summary>
    /// A row of the trial window's table: feature, main feature, the trial's limit and a check mark for the full version.
    /// </summary>
    public class TrialListItem : GCustomListViewItem
    {
        public TrialListItem(string feature, string description, string trialLimit)
        {
            base.Height = AppHelpers.DPI(44);
            AddCell(feature, 100, ContentAlignment.MiddleCenter, new Font("Tahoma", 9.5f, FontStyle.Bold), Color.FromArgb(59, 59, 59));
            AddCell(description, 490, ContentAlignment.MiddleLeft, new Font("Tahoma", 9f), Color.FromArgb(59, 59, 59));
            AddCell(trialLimit, 90, ContentAlignment.MiddleCenter, new Font("Tahoma", 9f), Color.FromArgb(230, 80, 40));
            // The last cell is a fixed check mark; the four widths sum to 760 logical pixels.
            AddCell("\u2714", 80, ContentAlignment.MiddleCenter, new Font("Tahoma", 11f, FontStyle.Bold), Color.FromArgb(0, 163, 195));
        }

        private void AddCell(string text, int width, ContentAlignment align, Font font, Color color)
        {
            GLabel label = new GLabel();
            label.Text = text;
            label.TextAlign = align;
            label.Font = font;
            label.ForeColor = color;
            // Each label docks left and is brought to the front, so it docks after the earlier
            // ones and lands to their right.
            label.Dock = DockStyle.Left;
            label.Width = AppHelpers.DPI(width);
            base.GControls.Add(label);
            label.BringToFront();
        }
    }

    /// <summary>The Download row: the trial allows a fixed number of downloads.</summary>
    public class TrialDownloadListItem : TrialListItem
    {
        /// <summary>
        /// The limit is read from UsageCounter.Allowance, so with 10 it shows "10 downloads".
        /// </summary>
        public TrialDownloadListItem()
            : base(ML.GetText("INF_Download", "Download"), ML.GetText("INF_DownloadLimit", "Download videos and music from YouTube and 10,000+ other sites."), string.Format(ML.GetText("INF_DownloadCountLimit", "{0} downloads"), UsageCounter.Allowance))
        {
        }
    }
}
