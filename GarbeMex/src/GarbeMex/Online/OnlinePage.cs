/*
 * Hosts an embedded web browser and a favorites page inside a two-page wizard control, under a bar
 * with home, back, forward and refresh buttons and a URL box. Requests from favorite clicks or the
 * URL box go through NavigateTo, which switches to the browser page and navigates. Browser events
 * then keep the buttons and the URL box in step. A scripting object attached to each browser
 * passes URLs received from page script to the main form's download. The home button throws the
 * browser away and CreateBrowser builds a new one, so event wiring and the plugin attachment are
 * redone each time.
 */
using GarbeMex;
using GarbeMex.Register;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using WUL.Ctrls;
using WUL.Localization;

namespace GarbeMex.Online
{
    public class OnlinePage : BasePage, IPageView
    {
        private const string BlankUrl = "about:blank";
        private PageType pageType;
        private IContainer components;
        private GPanel pnlNavi;
        private GButton btnHome;
        private GButton btnBack;
        private GButton btnForward;
        private GButton btnRefresh;
        private GTextBox txtUrl;
        private GWizardControl onlinePages;
        private GWizardPage favoritePage;
        private GWizardPage browserPage;
        private GWebBrowser browser;
        private FavoriteControl favorite;
        private GButton btnReset;
        private GLinkLabel lblSites;
        /// <summary>
        /// Lowercased URL with a trailing slash, recorded when navigation starts from the favorites
        /// page; browser_Navigated leaves the URL box alone while the browser reports this same
        /// value.
        /// </summary>
        private string originalUrl = string.Empty;
        /// <summary>
        /// Shared by every browser instance as its ObjectForScripting, so the single
        /// ReceiveUrlEvent subscription made in the constructor keeps working after CreateBrowser
        /// replaces the browser.
        /// </summary>
        private ComObject comObject = new ComObject();

        public OnlinePage()
        {
            this.InitializeComponent();
            this.lblSites.Visible = AppSettings.Instance.GetGeneralSettings().GetDisplaySupportedSite();
            this.pageType = PageType.Online;
            this.favorite.SiteClickEvent += new Action<string>(this.NavigateTo);
            this.onlinePages.ActivePage = this.favoritePage;
            BrowserSettings.HideBrowserEvent();
            BrowserSettings.KeepKeyboardFocusEvent(true);
            BrowserSettings.EnableStyleOptimizeEvent(true);
            this.comObject.ReceiveUrlEvent += new Action<string>(this.OnReceiveUrl);
            // Disposes the browser built by InitializeComponent and replaces it with one that has
            // all handlers and the plugin attached.
            this.CreateBrowser();
        }

        PageType IPageView.PageType()
        {
            return this.pageType;
        }

        private void OnReceiveUrl(string url)
        {
            // Raised through comObject when page script hands over a URL.
            AppStartup.GetActiveMainForm().DownloadFast(url, true);
        }

        bool IPageView.IsLoaded()
        {
            return false;
        }

        void IPageView.Load()
        {
        }

        public void RefreshBrowserIfActive()
        {
            // Does not reload anything; it only calls ReleaseMemory, and only while the browser
            // page is showing.
            if (this.onlinePages.ActivePage == this.browserPage)
            {
                AppHelpers.ReleaseMemory();
            }
        }

        private void CreateBrowser()
        {
            // A new browser has no history, so these start disabled until the CanGoBackChanged and
            // CanGoForwardChanged handlers enable them.
            this.btnBack.Enabled = false;
            this.btnForward.Enabled = false;
            this.DisposeBrowser();
            this.browser = new GWebBrowser();
            // Exposes comObject to page script, which the WebBrowser control makes reachable as
            // window.external.
            this.browser.ObjectForScripting = this.comObject;
            this.browser.WindowFloating = true;
            this.browserPage.GControls.Add(this.browser);
            this.browser.Dock = DockStyle.Fill;
            this.browser.ScriptErrorsSuppressed = true;
            this.browser.CanGoBackChanged +=
                new EventHandler(this.browser_CanGoBackChanged);
            this.browser.CanGoForwardChanged +=
                new EventHandler(this.browser_CanGoForwardChanged);
            this.browser.NewWindow +=
                new CancelEventHandler(this.browser_NewWindow);
            this.browser.NewWindow2 +=
                new WebBrowserNewWindow2EventHandler(
                    this.browser_NewWindow2);
            this.browser.ProgressChanged +=
                new WebBrowserProgressChangedEventHandler(
                    this.browser_ProgressChanged);
            this.browser.Navigated +=
                new WebBrowserNavigatedEventHandler(
                    this.browser_Navigated);
            this.browser.DocumentCompleted += new WebBrowserDocumentCompletedEventHandler(this.browser_DocumentCompleted);
            // Sites the plugin on this new browser; if the COM object or the IWebBrowser2
            // interface is unavailable, nothing happens.
            this.AttachBrowserPlugin();
        }

        private void DisposeBrowser()
        {
            try
            {
                // Exceptions anywhere in this sequence are ignored, including when browser is
                // null.
                this.browser.Dispose();
                this.browser = null;
                GC.Collect();
                AppHelpers.ReleaseMemory();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Returns null when the class cannot be resolved or activation throws, so callers only
        /// need a null or cast check.
        /// </summary>
        public object CreateComInstance(Guid clsid)
        {
            try
            {
                Type typeFromCLSID = Type.GetTypeFromCLSID(clsid);
                return (typeFromCLSID != null) ? Activator.CreateInstance(typeFromCLSID) : null;
            }
            catch
            {
                return null;
            }
        }

        private void AttachBrowserPlugin()
        {
            // The as cast yields null when the object does not implement IObjectWithSite.
            IObjectWithSite extensionObject = this.CreateComInstance(this.GetPluginGuid()) as IObjectWithSite;
            if (extensionObject != null)
            {
                IWebBrowser2 webBrowser = this.browser.ActiveXInstance as IWebBrowser2;
                if (webBrowser != null)
                {
                    extensionObject.SetSite(webBrowser);
                }
            }
        }

        /// <summary>
        /// Takes the class id from configs/IEPluginID in BrowserPlugin\config.ini under the app
        /// folder, passing the built-in value as the default; without the file the default is used
        /// directly.
        /// </summary>
        private Guid GetPluginGuid()
        {
            string value = "F9B65201-3D7F-48DA-AAB3-57A6FAD648FD";
            string path = Path.Combine(AppHelpers.GetAppFolder(), "BrowserPlugin", "config.ini");
            if (!File.Exists(path))
            {
                return new Guid(value);
            }
            IniFile configIni = new IniFile(path);
            value = configIni.ReadValue("configs", "IEPluginID", value);
            // A configured value that is not a valid GUID makes this throw FormatException, which
            // is not caught on the path through CreateBrowser.
            return new Guid(value);
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            this.ApplyLanguage();
            this.txtUrl.Focus();
        }

        void IPageView.Unload()
        {
        }

        void IPageView.Refresh()
        {
        }

        private void browser_CanGoBackChanged(object sender, EventArgs e)
        {
            btnBack.Enabled = this.browser.CanGoBack;
        }

        private void browser_CanGoForwardChanged(object sender, EventArgs e)
        {
            btnForward.Enabled = this.browser.CanGoForward;
        }

        private void browser_NewWindow(object sender, CancelEventArgs e)
        {
            // Blocks this popup outright; browser_NewWindow2 instead loads the popup's target in
            // this same browser.
            e.Cancel = true;
        }

        private void browser_NewWindow2(object sender, WebBrowserNewWindow2EventArgs e)
        {
            e.Cancel = true;
            this.NavigateNewWindow(e.Url);
        }

        private void browser_ProgressChanged(object sender, WebBrowserProgressChangedEventArgs e)
        {
        }

        private void browser_Navigated(object sender, WebBrowserNavigatedEventArgs e)
        {
            // The URL box is synced only while the browser page is visible.
            if (this.onlinePages.ActivePage == this.favoritePage)
            {
                return;
            }
            WebBrowserReadyState readyState = this.browser.ReadyState;
            if (((readyState == WebBrowserReadyState.Loading) || 
                (readyState == WebBrowserReadyState.Complete)) || 
                (readyState == WebBrowserReadyState.Interactive))
            {
                string url = this.browser.Url.ToString().Trim();
                // URLs containing this marker are never copied into the URL box.
                if (url.ToLower().Contains("-ws-gues-"))
                {
                    return;
                }
                // about:blank is shown as an empty URL box.
                if (url.Equals(BlankUrl, StringComparison.OrdinalIgnoreCase))
                {
                    url = string.Empty;
                }
                if ((this.originalUrl != url) && (url != this.txtUrl.Text))
                {
                    this.txtUrl.Text = url;
                }
            }
        }

        private void browser_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
        {
        }

        private void onlinePages_PageChanged(object sender, EventArgs e)
        {
            // On the favorites page every navigation button is off; on the browser page only
            // refresh is re-enabled here, and back and forward follow the browser's history
            // events.
            if (this.onlinePages.ActivePage == this.favoritePage)
            {
                this.btnBack.Enabled = false;
                this.btnForward.Enabled = false;
                this.btnRefresh.Enabled = false;
            }
            else
            {
                this.btnRefresh.Enabled = true;
            }
        }

        private void btnHome_Click(object sender, EventArgs e)
        {
            this.onlinePages.ActivePage = this.favoritePage;
            // Home discards the browser and its history instead of navigating to a start page.
            this.CreateBrowser();
            this.txtUrl.Text = string.Empty;
            this.txtUrl.Focus();
        }

        private void btnBack_Click(object sender, EventArgs e)
        {
            if (browser.CanGoBack)
                browser.GoBack();
        }

        private void btnForward_Click(object sender, EventArgs e)
        {
            if (browser.CanGoForward)
                browser.GoForward();
        }

        private void btnRefresh_Click(object sender, EventArgs e)
        {
            browser.Refresh(WebBrowserRefreshOption.Normal);
        }

        private void txtUrl_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.KeyCode)
            {
                case Keys.F5:
                    // Calls the refresh handler directly, so it runs whatever the button's enabled
                    // state is.
                    this.btnRefresh_Click(this.btnRefresh, EventArgs.Empty);
                    break;

                case Keys.Return:
                    this.NavigateTo(this.txtUrl.Text);
                    break;
            }
        }

        private void NavigateTo(string url)
        {
            // Null or empty input does nothing, not even tracking.
            if (string.IsNullOrEmpty(url))
            {
                return;
            }
            if (this.onlinePages.ActivePage == this.favoritePage)
            {
                this.originalUrl = url.ToLower();
                if (this.originalUrl[this.originalUrl.Length - 1] != '/')
                {
                    this.originalUrl = this.originalUrl + '/';
                }
                if (this.txtUrl.Text != this.originalUrl)
                {
                    this.txtUrl.Text = this.originalUrl;
                }
            }
            // about:blank does not leave the favorites page.
            if (!url.Trim().Equals(BlankUrl, StringComparison.OrdinalIgnoreCase) && (this.onlinePages.ActivePage != this.browserPage))
            {
                this.onlinePages.ActivePage = this.browserPage;
            }
            try
            {
                this.browser.Navigate(url);
            }
            catch (Exception exception)
            {
                // Navigation failures are only traced; tracking below still runs.
                Trace.WriteLine(string.Format("Navigate URL: {0} fail, ex: {1}", url, exception.Message));
            }
            // Tracked for every non-empty request, including failed ones.
            Analytics.Track(CollectAction.Online_Complete, new OnlineCompleteInfo(url));
        }

        private void NavigateNewWindow(Uri uri)
        {
            // A popup without a target URL is dropped; otherwise the browser page is shown and
            // navigation errors are ignored.
            if (uri == null)
            {
                return;
            }
            if (this.onlinePages.ActivePage != this.browserPage)
            {
                this.onlinePages.ActivePage = this.browserPage;
            }
            try
            {
                this.browser.Navigate(uri);
            }
            catch
            {
            }
        }

        private void btnReset_Click(object sender, EventArgs e)
        {
            // Favorites are cleared only on a Yes answer.
            if (MsgBox.ShowYesNo(
                ML.GetText("INF_ResetFavorites", "Are you sure want to reset favorites?"))
                != DialogResult.Yes)
            {
                return;
            }
            this.favorite.ClearFavorites();
        }

        private void lblSites_LinkClicked(object sender, GLinkLabelLinkClickedEventArgs e)
        {
            SupportSitesForm.ShowSupportSites(this);
        }

        protected override void OnLanguageChanged(EventArgs args)
        {
            base.OnLanguageChanged(args);
            // The placeholder is read again on each language change, and the literal is the
            // fallback text.
            this.txtUrl.PlaceHolderText = ML.GetText("INF_PleasePasteOrEnterUrl", "Paste or enter URL");
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.pnlNavi = new GPanel();
            this.btnHome = new GButton();
            this.btnBack = new GButton();
            this.btnForward = new GButton();
            this.btnRefresh = new GButton();
            this.txtUrl = new GTextBox();
            this.onlinePages = new GWizardControl();
            this.favoritePage = new GWizardPage();
            this.favorite = new FavoriteControl();
            this.btnReset = new GButton();
            this.lblSites = new GLinkLabel();
            this.browserPage = new GWizardPage();
            this.browser = new GWebBrowser();
            this.pnlNavi.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.onlinePages)).BeginInit();
            this.onlinePages.SuspendLayout();
            this.favoritePage.SuspendLayout();
            this.browserPage.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnlNavi
            // 
            this.pnlNavi.BackgroundSkin = "PnlLine(Bottom)";
            this.pnlNavi.GControls.Add(this.btnHome);
            this.pnlNavi.GControls.Add(this.btnBack);
            this.pnlNavi.GControls.Add(this.btnForward);
            this.pnlNavi.GControls.Add(this.btnRefresh);
            this.pnlNavi.GControls.Add(this.txtUrl);
            this.pnlNavi.Dock = DockStyle.Top;
            this.pnlNavi.Location = new System.Drawing.Point(0, 0);
            this.pnlNavi.Name = "pnlNavi";
            this.pnlNavi.Size = new System.Drawing.Size(900, 50);
            // 
            // btnHome
            // 
            this.btnHome.BackgroundSkin = "BtnHome";
            this.btnHome.Location = new System.Drawing.Point(12, 11);
            this.btnHome.Name = "btnHome";
            this.btnHome.Size = new System.Drawing.Size(28, 28);
            this.btnHome.TabIndex = 1;
            this.btnHome.Click += btnHome_Click;
            // 
            // btnBack
            // 
            this.btnBack.BackgroundSkin = "BtnBack";
            this.btnBack.Location = new System.Drawing.Point(46, 11);
            this.btnBack.Name = "btnBack";
            this.btnBack.Size = new System.Drawing.Size(28, 28);
            this.btnBack.TabIndex = 2;
            this.btnBack.Click += btnBack_Click;
            // 
            // btnForward
            // 
            this.btnForward.BackgroundSkin = "BtnForward";
            this.btnForward.Location = new System.Drawing.Point(80, 11);
            this.btnForward.Name = "btnForward";
            this.btnForward.Size = new System.Drawing.Size(28, 28);
            this.btnForward.TabIndex = 3;
            this.btnForward.Click += btnForward_Click;
            // 
            // btnRefresh
            // 
            this.btnRefresh.BackgroundSkin = "BtnRefresh";
            this.btnRefresh.Location = new System.Drawing.Point(114, 11);
            this.btnRefresh.Name = "btnRefresh";
            this.btnRefresh.Size = new System.Drawing.Size(28, 28);
            this.btnRefresh.TabIndex = 4;            
            this.btnRefresh.Click += btnRefresh_Click;
            // 
            // txtUrl
            // 
            this.txtUrl.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left) 
                | AnchorStyles.Right)));
            this.txtUrl.Location = new System.Drawing.Point(148, 12);
            this.txtUrl.Name = "txtUrl";
            this.txtUrl.Padding = new System.Windows.Forms.Padding(0, 3, 0, -3);
            this.txtUrl.PlaceHolderText = "Paste or enter URL";
            this.txtUrl.Size = new System.Drawing.Size(749, 27);
            this.txtUrl.TabStop = true;
            this.txtUrl.KeyDown += new KeyEventHandler(txtUrl_KeyDown);
            // 
            // onlinePages
            // 
            this.onlinePages.ActivePage = this.favoritePage;
            this.onlinePages.Pages.Add(this.browserPage);
            this.onlinePages.Pages.Add(this.favoritePage);            
            this.onlinePages.Dock = DockStyle.Fill;
            this.onlinePages.Location = new System.Drawing.Point(0, 50);
            this.onlinePages.Name = "onlinePages";            
            this.onlinePages.Size = new System.Drawing.Size(900, 550);
            this.onlinePages.TabStop = true;            
            this.onlinePages.PageChanged += new System.EventHandler(this.onlinePages_PageChanged);
            // 
            // favoritePage
            //             
            this.favoritePage.GControls.Add(this.favorite);            
            this.favoritePage.GControls.Add(this.btnReset);
            this.favoritePage.GControls.Add(this.lblSites);
            this.favoritePage.Location = new System.Drawing.Point(0, 0);
            this.favoritePage.Name = "favoritePage";
            this.favoritePage.Size = new System.Drawing.Size(900, 550);
            this.favoritePage.TabStop = false;                        
            // 
            // favorite
            // 
            this.favorite.Anchor = AnchorStyles.None;            
            this.favorite.Font = new System.Drawing.Font("Tahoma", 9F);
            this.favorite.ForeColor = System.Drawing.Color.FromArgb(59, 59, 59);
            this.favorite.Location = new System.Drawing.Point(80, 50);
            this.favorite.Name = "favorite";
            this.favorite.ScrollBarSize = new System.Drawing.Size(6, 0);
            this.favorite.Size = new System.Drawing.Size(740, 450);
            this.favorite.TabIndex = 1;
            this.favorite.TabStop = true;            
            // 
            // btnReset
            // 
            this.btnReset.Anchor = AnchorStyles.None;
            this.btnReset.Location = new System.Drawing.Point(745, 501);
            this.btnReset.Name = "btnReset";
            this.btnReset.Size = new System.Drawing.Size(75, 25);
            this.btnReset.Text = "Reset";
            this.btnReset.Visible = false;
            this.btnReset.Click += btnReset_Click;
            // 
            // lblSites
            // 
            this.lblSites.Anchor = ((AnchorStyles)(AnchorStyles.Bottom | AnchorStyles.Right));
            this.lblSites.Dock = DockStyle.Bottom;
            this.lblSites.LinkColor = System.Drawing.Color.FromArgb(8, 129, 202);
            this.lblSites.Location = new System.Drawing.Point(0, 526);
            this.lblSites.Name = "lblSites";
            this.lblSites.Padding = new System.Windows.Forms.Padding(0, 0, 15, 0);
            this.lblSites.Size = new System.Drawing.Size(900, 24);
            this.lblSites.TabIndex = 2;
            this.lblSites.TabStop = true;
            this.lblSites.Text = "Supported Sites";
            this.lblSites.TextAlign = System.Drawing.ContentAlignment.TopRight;
            this.lblSites.LinkClicked +=
                new GLinkLabelLinkClickedEventHandler(this.lblSites_LinkClicked);
            // 
            // browserPage            
            // 
            this.browserPage.GControls.Add(this.browser);            
            this.browserPage.Location = new System.Drawing.Point(0, 0);
            this.browserPage.Name = "browserPage";
            this.browserPage.Size = new System.Drawing.Size(900, 574);
            this.browserPage.TabStop = false;            
            // 
            // browser
            // 
            this.browser.Dock = DockStyle.Fill;
            this.browser.Location = new System.Drawing.Point(0, 0);
            this.browser.Name = "browser";
            this.browser.Size = new System.Drawing.Size(900, 574);
            this.browser.TabIndex = 1;
            this.browser.TabStop = true;            
            // 
            // OnlinePage
            //             
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.GControls.Add(this.pnlNavi);
            this.GControls.Add(this.onlinePages);
            this.Name = "OnlinePage";
            this.Size = new System.Drawing.Size(900, 600);            
            this.pnlNavi.ResumeLayout(false);
            this.pnlNavi.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.onlinePages)).EndInit();
            this.onlinePages.ResumeLayout(false);
            this.favoritePage.ResumeLayout(false);
            this.favoritePage.PerformLayout();
            this.browserPage.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
