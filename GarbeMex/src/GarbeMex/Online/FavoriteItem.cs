/*
 * Shows one favourite site as a tile with a thumbnail, a small site icon and a title, and lets the
 * user open, edit or reset it. On load the tile draws itself from its SiteData, falling back to a
 * default picture and fetching a missing favicon on a pool thread, which hands the result back
 * through SafeBeginInvoke. Clicking an add-new tile opens AddUrlForm, stores the answer in the
 * SiteData and loads the page in an offscreen WebBrowser; the finished page is shrunk to a
 * thumbnail, saved as PNG and shown. Changes to the SiteData set the shared static DataChanged
 * flag.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Net;
using System.Threading;
using System.Windows.Forms;
using WUL.Ctrls;
using WUL.Localization;

namespace GarbeMex.Online
{
    /// <summary>
    /// favorite item.
    /// </summary>
    public class FavoriteItem : GPhotoItem
    {
        /// <summary>
        /// 判断是否发生修改
        /// </summary>
        public static bool DataChanged;

        #region Class Vars

        /// <summary>
        /// Set only by the SiteData constructor and changed in place afterwards; LoadSite
        /// dereferences it when the control loads.
        /// </summary>
        private SiteData m_FavSiteInfo;

        private IContainer components;

        private GImage imgSiteIco;
        private GLabel lblSiteTitle;
        private GImage imgThumb;
        private GImage imgFrame;
        private GButton btnReset;

        /// <summary>
        /// Root folder for captured thumbnails, which are written to its fav\sitelogo subfolder.
        /// </summary>
        private string dataPath = AppHelpers.GetUserDataFolder();

        #endregion

        #region Events

        /// <summary>
        /// Raised with the tile's SiteData when a real site, not the add-new placeholder, is
        /// left-clicked.
        /// </summary>
        public event Action<SiteData> SiteClickEvent;

        #endregion

        #region ctors.

        public FavoriteItem()
        {
            InitializeComponent();

            btnReset.Visible = false;
            imgFrame.Visible = false;

            imgSiteIco.InitialImage = null;
            imgSiteIco.ErrorImage = null;
        }

        public FavoriteItem(SiteData favSiteInfo)
            : this()
        {
            m_FavSiteInfo = favSiteInfo;
        }

        #endregion

        #region Properties

        public SiteData SiteInfo
        {
            get { return m_FavSiteInfo; }
        }

        #endregion

        #region Overwrite methods

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            LoadSite();
        }

        #endregion

        #region Methods

        private void LoadSite()
        {
            string title;

            //是否为 【add new】图片标签
            if (!m_FavSiteInfo.IsAddNew())
            {
                // A saved thumbnail is used only if its file still exists; otherwise the site's
                // default image stands in.
                string imgPath = File.Exists(m_FavSiteInfo.backimage)
                    ? m_FavSiteInfo.backimage
                    : m_FavSiteInfo.GetDefaultImage();

                imgThumb.SkinName = string.Empty;
                Image old = imgThumb.Image;
                // Image.FromFile keeps its source file open while the image lives, so the picture
                // is copied into a new Bitmap and the file is released; the previous image is
                // disposed only after the new one is set.
                using (Image image = Image.FromFile(imgPath))
                {
                    imgThumb.Image = new Bitmap(image);
                }
                if (old != null)
                {
                    old.Dispose();
                }
                imgFrame.ToolTip = m_FavSiteInfo.url;
            }
            else
            {
                imgThumb.Image = null;
                imgThumb.SkinName = "ImgAddSite";
                imgFrame.ToolTip = string.Empty;
            }

            if (File.Exists(m_FavSiteInfo.icon))
            {
                try
                {
                    imgSiteIco.Image = Image.FromFile(m_FavSiteInfo.icon);
                    imgSiteIco.Visible = true;
                }
                catch
                {
                    imgSiteIco.Visible = false;
                }
            }
            else
            {
                // The icon stays hidden until the background fetch in LoadSiteIcon succeeds and
                // shows it on the UI thread.
                imgSiteIco.Visible = false;

                //获取网站图标
                ThreadPool.QueueUserWorkItem(LoadSiteIcon, m_FavSiteInfo.url);
            }

            title = !m_FavSiteInfo.IsAddNew()
                ? m_FavSiteInfo.title
                : ML.GetText("INF_AddNew", "Add New");

            if (string.IsNullOrEmpty(title))
            {
                title = ML.GetText("INF_UnKnown", "Unknown");
            }

            ChangeSiteIconAndTitleView(title);

            if (imgSiteIco.Visible)
            {
                // Icon, gap and title are centred as one group. With Width 159, icon 16 and title
                // 62, and DPI(6) and DPI(2) giving 6 and 2: (159 - 84) / 2 + 2 = 39, so the title
                // starts at 39 + 16 + 2 = 57.
                imgSiteIco.Left = (Width - (imgSiteIco.Width + lblSiteTitle.Width + AppHelpers.DPI(6))) / 2 +
                                  AppHelpers.DPI(2);
                lblSiteTitle.Left = imgSiteIco.Left + imgSiteIco.Width + AppHelpers.DPI(2);
            }
            else
            {
                lblSiteTitle.Left = (Width - lblSiteTitle.Width) / 2;
            }
        }

        /// <summary>
        /// 调整网站标题的显示
        /// </summary>
        private void ChangeSiteIconAndTitleView(string title)
        {
            //计算第一次排列的位置
            lblSiteTitle.AutoSize = true;
            // With AutoSize on, setting the text gives the label its natural width, which the
            // check below compares with the room left beside the icon.
            lblSiteTitle.Text = title;
            var iconWidth = imgSiteIco.Visible ? imgSiteIco.Width : 0;
            var gap = AppHelpers.DPI(6);

            // A title that is too wide gets a fixed width equal to the room left and is cut with
            // an ellipsis. With Width 159, no icon and a gap of 6, a title wider than 153 is
            // clipped to 153.
            if (lblSiteTitle.Width >= Width - (iconWidth + gap))
            {
                lblSiteTitle.AutoSize = false;
                lblSiteTitle.Width = Width - (iconWidth + gap);
                lblSiteTitle.AutoEllipsis = true;
            }

            lblSiteTitle.Left = (Width - lblSiteTitle.Width) / 2;
        }

        /// <summary>
        /// 获取网站图标
        /// </summary>
        /// <param name="siteurl"></param>
        private void LoadSiteIcon(object siteurl)
        {
            // Runs on a thread-pool thread, so controls are touched only through SafeBeginInvoke.
            string url = (string)siteurl;
            if (String.IsNullOrEmpty(url))
            {
                return;
            }

            //根据网址获取
            try
            {
                string iconUrl = new Uri(new Uri(url.Contains("://") ? url : "http://" + url), "/favicon.ico").ToString();
                WebRequest http = WebRequest.Create(iconUrl);
                Image tempImg;
                using (WebResponse response = http.GetResponse())
                {
                    // The bytes are copied into a MemoryStream so they stay available to the image
                    // after the response is closed.
                    MemoryStream data = new MemoryStream();
                    response.GetResponseStream().CopyTo(data);
                    tempImg = Image.FromStream(data);
                }
                if (tempImg != null)
                {
                    if (String.IsNullOrEmpty(m_FavSiteInfo.url))
                    {
                        return;
                    }
                    MethodInvoker showImage = delegate
                        {
                            imgSiteIco.Image = tempImg;
                            imgSiteIco.Visible = true;

                            if (lblSiteTitle.Width >=
                                Width - (imgSiteIco.Width + AppHelpers.DPI(6)))
                            {
                                lblSiteTitle.Width = Width - (imgSiteIco.Width + AppHelpers.DPI(6));
                            }

                            imgSiteIco.Left = (Width - (imgSiteIco.Width + lblSiteTitle.Width +
                                                        AppHelpers.DPI(6))) / 2 +
                                              AppHelpers.DPI(2);

                            lblSiteTitle.Left = imgSiteIco.Left + imgSiteIco.Width +
                                                AppHelpers.DPI(2);
                        };

                    SafeBeginInvoke(showImage);
                }
            }
            catch //如果获取失败函数将执行此处
            {
                // Any failure, such as a bad URL, a network error or undecodable data, just leaves
                // the icon hidden.
                SafeBeginInvoke(new MethodInvoker(() => imgSiteIco.Visible = false));
            }
        }

        #endregion

        #region 事件

        protected override void OnMouseEnter(EventArgs e)
        {
            base.OnMouseEnter(e);
            imgFrame.Visible = true;
            // The reset button is offered only for real sites, never on the add-new placeholder.
            btnReset.Visible = !m_FavSiteInfo.IsAddNew();
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            imgFrame.Visible = false;
            btnReset.Visible = false;
        }

        protected override void OnClick(EventArgs e)
        {
            base.OnClick(e);
        }

        /// <summary>
        /// 恢复默认
        /// </summary>
        private void ResetDefaultSite()
        {
            btnReset.Visible = false;
            // The SiteData is reset in place and redrawn, and the shared flag records that
            // favourites changed.
            m_FavSiteInfo.ResetDefault();
            LoadSite();
            FavoriteItem.DataChanged = true;

            GPhotoView pView = Parent as GPhotoView;
            if (pView != null)
            {
                // Scans forward from the next slot and stops at the first add-new item that meets
                // the index check, or at the last item. If each item's Index matches its slot,
                // with this tile at 0, a site at 1 and placeholders at 2 and 3, pos stops at 2 and
                // MoveItem(0, 2) is called. A tile that is already last leaves pos past the end,
                // so nothing moves.
                int pos = Index + 1;

                for (; pos <= pView.Items.Count - 1; pos++)
                {
                    var item = pView.Items[pos] as FavoriteItem;
                    if (item != null && (item.SiteInfo.IsAddNew() && item.Index != pos - 1))
                    {
                        break;
                    }

                    if (pos == pView.Items.Count - 1)
                    {
                        break;
                    }
                }

                if (pos <= pView.Items.Count - 1)
                {
                    pView.BeginUpdate();
                    pView.Items.MoveItem(Index, pos);
                    pView.EndUpdate();
                }
            }
        }

        /// <summary>
        /// 编辑收藏网站
        /// </summary>
        private void ModifyUrl()
        {
            string url;

            string title;
            // A cancelled prompt leaves the SiteData and DataChanged untouched.
            if (!AddUrlForm.PromptSite(this, out url, out title))
            {
                return;
            }

            FavoriteItem.DataChanged = true;
            m_FavSiteInfo.url = url;
            m_FavSiteInfo.title = title;

            // The title shows at once; the thumbnail follows later, when the browser started by
            // LoadPreview finishes.
            ChangeSiteIconAndTitleView(title);

            //截图并保存更改
            LoadPreview(url);
        }

        /// <summary>
        /// 加载预览图
        /// </summary>
        private void LoadPreview(string url)
        {
            if (!url.Contains("://"))
            {
                url = "http://" + url;
            }
            // Counts DocumentCompleted events for this capture; it is reset so an earlier
            // preview's count does not shorten the wait.
            loadCount = 0;
            WebBrowser browser = new WebBrowser();
            browser.ScrollBarsEnabled = false;
            browser.Width = 1024;
            browser.Height = 768;
            browser.Navigating += view_Navigating;
            browser.DocumentCompleted += view_DocumentCompleted;
            browser.Navigate(url);
            // The default image shows in the meantime; either browser event later replaces it
            // through LoadSite.
            imgThumb.Image = Image.FromFile(m_FavSiteInfo.GetDefaultImage());
        }
        int loadCount;

        /// <summary>
        /// 浏览链接页面。更改状态
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void view_Navigating(object sender, WebBrowserNavigatingEventArgs e)
        {
            if (!(sender is WebBrowser))
            {
                return;
            }

            var wb = (WebBrowser)sender;
            var url = e.Url.ToString();
            // IE shows its navcancl.htm page when a navigation fails. This is treated as a failed
            // load: the navigation is cancelled, the default image is kept and the page title
            // becomes the site title.
            if (url.StartsWith("res://ieframe.dll/navcancl.htm"))
            {
                e.Cancel = true;
                m_FavSiteInfo.backimage = m_FavSiteInfo.GetDefaultImage();
                m_FavSiteInfo.title = wb.DocumentTitle;
                LoadSite();
                BeginInvoke(new MethodInvoker(wb.Dispose));
            }
        }

        private void view_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
        {
            WebBrowser wb = sender as WebBrowser;
            if (wb == null) return;
            // DocumentCompleted can fire several times, for example once per frame, before
            // ReadyState is Complete. The third such event captures anyway: events 1 and 2 arrive
            // incomplete and return, and event 3 goes on.
            if (wb.ReadyState != WebBrowserReadyState.Complete)
            {
                loadCount++;
                if (loadCount < 3)
                {
                    return;
                }
            }

            WebCapture cap = new WebCapture();
            Bitmap screenshot = cap.GetWebBrowserScreenShot(wb.ActiveXInstance, new Rectangle(0, 0, wb.Width, wb.Height));

            Size imgSize = new Size(AppHelpers.DPI(153), AppHelpers.DPI(103)); //153, 103
            Bitmap thumbnail = new Bitmap(imgSize.Width, imgSize.Height, screenshot.PixelFormat);

            Graphics g = Graphics.FromImage(thumbnail);
            try
            {
                g.CompositingQuality = CompositingQuality.HighQuality;
                g.SmoothingMode = SmoothingMode.HighQuality;
                g.InterpolationMode = InterpolationMode.HighQualityBilinear;
                g.DrawImage(
                    screenshot,
                    new Rectangle(0, 0, thumbnail.Width, thumbnail.Height),   //目标位置
                    new Rectangle(0, 0, screenshot.Width, screenshot.Height),   //图片来源
                    GraphicsUnit.Pixel);

                // A one-pixel light grey rounded border is traced one pixel inside the edges, so
                // the right and bottom lines stay within the bitmap.
                using (Pen pen = new Pen(Color.FromArgb(210, 210, 210)))
                using (GraphicsPath path = GetRoundedRect(new Rectangle(0, 0, thumbnail.Width - 1, thumbnail.Height - 1), 2))
                {
                    g.DrawPath(pen, path);
                }

                g.Dispose();

                string fileName = string.Format("{0}.png", Guid.NewGuid().ToString().ToLower());
                string backimage = Path.Combine(dataPath, "fav", "sitelogo", fileName);
                thumbnail.Save(backimage);
                m_FavSiteInfo.backimage = backimage;

                // A title entered in the prompt takes priority; the page title fills in only when
                // none was given.
                if (String.IsNullOrEmpty(m_FavSiteInfo.title))
                {
                    m_FavSiteInfo.title = wb.DocumentTitle;
                }

                LoadSite();
            }
            catch
            {
                // On any failure the tile is redrawn from the SiteData as it stands, without a new
                // thumbnail.
                LoadSite();
            }
            finally
            {
                g.Dispose();
                screenshot.Dispose();
                thumbnail.Dispose();
                wb.Dispose();
                wb = null;
            }
        }

        /// <summary>
        /// 创建圆角矩形
        /// </summary>
        private static GraphicsPath GetRoundedRect(Rectangle rect, int diameter)
        {
            GraphicsPath path = new GraphicsPath();
            // Each corner is a quarter arc in a square of side diameter * 2, joined by straight
            // edges; with 2 passed in, the corners curve over 4 pixels.
            path.AddArc(rect.X, rect.Y, diameter * 2, diameter * 2, 180, 90);
            path.AddLine(rect.X + diameter, rect.Y, rect.Right - diameter * 2, rect.Y);
            path.AddArc(rect.X + rect.Width - diameter * 2, rect.Y, diameter * 2, diameter * 2, 270, 90);
            path.AddLine(rect.Right, rect.Y + diameter * 2, rect.Right, rect.Y + rect.Height - diameter * 2);
            path.AddArc(rect.X + rect.Width - diameter * 2, rect.Y + rect.Height - diameter * 2, diameter * 2, diameter * 2, 0, 90);
            path.AddLine(rect.Right - diameter * 2, rect.Bottom, rect.X + diameter * 2, rect.Bottom);
            path.AddArc(rect.X, rect.Bottom - diameter * 2, diameter * 2, diameter * 2, 90, 90);
            path.AddLine(rect.X, rect.Bottom - diameter * 2, rect.X, rect.Y + diameter * 2);
            path.CloseFigure();
            return path;
        }

        #endregion

        private void btnReset_Click(object sender, EventArgs e)
        {
            ResetDefaultSite();
        }

        private void imgFrame_MouseClick(object sender, MouseEventArgs e)
        {
            // Only left clicks act, and the hover overlay is hidden before either action.
            if (e.Button == MouseButtons.Left)
            {
                imgFrame.Visible = false;
                btnReset.Visible = false;
                if (!m_FavSiteInfo.IsAddNew())
                {
                    if (SiteClickEvent != null)
                    {
                        SiteClickEvent(m_FavSiteInfo);
                    }
                }
                else
                {
                    ModifyUrl();
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Both the thumbnail and the frame route clicks to imgFrame_MouseClick, so the tile reacts
        /// whichever layer is hit.
        /// </summary>
        private void InitializeComponent()
        {
            this.imgSiteIco = new GImage();
            this.lblSiteTitle = new GLabel();
            this.imgThumb = new GImage();
            this.imgFrame = new GImage();
            this.btnReset = new GButton();
            ((ISupportInitialize)(this.imgSiteIco)).BeginInit();
            ((ISupportInitialize)(this.imgThumb)).BeginInit();
            ((ISupportInitialize)(this.imgFrame)).BeginInit();

            this.SuspendLayout();

            this.imgSiteIco.Anchor = AnchorStyles.Bottom;
            this.imgSiteIco.Location = new Point(31, 116);
            this.imgSiteIco.Name = "imgSiteIco";
            this.imgSiteIco.Size = new Size(16, 16);
            this.imgSiteIco.SizeMode = PictureBoxSizeMode.Zoom;

            this.lblSiteTitle.Anchor = AnchorStyles.Bottom;
            this.lblSiteTitle.AutoSize = true;
            this.lblSiteTitle.Font = new Font("Tahoma", 9F, FontStyle.Bold);
            this.lblSiteTitle.Location = new Point(48, 116);
            this.lblSiteTitle.Name = "lblSiteTitle";
            this.lblSiteTitle.Size = new Size(62, 14);
            this.lblSiteTitle.Text = "Add New";
            this.lblSiteTitle.TextAlign = ContentAlignment.TopCenter;

            this.imgThumb.Cursor = Cursors.Hand;
            this.imgThumb.Location = new Point(3, 3);
            this.imgThumb.Name = "imgThumb";
            this.imgThumb.Size = new Size(153, 103);
            this.imgThumb.SizeMode = PictureBoxSizeMode.CenterImage;
            this.imgThumb.MouseClick += new MouseEventHandler(this.imgFrame_MouseClick);

            this.imgFrame.Cursor = Cursors.Hand;
            this.imgFrame.Location = new Point(0, 1);
            this.imgFrame.Name = "imgFrame";
            this.imgFrame.Size = new Size(160, 112);
            this.imgFrame.SkinName = "SiteFrame";
            this.imgFrame.MouseClick += new MouseEventHandler(this.imgFrame_MouseClick);

            this.btnReset.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.btnReset.BackgroundSkin = "BtnClose";
            this.btnReset.Location = new Point(136, 5);
            this.btnReset.Name = "btnReset";
            this.btnReset.Size = new Size(18, 18);
            this.btnReset.TabIndex = 1;
            this.btnReset.Click += new EventHandler(this.btnReset_Click);

            this.AutoScaleDimensions = new SizeF(96F, 96F);
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.Font = new Font("Tahoma", 9F);
            this.ForeColor = Color.FromArgb(59, 59, 59);
            this.GControls.Add(this.imgThumb);
            this.GControls.Add(this.imgSiteIco);
            this.GControls.Add(this.lblSiteTitle);
            this.GControls.Add(this.imgFrame);
            this.GControls.Add(this.btnReset);
            this.Name = "FavoriteItem";
            this.Size = new Size(159, 139);

            ((ISupportInitialize)(this.imgSiteIco)).EndInit();
            ((ISupportInitialize)(this.imgThumb)).EndInit();
            ((ISupportInitialize)(this.imgFrame)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
