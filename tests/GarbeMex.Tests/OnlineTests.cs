using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using GarbeMex.Online;
using GarbeMex.Register;
using WUL.Ctrls;
using Xunit;

namespace GarbeMex.Tests
{
    public class OnlineTests
    {
        /// <summary>
        /// The fav.ini in the user data folder is written before the page opens and read back after
        /// it closes.
        /// </summary>
        private static readonly string FavIni = Path.Combine(TestHost.UserDataFolder, "fav", "fav.ini");

        /// <summary>Puts the shipped fav folder beside the exe, which under the test host is not this folder.</summary>
        static OnlineTests()
        {
            // CodeBase gives the test assembly's location as a URI; the fav folder beside it holds
            // the shipped files.
            string shipped = Path.Combine(Path.GetDirectoryName(new Uri(typeof(OnlineTests).Assembly.CodeBase).LocalPath), "fav");
            Directory.CreateDirectory(Path.Combine(AppHelpers.GetAppFolder(), "fav"));
            foreach (string file in Directory.GetFiles(shipped))
            {
                // Overwrite is true so a copy from an earlier run does not make File.Copy throw.
                File.Copy(file, Path.Combine(AppHelpers.GetAppFolder(), "fav", Path.GetFileName(file)), true);
            }
        }

        [Fact]
        public void FavoriteTileOpensItsSiteInTheBrowserPage()
        {
            using (Site site = new Site())
            {
                // Add returns the full address of the page, which becomes the favourite's link.
                string url = site.Add("home", "Local Videos", "Welcome to the local video site");
                WriteFavorites(url, "Local Videos");
                OnOnlinePage(page =>
                {
                    FavoriteItem tile = Tiles(page)[0];
                    Assert.Equal("Local Videos", Named<Label>(tile, "lblSiteTitle").Text);
                    // Clicking the tile's thumbnail opens the browser page on the site and puts
                    // its address in the address box.
                    ClickTile(tile);
                    Assert.True(Shows(page, "Welcome to the local video site"));
                    Assert.True(Named<Control>(page, "browserPage").Visible);
                    Assert.Equal(url, Named<TextBox>(page, "txtUrl").Text);
                });
            }
        }

        [Fact]
        public void TypedAddressesOpenAndBackForwardRefreshAndHomeFollowTheHistory()
        {
            using (Site site = new Site())
            {
                string a = site.Add("a", "Page A", "first page");
                string b = site.Add("b", "Page B", "second page");
                WriteFavorites();
                // Traced wraps the whole window session, so page events written through Trace end
                // up in log.
                string log = Traced(() => OnOnlinePage(page =>
                {
                    TextBox box = Named<TextBox>(page, "txtUrl");
                    Button back = Named<Button>(page, "btnBack");
                    Button forward = Named<Button>(page, "btnForward");
                    Go(page, a);
                    Assert.True(Shows(page, "first page"));
                    Go(page, b);
                    Assert.True(Shows(page, "second page"));
                    // After two loads, back is enabled and forward is not.
                    Assert.True(back.Enabled && !forward.Enabled);
                    back.PerformClick();
                    Assert.True(Shows(page, "first page"));
                    Assert.Equal(a, box.Text);
                    Assert.True(forward.Enabled);
                    // The count taken before F5 lets the wait below see exactly one more request
                    // for page a, so refresh reloads from the server.
                    int loads = site.Count("a");
                    Raise(box, "OnKeyDown", new KeyEventArgs(Keys.F5));
                    Assert.True(TestHost.WaitUntil(() => site.Count("a") == loads + 1));
                    forward.PerformClick();
                    Assert.True(Shows(page, "second page"));
                    // Home returns to the favourites, clears the address box and empties the
                    // history, so both buttons are disabled.
                    Named<Button>(page, "btnHome").PerformClick();
                    Assert.True(Named<Control>(page, "favoritePage").Visible);
                    Assert.Equal(string.Empty, box.Text);
                    Assert.False(back.Enabled || forward.Enabled);
                }));
                // The page writes a trace line for each completed navigation, naming the address.
                Assert.Contains("Online_Complete url=" + a, log);
            }
        }

        [Fact]
        public void AddedMovedAndClearedTilesAreSavedWhenTheWindowClosesAndShownAtTheNextStart()
        {
            using (Site site = new Site())
            {
                // Three pages are served, but only the first two are saved as favourites.
                string a = site.Add("a", "A", "a"), b = site.Add("b", "B", "b"), c = site.Add("c", "C", "c");
                WriteFavorites(a, "Site A", b, "Site B");
                bool refusedEmpty = false;
                OnOnlinePage(page =>
                {
                    // OK with empty fields is refused with a message box, which the inner handler
                    // closes; a timer tick 300 ms later fills in page c and presses OK again.
                    TestHost.OnForm<AddUrlForm>(form =>
                    {
                        TestHost.OnForm<MessageForm>(box =>
                        {
                            refusedEmpty = true;
                            box.Close();
                        });
                        Named<Button>(form, "btnOK").PerformClick();
                        System.Windows.Forms.Timer later = new System.Windows.Forms.Timer { Interval = 300 };
                        later.Tick += (sender, e) =>
                        {
                            later.Stop();
                            Named<TextBox>(form, "txtUrl").Text = c;
                            Named<TextBox>(form, "txtTitle").Text = "Site C";
                            Named<Button>(form, "btnOK").PerformClick();
                        };
                        later.Start();
                    });
                    // The third tile follows the two saved sites, and clicking it opens the
                    // add-URL dialog handled above.
                    ClickTile(Tiles(page)[2]);
                    GPhotoView view = All<GPhotoView>(page).Single();
                    view.SelectedItem = Tiles(page)[2];
                    Point target = view.PointToScreen(Tiles(page)[0].Location + new Size(10, 10));
                    // Selects the new tile and drops it at a point 10 pixels inside the first
                    // tile, in screen coordinates, which moves Site C to the front.
                    Raise(view, "OnDragDrop", new DragEventArgs(null, 0, target.X, target.Y, DragDropEffects.Move, DragDropEffects.Move));
                    FavoriteItem tileA = Tiles(page)[1];
                    // After the move Site A is second; hovering over it shows its reset button,
                    // which clears that tile.
                    Raise(tileA, "OnMouseEnter", EventArgs.Empty);
                    Named<Button>(tileA, "btnReset").PerformClick();
                });
                Assert.True(refusedEmpty);
                IniFile saved = new IniFile(FavIni);
                // Closing the window saved the new order: C first, B second, and no entry points
                // at A.
                Assert.Equal(c, saved.ReadValue("FavSites", "Site0Href", null));
                Assert.Equal(b, saved.ReadValue("FavSites", "Site1Href", null));
                Assert.DoesNotContain(File.ReadAllLines(FavIni), l => l.EndsWith("=" + a));
                // A new session shows the saved order.
                OnOnlinePage(page => Assert.Equal(new[] { "Site C", "Site B" }, Tiles(page).Take(2).Select(t => Named<Label>(t, "lblSiteTitle").Text)));
            }
        }

        [Fact]
        public void SupportedSitesLinkShowsTheSiteList()
        {
            WriteFavorites();
            OnOnlinePage(page =>
            {
                LinkLabel link = Named<LinkLabel>(page, "lblSites");
                int sites = 0;
                TestHost.OnForm<SupportSitesForm>(form =>
                {
                    sites = All<SiteListItem>(form).Count();
                    form.Close();
                });
                Assert.True(link.Visible);
                Raise(link, "OnLinkClicked", new LinkLabelLinkClickedEventArgs(link.Links[0]));
                // The supported-sites form lists 16 sites.
                Assert.Equal(16, sites);
            });
        }

        [Fact]
        public void PageLinkHandsItsAddressToTheDownloader()
        {
            using (Site site = new Site())
            {
                string video = site.Root + "clip.mp4";
                // The link calls window.external.receiveUrl with the video's address.
                string url = site.Add("v", "Videos", "<a href=\"javascript:window.external.receiveUrl('" + video + "')\">Download clip</a>");
                WriteFavorites();
                string log = Traced(() => OnOnlinePage(page =>
                {
                    Go(page, url);
                    Assert.True(Shows(page, "Download clip"));
                    // Double-clicking the first entry of the page's only ListBox hands that
                    // address to the main window's download path, which writes the trace line
                    // checked below.
                    ListBox links = All<ListBox>(page).Single();
                    links.SelectedIndex = 0;
                    Raise(links, "OnDoubleClick", EventArgs.Empty);
                }));
                Assert.Contains("MainForm.DownloadFast " + video, log);
            }
        }

        [Fact]
        public void SiteThatDoesNotAnswerShowsTheErrorAndThePageStaysUsable()
        {
            using (Site site = new Site())
            {
                string url = site.Add("ok", "Fine", "still works");
                WriteFavorites();
                OnOnlinePage(page =>
                {
                    // A free port with no listener makes the browser show its error page.
                    Go(page, "http://127.0.0.1:" + TestServer.FreePort() + "/");
                    Assert.True(Shows(page, "can't be displayed"));
                    Go(page, url);
                    Assert.True(Shows(page, "still works"));
                });
            }
        }

        [Fact]
        public void MissingFavoritesAreCopiedFromTheShippedList()
        {
            if (File.Exists(FavIni))
            {
                File.Delete(FavIni);
            }
            TestHost.RunSta(() =>
            {
                FavoriteControl favorites = new FavoriteControl();
                // LoadSites is private; with fav.ini missing it copies fav_bak.ini from the
                // shipped folder, which yields 12 tiles.
                typeof(FavoriteControl).GetMethod("LoadSites", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(favorites, null);
                Assert.Equal(File.ReadAllText(Path.Combine(AppHelpers.GetAppFolder(), "fav", "fav_bak.ini")), File.ReadAllText(FavIni));
                Assert.Equal(12, All<FavoriteItem>(favorites).Count());
            });
        }

        /// <summary>Opens the main window on its Online tab, as a user does, and runs act with the page.</summary>
        private static void OnOnlinePage(Action<OnlinePage> act)
        {
            TestHost.RunSta(() =>
            {
                AppSettings settings = TestHost.NewSettings();
                settings.GetGeneralSettings().SetShowQuitHint(false);
                settings.GetUpdateSettings().SetAutoCheck(false);
                MainForm form = new MainForm();
                // AppStartup keeps the main form in a private static field, set here so code that
                // looks it up finds this window.
                typeof(AppStartup).GetField("mainForm", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, form);
                form.Show();
                form.ShowPage(PageType.Online);
                OnlinePage page = All<OnlinePage>(form).Single();
                // Each test here waits for 12 tiles, whether fav.ini holds zero, one or two sites.
                Assert.True(TestHost.WaitUntil(() => Tiles(page).Length == 12));
                try
                {
                    act(page);
                }
                finally
                {
                    // Closing in finally also saves the favourites, which the tile test reads
                    // afterwards.
                    form.Close();
                }
            });
        }

        private static string Traced(Action act)
        {
            StringWriter text = new StringWriter();
            TextWriterTraceListener listener = new TextWriterTraceListener(text);
            Trace.Listeners.Add(listener);
            try
            {
                act();
            }
            finally
            {
                Trace.Listeners.Remove(listener);
            }
            return text.ToString();
        }

        private static void WriteFavorites(params string[] hrefTitle)
        {
            StringBuilder ini = new StringBuilder("[FavSites]\n");
            // Arguments are taken in pairs; integer division ignores an odd last one, so three
            // arguments give one site.
            for (int i = 0; i < hrefTitle.Length / 2; i++)
            {
                // For example, Site0Href=url and Site0Title=title for the first pair.
                ini.AppendFormat("Site{0}Href={1}\nSite{0}Title={2}\n", i, hrefTitle[2 * i], hrefTitle[2 * i + 1]);
            }
            Directory.CreateDirectory(Path.GetDirectoryName(FavIni));
            File.WriteAllText(FavIni, ini.ToString());
        }

        private static void Go(OnlinePage page, string url)
        {
            TextBox box = Named<TextBox>(page, "txtUrl");
            box.Text = url;
            Raise(box, "OnKeyDown", new KeyEventArgs(Keys.Return));
        }

        private static bool Shows(OnlinePage page, string text)
        {
            // The browser control's text is read from the single TextBox inside it, polling until
            // it contains the text.
            return TestHost.WaitUntil(() => All<TextBox>(All<GWebBrowser>(page).Single()).Single().Text.Contains(text));
        }

        private static FavoriteItem[] Tiles(Control page)
        {
            // Only FavoriteItem entries count as tiles.
            return All<GPhotoView>(page).Single().Items.OfType<FavoriteItem>().ToArray();
        }

        private static void ClickTile(FavoriteItem tile)
        {
            // A single left click at (5, 5) on the tile's thumbnail.
            Raise(Named<PictureBox>(tile, "imgThumb"), "OnMouseClick", new MouseEventArgs(MouseButtons.Left, 1, 5, 5, 0));
        }

        private static void Raise(Control control, string method, EventArgs e)
        {
            // The protected method is looked up by the exact runtime type of e, so the argument
            // must be the type the method declares.
            control.GetType().GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance, null, new[] { e.GetType() }, null).Invoke(control, new object[] { e });
        }

        private static T Named<T>(Control root, string name) where T : Control
        {
            // Returns the first match in depth-first order and throws if none has the name.
            return All<T>(root).First(c => c.Name == name);
        }

        private static IEnumerable<T> All<T>(Control root) where T : Control
        {
            // Walks depth-first and yields each control before its descendants.
            foreach (Control child in root.Controls)
            {
                if (child is T)
                {
                    yield return (T)child;
                }
                foreach (T inner in All<T>(child))
                {
                    yield return inner;
                }
            }
        }

        /// <summary>Serves pages on 127.0.0.1 and remembers the paths asked for.</summary>
        private sealed class Site : IDisposable
        {
            private readonly HttpListener listener = new HttpListener();
            private readonly Dictionary<string, string> pages = new Dictionary<string, string>();
            private readonly List<string> requests = new List<string>();

            public Site()
            {
                // A free port for each Site, so tests do not share a server.
                Root = "http://127.0.0.1:" + TestServer.FreePort() + "/";
                listener.Prefixes.Add(Root);
                listener.Start();
                // A background thread, so it does not keep the process running after the tests.
                new Thread(Serve) { IsBackground = true }.Start();
            }

            public string Root { get; }

            public string Add(string path, string title, string body)
            {
                // Each page has a title and a single paragraph holding the body, whose text the
                // Shows helper looks for.
                pages[path] = "<html><head><title>" + title + "</title></head><body><p>" + body + "</p></body></html>";
                return Root + path;
            }

            public int Count(string path)
            {
                lock (requests)
                {
                    return requests.Count(p => p == path);
                }
            }

            public void Dispose()
            {
                listener.Close();
            }

            private void Serve()
            {
                while (listener.IsListening)
                {
                    try
                    {
                        // GetContext blocks until a request arrives; once Dispose closes the
                        // listener it throws, the catch swallows it, and the loop ends because
                        // IsListening is false.
                        HttpListenerContext context = listener.GetContext();
                        string path = context.Request.Url.AbsolutePath.TrimStart('/'), html;
                        lock (requests)
                        {
                            requests.Add(path);
                        }
                        // Unknown paths still count as requests but get an empty body.
                        pages.TryGetValue(path, out html);
                        byte[] data = Encoding.UTF8.GetBytes(html ?? string.Empty);
                        context.Response.ContentType = "text/html; charset=utf-8";
                        context.Response.OutputStream.Write(data, 0, data.Length);
                        context.Response.Close();
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }
    }
}
