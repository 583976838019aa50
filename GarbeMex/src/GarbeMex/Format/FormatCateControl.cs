/*
 * Shows a horizontal strip of category tiles with left and right scroll buttons, and reports which
 * tile is selected. InitializeItems must be called after construction. It loads the format
 * catalog, places an optional recent-use tile and then one tile per catalog category side by side,
 * selects a starting tile and updates the buttons. Selection is exclusive: every tile's
 * SelectChanged goes to one handler, which marks only the sender selected and re-raises it through
 * the public SelectChanged event. Scrolling moves every tile by one tile width and then
 * re-evaluates which buttons are enabled.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using WUL.Ctrls;
using WUL.Localization;

namespace GarbeMex.Format
{
    public class FormatCateControl : GUserControl
    {
        private IContainer components;
        private GButton btnLeft;
        private GButton btnRight;
        private GPanel pnlCateItems;

        public FormatCateControl()
        {
            InitializeComponent();
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
        }

        public void InitializeItems()
        {
            FormatCatalog.Instance.EnsureLoaded();
            int nextLeft = 0;
            // Without a recent tile, the third catalog tile (index 2) starts selected; when the
            // recent tile is added it takes index 0 and is selected instead.
            int initialIndex = 2;
            if (!string.IsNullOrEmpty(AppSettings.Instance.GetGeneralSettings().GetRecentUseFormat()))
            {
                ProfileCategory recentCategory = new ProfileCategory();
                recentCategory.Id = 0;
                recentCategory.Icon = "MenuRecentUsed";
                recentCategory.Title = ML.GetText("INF_RecentUsed", "Recent");
                FormatCateItem formatCateItem = new FormatCateItem(recentCategory);
                formatCateItem.SelectChanged += new EventHandler(this.OnCateItemSelectChanged);
                formatCateItem.Left = nextLeft;
                formatCateItem.Visible = true;
                // Tiles are laid out by accumulated width, e.g. two tiles 100 wide sit at Left 0
                // and Left 100.
                nextLeft += formatCateItem.Width;
                this.pnlCateItems.GControls.Add(formatCateItem);
                initialIndex = 0;
            }
            foreach (ProfileCategory category in FormatCatalog.Instance.Categories)
            {
                FormatCateItem formatCateItem = new FormatCateItem(category);
                formatCateItem.SelectChanged += new EventHandler(this.OnCateItemSelectChanged);
                formatCateItem.Left = nextLeft;
                formatCateItem.Visible = true;
                nextLeft += formatCateItem.Width;
                this.pnlCateItems.GControls.Add(formatCateItem);
            }
            // When there are no more tiles than initialIndex, nothing is selected and
            // SelectChanged is not raised.
            if (pnlCateItems.GControls.Count > initialIndex)
            {
                (this.pnlCateItems.GControls[initialIndex] as FormatCateItem).IsSelected = true;
                this.OnCateItemSelectChanged(this.pnlCateItems.GControls[initialIndex] as FormatCateItem, null);
            }
            this.UpdateScrollButtons();
        }

        private void OnCateItemSelectChanged(object sender, EventArgs e)
        {
            FormatCateItem clickedItem = sender as FormatCateItem;
            // Every panel child is cast to FormatCateItem here, so the panel must hold only tiles.
            foreach (FormatCateItem item in this.pnlCateItems.GControls)
            {
                if (clickedItem == item)
                {
                    item.IsSelected = true;
                    if (this.SelectChanged != null)
                        this.SelectChanged(item, null);
                }
                else
                    item.IsSelected = false;
            }
        }

        private void btnRight_Click(object sender, EventArgs e)
        {
            this.ScrollItems(false);
        }

        private void ScrollItems(bool toLeft)
        {
            if (this.pnlCateItems.GControls.Count == 0)
                return;
            // The first tile's width is the step; btnLeft gives a negative step, so tiles move
            // right, e.g. Left -100 becomes 0. Nothing clamps the offset; only the button enabled
            // states limit it.
            int step = toLeft ? -this.pnlCateItems.GControls[0].Width : this.pnlCateItems.GControls[0].Width;
            foreach (FormatCateItem formatCateItem in this.pnlCateItems.GControls)
                formatCateItem.Left -= step;
            this.UpdateScrollButtons();
        }

        private void UpdateScrollButtons()
        {
            if (this.pnlCateItems.GControls.Count == 0)
            {
                return;
            }
            // Left is enabled once the first tile is off the left edge, and right while the last
            // tile ends past the panel, e.g. three 250-wide tiles starting at 0 end at 750, which
            // exceeds 632.
            this.btnLeft.Enabled = this.pnlCateItems.GControls[0].Left < 0;
            this.btnRight.Enabled = this.pnlCateItems.GControls[this.pnlCateItems.GControls.Count - 1].Right > this.pnlCateItems.Width;
        }

        private void btnLeft_Click(object sender, EventArgs e)
        {
            this.ScrollItems(true);
        }

        public event EventHandler SelectChanged;

        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.btnLeft = new GButton();
            this.btnRight = new GButton();
            this.pnlCateItems = new GPanel();
            this.SuspendLayout();
            this.btnLeft.BackgroundSkin = "";
            this.btnLeft.GlyphSkin = "btnFormatCatePre";
            this.btnLeft.Location = new Point(0, 0);
            this.btnLeft.Name = "btnLeft";
            this.btnLeft.Size = new Size(24, 74);
            this.btnLeft.UseSysBackground = false;
            this.btnLeft.Click += new EventHandler(this.btnLeft_Click);
            this.btnRight.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.btnRight.BackgroundSkin = "";
            this.btnRight.GlyphSkin = "btnFormatCateNext";
            this.btnRight.Location = new Point(656, 0);
            this.btnRight.Name = "btnRight";
            this.btnRight.Size = new Size(24, 74);
            this.btnRight.TabIndex = 1;
            this.btnRight.UseSysBackground = false;
            this.btnRight.Click += new EventHandler(this.btnRight_Click);
            this.pnlCateItems.BackColor = Color.Transparent;
            this.pnlCateItems.Dock = DockStyle.Fill;
            this.pnlCateItems.Location = new Point(24, 0);
            this.pnlCateItems.Margin = new Padding(0);
            this.pnlCateItems.Name = "pnlCateItems";
            this.pnlCateItems.Size = new Size(632, 83);
            this.AutoScaleDimensions = new SizeF(96f, 96f);
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.GControls.Add(this.btnLeft);
            this.GControls.Add(this.btnRight);
            this.GControls.Add(this.pnlCateItems);
            this.Name = "FormatCateControl";
            this.Padding = new Padding(24, 0, 24, 0);
            this.Size = new Size(680, 83);
            this.ResumeLayout(false);
        }
    }
}
