/*
 * A modal dialog for picking an output format, laid out as a category strip above a thumbnail grid
 * of formats. On load it adds a FormatCateControl to the top panel, and each category choice
 * refills the grid through ShowCategoryFormats, where category 0 lists recently used formats.
 * curSelFormatID carries the format to highlight across refills, and the selectedItem field
 * carries the current grid item between mouse events. On OK, the chosen format goes to the front
 * of the recent list in AppSettings and, when a ConversionProfile was supplied, its settings are
 * copied into it. The two static helpers show the dialog and return its result.
 */
namespace GarbeMex.Format
{
    using System;
    using System.Collections;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;
    using WUL.Ctrls;
    using WUL.Forms;

    public class FormatPanelForm : BaseForm
    {
        private IContainer components;
        private GPhotoView pvFormats;
        private GButton BtnCancel;
        private GButton BtnOk;
        private GCheckBox cbMergeSubtitle;
        private GImage imgHline;
        private GPanel pnlTop;
        private ConversionProfile encParams;
        private int curSelFormatID;
        private FormatItemControl selectedItem;

        public FormatPanelForm()
        {
            this.InitializeComponent();
            base.AllowTransparency = true;
            // Scales the 124×140 thumbnail and 1×1 spacing by AutoScaleDimensions relative to 96;
            // with the 96×96 set in InitializeComponent the factor is 1.
            this.pvFormats.ThumbSize = new Size((int) ((124f * this.AutoScaleDimensions.Width) / 96f), (int) ((140f * this.AutoScaleDimensions.Height) / 96f));
            this.pvFormats.IconSpacing = new Size((int) ((1f * this.AutoScaleDimensions.Width) / 96f), (int) ((1f * this.AutoScaleDimensions.Height) / 96f));
        }

        public FormatPanelForm(ConversionProfile encodingParams, int formatId) : this()
        {
            this.encParams = encodingParams;
            this.curSelFormatID = formatId;
            // A formatId of 0 means "no preference": the first entry of the semicolon-separated
            // recent list is highlighted, or a fixed default ID is used when that list is empty.
            if (this.curSelFormatID == 0)
            {
                string[] recentIds = AppSettings.Instance.GetGeneralSettings().GetRecentUseFormat().Split(';');
                if ((recentIds.Length > 0) && !string.IsNullOrEmpty(recentIds[0]))
                {
                    this.curSelFormatID = int.Parse(recentIds[0]);
                }
                else
                {
                    this.curSelFormatID = 0x401;
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        protected override void ApplyLayout()
        {
            base.ApplyLayout();
            AppHelpers.SetObjectHorizontalAlignment(this.BtnCancel, HorizontalAlignment.Right, 12, false);
            AppHelpers.SetObjectHorizontalAlignment(this.BtnOk, HorizontalAlignment.Right, 12, false);
            AppHelpers.SetObjectsHorizontalGap(this.BtnOk, this.BtnCancel, 10, false);
        }

        private void BtnCancel_Click(object sender, EventArgs e)
        {
            base.DialogResult = DialogResult.Cancel;
        }

        private void BtnOk_Click(object sender, EventArgs e)
        {
            // Uses the item tracked by the mouse and selection handlers, not
            // pvFormats.SelectedItem.
            FormatItemControl selectedItem = this.selectedItem;
            if (selectedItem != null)
            {
                this.SaveRecentFormat(selectedItem);
                TFormatItem formatItem = selectedItem.FormatItem;
                // encParams is null when the dialog was opened through SelectFormatDialog, so in
                // that case only the recent list is updated.
                if (this.encParams != null)
                {
                    this.encParams.SetFourCC(formatItem.FourCC);
                    this.encParams.SetFormatExt(formatItem.FormatExt);
                    this.encParams.SetVideoFourCC(formatItem.VideoFourCC);
                    this.encParams.SetVideoBitRate(formatItem.VideoBitRate);
                    this.encParams.SetFrameRate(formatItem.FrameRate);
                    this.encParams.SetHeight(formatItem.VideoSize.Height);
                    this.encParams.SetWidth(formatItem.VideoSize.Width);
                    this.encParams.SetAudioFourCC(formatItem.AudioFourCC);
                    this.encParams.SetAudioBitRate(formatItem.AudioBitRate);
                    this.encParams.SetChannel(formatItem.Channel);
                    this.encParams.SetSampleRate(formatItem.SampleRate);
                }
            }
            // OK is set even when no item is selected; SelectFormatDialog guards against this by
            // also requiring a nonzero FormatID.
            base.DialogResult = DialogResult.OK;
        }

        public static bool ShowFormatDialog(ConversionProfile encodingParams, int formatId = 0)
        {
            using (FormatPanelForm form = new FormatPanelForm(encodingParams, formatId))
            {
                return (form.ShowDialog() == DialogResult.OK);
            }
        }

        public static bool SelectFormatDialog(out int formatId, int currentFormatId, out bool mergeSubtitle)
        {
            using (FormatPanelForm form = new FormatPanelForm(null, currentFormatId))
            {
                DialogResult result = form.ShowDialog();
                // The outputs are read after the dialog closes but before the using block disposes
                // the form.
                formatId = form.FormatID;
                mergeSubtitle = form.MergeSubTitle;
                return (result == DialogResult.OK) && (formatId != 0);
            }
        }

        private void InitializeComponent()
        {
            this.components = new Container();
            this.pvFormats = new GPhotoView();
            this.BtnCancel = new GButton();
            this.BtnOk = new GButton();
            this.cbMergeSubtitle = new GCheckBox();
            this.imgHline = new GImage();
            this.pnlTop = new GPanel();
            this.imgHline.BeginInit();
            base.SuspendLayout();
            this.pvFormats.Anchor = AnchorStyles.Top | AnchorStyles.Right | AnchorStyles.Bottom | AnchorStyles.Left;
            this.pvFormats.BackColor = Color.Transparent;
            this.pvFormats.BorderStyle = BorderStyle.None;
            this.pvFormats.Location = new Point(5, 0x5b);
            this.pvFormats.Name = "pvFormats";
            this.pvFormats.OutlineColor = Color.Transparent;
            this.pvFormats.Padding = new Padding(0, 5, 0, 0);
            this.pvFormats.ScrollBarSize = new Size(9, 0);
            this.pvFormats.Size = new Size(0x298, 0x176);
            this.pvFormats.TabStop = true;
            this.pvFormats.ThumbnailSize = ThumbnailSize.Large;
            this.pvFormats.UseMetaThumbnail = true;
            this.pvFormats.SelectedIndexChanged += new EventHandler(this.pvFormats_SelectedIndexChanged);
            this.pvFormats.DoubleClick += new EventHandler(this.pvFormats_DoubleClick);
            this.pvFormats.MouseDown += new MouseEventHandler(this.pvFormats_MouseDown);
            this.pvFormats.MouseUp += new MouseEventHandler(this.pvFormats_MouseUp);
            this.BtnCancel.Anchor = AnchorStyles.Right | AnchorStyles.Bottom;
            this.BtnCancel.Location = new Point(0x235, 0x1f8);
            this.BtnCancel.Name = "BtnCancel";
            this.BtnCancel.Size = new Size(90, 0x1b);
            this.BtnCancel.TabIndex = 1;
            this.BtnCancel.Text = "Cancel";
            this.BtnCancel.Click += new EventHandler(this.BtnCancel_Click);
            this.BtnOk.Anchor = AnchorStyles.Right | AnchorStyles.Bottom;
            this.BtnOk.BackgroundSkin = "blueButton";
            this.BtnOk.Location = new Point(0x1d1, 0x1f8);
            this.BtnOk.Name = "BtnOk";
            this.BtnOk.Size = new Size(90, 0x1b);
            this.BtnOk.Text = "OK";
            this.BtnOk.Click += new EventHandler(this.BtnOk_Click);
            this.cbMergeSubtitle.AutoSize = true;
            this.cbMergeSubtitle.Location = new Point(12, 0x1e5);
            this.cbMergeSubtitle.Name = "cbMergeSubtitle";
            this.cbMergeSubtitle.Size = new Size(0x10c, 20);
            this.cbMergeSubtitle.TabIndex = 6;
            this.cbMergeSubtitle.TabStop = true;
            this.cbMergeSubtitle.Text = "Merge the subtitle/CC to the output video.";
            this.imgHline.Location = new Point(4, 0x1d7);
            this.imgHline.Name = "imgHline";
            this.imgHline.Size = new Size(0x29b, 1);
            this.imgHline.SkinName = "imgLine";
            this.imgHline.TabIndex = 7;
            this.pnlTop.Anchor = AnchorStyles.Top | AnchorStyles.Right | AnchorStyles.Left;
            this.pnlTop.BackgroundSkin = "PnlFormatTop";
            this.pnlTop.Location = new Point(4, 1);
            this.pnlTop.Name = "pnlTop";
            this.pnlTop.Padding = new Padding(10, 0, 10, 0);
            this.pnlTop.Size = new Size(0x29b, 0x56);
            base.AutoScaleDimensions = new SizeF(96f, 96f);
            base.AutoScaleMode = AutoScaleMode.Dpi;
            base.BackColor = Color.FromArgb(240, 0xf4, 0xf7);
            base.ClientSize = new Size(0x2a3, 0x223);
            base.GControls.Add(this.pvFormats);
            base.GControls.Add(this.BtnCancel);
            base.GControls.Add(this.BtnOk);
            base.GControls.Add(this.cbMergeSubtitle);
            base.GControls.Add(this.imgHline);
            base.GControls.Add(this.pnlTop);
            base.Name = "FormatPanelForm";
            base.Padding = new Padding(0, 0, 0, 60);
            base.SkinName = "formatSelectForm";
            this.Text = "FormatPanelForm";
            this.imgHline.EndInit();
            base.ResumeLayout(false);
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            this.LoadCategories();
        }

        private void LoadCategories()
        {
            FormatCateControl control = new FormatCateControl();
            // The handler is attached before InitializeItems, so any selection event raised during
            // initialisation already reaches CategorySelectChanged.
            control.SelectChanged += new EventHandler(this.CategorySelectChanged);
            control.Dock = DockStyle.Fill;
            this.pnlTop.GControls.Add(control);
            // Moves the grid to sit directly under the category strip.
            this.pvFormats.Top = this.pnlTop.Bottom;
            control.InitializeItems();
        }

        private void CategorySelectChanged(object sender, EventArgs e)
        {
            // Acts only when the sender is a FormatCateItem, which raises SelectChanged with
            // itself as sender.
            FormatCateItem item = sender as FormatCateItem;
            if (item != null)
            {
                this.ShowCategoryFormats(item.CateID);
            }
        }

        private void ShowCategoryFormats(int cateId)
        {
            // Grid updates are batched between BeginUpdate and EndUpdate, and the finally block
            // applies the pending selection before EndUpdate, even if filling the grid throws.
            FormatCatalog.Instance.EnsureLoaded();
            FormatItemControl itemToSelect = null;
            this.pvFormats.BeginUpdate();
            try
            {
                this.pvFormats.Items.Clear();
                // Category 0 lists the recent formats in recent-list order, because the outer loop
                // runs over the stored IDs and scans the whole catalog for each one; empty IDs are
                // skipped.
                if (cateId == 0)
                {
                    string[] recentIds = AppSettings.Instance.GetGeneralSettings().GetRecentUseFormat().Split(';');
                    foreach (string recentId in recentIds)
                    {
                        foreach (TFormatItem format in FormatCatalog.Instance.Formats)
                        {
                            if (!(string.IsNullOrEmpty(recentId) || (format.ID != int.Parse(recentId))))
                            {
                                FormatItemControl control = new FormatItemControl(format);
                                if (format.ID == this.curSelFormatID)
                                {
                                    itemToSelect = control;
                                }
                                this.pvFormats.Items.Add(control);
                            }
                        }
                    }
                }
                else
                {
                    foreach (TFormatItem format in FormatCatalog.Instance.Formats)
                    {
                        if (format.CateID != cateId)
                        {
                            continue;
                        }
                        FormatItemControl control = new FormatItemControl(format);
                        if (format.ID == this.curSelFormatID)
                        {
                            itemToSelect = control;
                        }
                        this.pvFormats.Items.Add(control);
                    }
                }
            }
            finally
            {
                // The selection is applied only when curSelFormatID is in the shown list;
                // otherwise selectedItem keeps its previous value.
                if (itemToSelect != null)
                {
                    itemToSelect.Selected = true;
                    this.selectedItem = itemToSelect;
                }
                this.pvFormats.EndUpdate();
            }
        }

        private void SaveRecentFormat(FormatItemControl formatItemControl)
        {
            if (formatItemControl != null)
            {
                // Puts the chosen ID first and keeps the other stored IDs in their order, dropping
                // empty ones and those equal to the chosen ID. For example, "5;7;9" with 7 chosen
                // becomes "7;5;9". count starts at 1 for the chosen ID, and IDs are appended only
                // while it is below 10, so at most 10 IDs are saved.
                string recentFormats = AppSettings.Instance.GetGeneralSettings().GetRecentUseFormat();
                string formatId = $"{formatItemControl.FormatID}";
                string newRecentFormats = formatId;
                string[] recentIds = recentFormats.Split(';');
                int count = 1;
                foreach (string id in recentIds)
                {
                    if (count < 10)
                    {
                        if (!(string.IsNullOrEmpty(id) || (id == formatId)))
                        {
                            count++;
                            newRecentFormats = newRecentFormats + ";" + id;
                        }
                        continue;
                    }
                    break;
                }
                AppSettings.Instance.GetGeneralSettings().SetRecentUseFormat(newRecentFormats);
            }
        }

        private void pvFormats_DoubleClick(object sender, EventArgs e)
        {
            if (this.pvFormats.SelectedItem != null)
            {
                // Double-clicking a selected item acts like pressing OK.
                this.BtnOk_Click(this.BtnOk, null);
            }
        }

        private void pvFormats_MouseDown(object sender, MouseEventArgs e)
        {
            // Remembers the item selected before the press so MouseUp can restore it.
            this.selectedItem = this.pvFormats.SelectedItem as FormatItemControl;
        }

        private void pvFormats_MouseUp(object sender, MouseEventArgs e)
        {
            // If the click left nothing selected, for example a click on empty grid space, the
            // remembered item is reselected so the grid never loses its selection this way.
            if ((this.pvFormats.SelectedItem == null) && (this.selectedItem != null))
            {
                this.selectedItem.Selected = true;
            }
            this.selectedItem = this.pvFormats.SelectedItem as FormatItemControl;
        }

        private void pvFormats_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Keeps curSelFormatID in step with the grid so the choice is highlighted again when
            // its category is shown later.
            if (this.pvFormats.SelectedItem != null)
            {
                this.curSelFormatID = (this.pvFormats.SelectedItem as FormatItemControl).FormatID;
                this.selectedItem = this.pvFormats.SelectedItem as FormatItemControl;
            }
        }

        public int FormatID
        {
            get
            {
                FormatItemControl selectedItem = this.pvFormats.SelectedItem as FormatItemControl;
                if (selectedItem != null)
                {
                    return selectedItem.FormatID;
                }
                return 0;
            }
        }

        public bool MergeSubTitle =>
            this.cbMergeSubtitle.Checked;

        /// <summary>
        /// Orders format items by ascending FormatID. Pairs where either side is not an
        /// IBrowserPage or has no task item compare as equal (0).
        /// </summary>
        internal class FormatIdComparer : IComparer
        {
            int IComparer.Compare(object x, object y)
            {
                int num = 0;
                if (((x is IBrowserPage) && ((x as IBrowserPage).GetTaskItem() != null)) && ((y is IBrowserPage) && ((y as IBrowserPage).GetTaskItem() != null)))
                {
                    int formatID = (x as FormatItemControl).FormatID;
                    int num3 = (y as FormatItemControl).FormatID;
                    return formatID.CompareTo(num3);
                }
                return num;
            }
        }
    }
}
