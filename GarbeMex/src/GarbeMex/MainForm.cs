/*
 * Builds the main window's tabs and Help menu and routes work between pages. URLs reach
 * DownloadingPage.Instance through DownloadFast, whether they come from the first command-line
 * argument, from a WM_COPYDATA sent by a second start, or from a page. Rows of the pages send
 * their operations to OnItemOperation, which removes, opens, converts, transfers or plays them. A
 * plugged-in device is shown on the Transfer page unless its serial is listed as a non-phone. Tabs
 * load their content on first selection, and closing can ask for confirmation.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using GarbeMex.Convert;
using GarbeMex.Download;
using WUL.Localization;
using ZALRELIN.Device;

namespace GarbeMex
{
    /// <summary>
    /// The main window: one tab per page (Download, Convert, Transfer, Online) and the Help menu.
    /// </summary>
    public class MainForm : BaseForm
    {
        /// <summary>
        /// The Windows message that carries a data block between processes.
        /// </summary>
        private const int WM_COPYDATA = 0x4A;

        /// <summary>
        /// The received structure's Handle must equal this marker for the data to count as an
        /// argument.
        /// </summary>
        private const int CopyDataArgument = 0x385;

        private readonly Dictionary<PageType, TabPage> pages = new Dictionary<PageType, TabPage>();

        private TabControl tabPages;

        private MenuStrip menuMain;

        private ToolStripMenuItem menuHelp;

        private UI.Connection.DeviceMainPage transferPage;

        public MainForm()
        {
            InitializeComponent();
            base.Icon = GetAppIcon();
            // Tabs appear in the order added; creating DownloadingPage here sets the static
            // Instance that DownloadFast uses.
            AddPage(PageType.Download, ML.GetText("INF_Download", "Download"), new DownloadingPage());
            AddPage(PageType.Convert, ML.GetText("INF_Convert", "Convert"), new ConvertingPage());
            transferPage = new UI.Connection.DeviceMainPage();
            transferPage.ExtendedEvent += TransferPage_ExtendedEvent;
            AddPage(PageType.Transfer, ML.GetText("INF_Transfer", "Transfer"), transferPage);
            DeviceSupport.DeviceArrived += Device_Arrived;
            // Any removed device sends the Transfer page back to its welcome view.
            DeviceSupport.DeviceRemoved += (sender, e) => transferPage.ShowWelcomePage();
            AddPage(PageType.Online, ML.GetText("INF_Online", "Online"), new Online.OnlinePage());
            AddHelpMenu(ML.GetText("INF_Register", "Register"), (sender, e) => Register.RegisterForm.ShowRegisterDialog(this));
            AddHelpMenu(ML.GetText("INF_Feedback", "Feedback"), (sender, e) =>
            {
                using (ZALRELIN.UI.Main.FeedBackForm form = new ZALRELIN.UI.Main.FeedBackForm())
                {
                    form.ShowDialog(this);
                }
            });
            AddHelpMenu(ML.GetText("INF_CheckUpdate", "Check for updates"), (sender, e) => CheckForUpdate(Toggle.On));
        }

        /// <summary>Brings the page of that type to the front.</summary>
        public void ShowPage(PageType pageType)
        {
            // The indexer throws for a type never added; the constructor adds Download, Convert,
            // Transfer and Online.
            tabPages.SelectedTab = pages[pageType];
        }

        public PageType GetCurrentPage()
        {
            foreach (KeyValuePair<PageType, TabPage> page in pages)
            {
                if (page.Value == tabPages.SelectedTab)
                {
                    return page.Key;
                }
            }
            // Falls back to Download when no stored tab is selected.
            return PageType.Download;
        }

        /// <summary>Starts the download of a URL handed over by the Online page, the command line or a second start.</summary>
        public void DownloadFast(string url, bool activate)
        {
            Trace.WriteLine("MainForm.DownloadFast " + url);
            // HandleArgument passes true and the page's Download button passes false.
            if (activate)
            {
                base.Activate();
            }
            ShowPage(PageType.Download);
            DownloadingPage.Instance.Download(url);
        }

        /// <summary>Carries out what a row of a page's list asks for; each page subscribes its rows here.</summary>
        public void OnItemOperation(object sender, ItemChangedEventArgs e)
        {
            BaseItem item = sender as BaseItem;
            // The sender must be a BaseItem that also implements IBrowserPage, which yields the
            // row's task.
            ITaskItem task = ((IBrowserPage)item).GetTaskItem();
            switch (e.Operation)
            {
                case OperationType.Remove:
                case OperationType.Delete:
                    // Remove and Delete both only take the row off its list here.
                    item.Remove();
                    break;
                case OperationType.OpenLocation:
                    if (task.GetMediaInfo() != null)
                    {
                        // Opens the folder of the media file; this is skipped when the task has no
                        // media info.
                        AppHelpers.OpenUrl(Path.GetDirectoryName(task.GetMediaInfo().GetName()), false);
                    }
                    break;
                case OperationType.ToConvert:
                    AppSettings.DownloadSettings downloadSettings = AppSettings.Instance.GetDownloadSettings();
                    // A new downloaded task for the same file carries the auto-convert format and
                    // the subtitle merge from the download settings. The Convert page then asks
                    // for a format on the added row.
                    DownloadedTask converted = new DownloadedTask(new LocalMediaInfo(task.GetMediaInfo().GetName()));
                    converted.FormatID = downloadSettings.GetAutoConvertFormatId();
                    converted.MergerSubtitle = downloadSettings.GetAutoConvertMergeSubtitle();
                    ((ITaskItem)converted).SetFrom(TaskFrom.Downloaded);
                    ShowPage(PageType.Convert);
                    ConvertingPage.Instance.AddTask(converted).SelectFormat();
                    break;
                case OperationType.ToTransfer:
                    // The file is queued before the Transfer tab is shown.
                    transferPage.AddWaitingItem(task.GetMediaInfo().GetName());
                    ShowPage(PageType.Transfer);
                    break;
                case OperationType.Play:
                    // The player gets every item of the row's list box and starts at this row's
                    // index.
                    ZALRELIN.UI.MediaPlay.AVPlayForm.ShowModal(new ItemTotals(((WUL.Ctrls.GCustomListBox)item.Parent).Items), item.Index, this);
                    break;
            }
        }

        /// <summary>A phone was plugged in: the Transfer page connects it unless its serial was reported as not a phone.</summary>
        private void Device_Arrived(object sender, DeviceEventArgs e)
        {
            // GetNonPhoneDeviceId is a semicolon list. With "A1;B2" and serial B2, IndexOf gives
            // 1, so the device is not connected; an unlisted serial gives -1 and connects.
            if (Array.IndexOf(AppSettings.Instance.GetGeneralSettings().GetNonPhoneDeviceId().Split(';'), e.Device.GetInfo().GetSerial()) < 0)
            {
                transferPage.ShowConnectingPage(e.Device);
            }
        }

        /// <summary>The waiting-items link of the Transfer page: lists the waiting files at the link.</summary>
        private void TransferPage_ExtendedEvent(object sender, PointEventArgs e)
        {
            ContextMenuStrip menu = new ContextMenuStrip();
            // A new menu is built per click. Its disposal is posted with BeginInvoke, so it is
            // freed after its Closed handlers return.
            menu.Closed += (s, args) => BeginInvoke(new MethodInvoker(menu.Dispose));
            foreach (string file in transferPage.GetWaitingItems())
            {
                menu.Items.Add(Path.GetFileName(file));
            }
            menu.Show(e.Point, ToolStripDropDownDirection.AboveRight);
        }

        private void AddPage(PageType pageType, string text, Control content)
        {
            TabPage tabPage = new TabPage(text);
            tabPage.Name = pageType.ToString();
            if (content != null)
            {
                content.Dock = DockStyle.Fill;
                tabPage.Controls.Add(content);
            }
            pages[pageType] = tabPage;
            tabPages.TabPages.Add(tabPage);
        }

        private void AddHelpMenu(string text, EventHandler onClick)
        {
            menuHelp.DropDownItems.Add(new ToolStripMenuItem(text, null, onClick));
        }

        /// <summary>Asks the update server for a new version: the window shows at once when the user asks (On), at start only with news (Off).</summary>
        private void CheckForUpdate(Toggle method)
        {
            // On shows the update window at once; Off does not show it here.
            Syromex.LiveUpdate.UpdateMainForm form = new Syromex.LiveUpdate.UpdateMainForm();
            if (method == Toggle.On)
            {
                form.Show(this);
            }
            form.CheckForUpdate(method, AppSettings.Instance.GetGeneralSettings().GetProductId().ToString(), Application.ProductVersion, EmailDefaults.GetCurrentUserEmail());
        }

        private void HandleArgument(string argument)
        {
            // Only well-formed absolute URIs start a download; other arguments are ignored.
            if (Uri.IsWellFormedUriString(argument, UriKind.Absolute))
            {
                DownloadFast(argument, true);
            }
        }

        private void TabPages_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Guards Controls[0] below: no selected tab, or an empty tab, does nothing.
            if (tabPages.SelectedTab == null || tabPages.SelectedTab.Controls.Count == 0)
            {
                return;
            }
            IPageView pageView = tabPages.SelectedTab.Controls[0] as IPageView;
            if (pageView != null && !pageView.IsLoaded())
            {
                // Pages that implement IPageView load on selection, and IsLoaded keeps them from
                // loading twice.
                pageView.Load();
            }
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            // Loads whichever tab is selected when the window first shows.
            TabPages_SelectedIndexChanged(this, EventArgs.Empty);
            if (DeviceSupport.Current != null)
            {
                // A device connected before the window showed is treated as if it had just
                // arrived.
                Device_Arrived(this, new DeviceEventArgs(DeviceSupport.Current));
            }
            // Only the active main form checks for updates at start, and only when the settings
            // say a check is due.
            if (AppStartup.GetActiveMainForm() == this && AppConfig.IsUpdateCheckDue(AppSettings.Instance.GetUpdateSettings()))
            {
                CheckForUpdate(Toggle.Off);
            }
            string[] args = AppStartup.GetCommandLineArgs();
            if (args != null && args.Length > 0)
            {
                // Only the first command-line argument is used.
                HandleArgument(args[0]);
            }
        }

        /// <summary>A second start hands its argument over with WM_COPYDATA (where the system delivers it).</summary>
        protected override void WndProc(ref Message m)
        {
            // A zero LParam carries no data and goes straight to the base handler.
            if (m.Msg == WM_COPYDATA && m.LParam != IntPtr.Zero)
            {
                NativeItemInfo data = (NativeItemInfo)Marshal.PtrToStructure(m.LParam, typeof(NativeItemInfo));
                if (data.Handle == (IntPtr)CopyDataArgument)
                {
                    HandleArgument(data.Text);
                }
            }
            // The base handler runs for every message, handled copies included.
            base.WndProc(ref m);
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            base.OnFormClosing(e);
            AppSettings.GeneralSettings settings = AppSettings.Instance.GetGeneralSettings();
            // Only a user close with the hint enabled asks; other close reasons skip it. Any
            // answer but Yes cancels the close.
            if (e.CloseReason == CloseReason.UserClosing && settings.GetShowQuitHint())
            {
                bool noShowAgain;
                if (MsgBox.ShowWithNoShow(ML.GetText("INF_QuitHint", "Are you sure you want to exit?"), MessageBoxButtons.YesNo, out noShowAgain) != DialogResult.Yes)
                {
                    e.Cancel = true;
                    return;
                }
                if (noShowAgain)
                {
                    // Ticking don't-show-again turns the hint off for later closes.
                    settings.SetShowQuitHint(false);
                }
            }
            // Reached only when the close was not cancelled above.
            AppStartup.isExiting = true;
        }

        /// <summary>
        /// The Help menu starts empty; the constructor fills it through AddHelpMenu.
        /// </summary>
        private void InitializeComponent()
        {
            this.tabPages = new TabControl();
            this.menuMain = new MenuStrip();
            this.menuHelp = new ToolStripMenuItem();
            this.SuspendLayout();
            this.menuHelp.Text = ML.GetText("INF_Help", "Help");
            this.menuMain.Items.Add(this.menuHelp);
            this.menuMain.Dock = DockStyle.Top;
            this.tabPages.Dock = DockStyle.Fill;
            this.tabPages.SelectedIndexChanged += new EventHandler(TabPages_SelectedIndexChanged);
            this.ClientSize = new Size(960, 640);
            this.MinimumSize = new Size(800, 560);
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Controls.Add(this.tabPages);
            this.Controls.Add(this.menuMain);
            this.MainMenuStrip = this.menuMain;
            this.Name = "MainForm";
            this.SkinName = "SkinForm";
            this.Text = AppSettings.ProductName;
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
