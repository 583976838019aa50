// Stand-in for the maker's WUL browser control GWebBrowser (an Internet Explorer host). Mono's WebBrowser renders
// nothing, so this replacement fetches the page itself over HTTP, shows its title, text and links plainly, keeps the
// URL, title and back/forward history and raises the navigation events of the Windows Forms browser. It runs no
// script: a link "javascript:window.external.name('text')" is handed to ObjectForScripting.name("text"), the page's
// bridge to the program. A site that does not answer shows the error as the page.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;

namespace WUL.Ctrls
{
    /// <summary>
    /// Pages load on a thread-pool worker and return to the UI thread through BeginInvoke. Each
    /// load, and each DocumentText assignment, takes a new loadId, and Show drops any result whose
    /// id is no longer the latest, so only the newest request reaches the screen. History gains its
    /// entry as soon as a navigation starts, before the page arrives, while a real browser records
    /// it once the page has loaded. Once the text is shown, ProgressChanged, Navigated and
    /// DocumentCompleted are raised one after another in a single step. Refresh goes through the
    /// same Navigating and completion events but leaves the history unchanged.
    /// </summary>
    public delegate void WebBrowserNewWindow2EventHandler(object sender, WebBrowserNewWindow2EventArgs e);

    public class WebBrowserNewWindow2EventArgs : CancelEventArgs
    {
        public WebBrowserNewWindow2EventArgs(Uri url)
        {
            Url = url;
        }

        public Uri Url { get; private set; }
    }

    public class GWebBrowser : UserControl
    {
        private const int TimeoutMs = 15000;
        private const RegexOptions Options = RegexOptions.IgnoreCase | RegexOptions.Singleline;

        private readonly TextBox view = new TextBox();
        private readonly ListBox links = new ListBox();
        private readonly List<Uri> history = new List<Uri>();
        private int current = -1;
        private int loadId;
        private bool couldGoBack;
        private bool couldGoForward;

        public GWebBrowser()
        {
            view.Multiline = true;
            view.ReadOnly = true;
            view.ScrollBars = ScrollBars.Vertical;
            view.Dock = DockStyle.Fill;
            links.Dock = DockStyle.Bottom;
            links.Height = 120;
            links.DoubleClick += (sender, e) => FollowLink();
            links.KeyDown += (sender, e) =>
            {
                if (e.KeyCode == Keys.Return)
                {
                    FollowLink();
                }
            };
            Controls.Add(view);
            Controls.Add(links);
        }

        public event EventHandler CanGoBackChanged;

        public event EventHandler CanGoForwardChanged;

        public event CancelEventHandler NewWindow;

        public event WebBrowserNewWindow2EventHandler NewWindow2;

        public event WebBrowserNavigatingEventHandler Navigating;

        public event WebBrowserNavigatedEventHandler Navigated;

        public event WebBrowserDocumentCompletedEventHandler DocumentCompleted;

        public event WebBrowserProgressChangedEventHandler ProgressChanged;

        public object ObjectForScripting { get; set; }

        public bool ScriptErrorsSuppressed { get; set; }

        public bool WindowFloating { get; set; }

        /// <summary>There is no ActiveX engine behind the stand-in.</summary>
        public object ActiveXInstance => null;

        public Uri Url { get; private set; }

        public string DocumentTitle { get; private set; } = string.Empty;

        public WebBrowserReadyState ReadyState { get; private set; }

        public bool CanGoBack => current > 0;

        public bool CanGoForward => current < history.Count - 1;

        /// <summary>Shows the given HTML as the page (at about:blank).</summary>
        public string DocumentText
        {
            set { Show(++loadId, new Uri("about:blank"), value, null); }
        }

        /// <summary>Opens the address; one without a scheme is taken as http.</summary>
        public void Navigate(string url)
        {
            Uri uri;
            if (!Uri.TryCreate(url.Trim(), UriKind.Absolute, out uri) || Array.IndexOf(new[] { "http", "https", "file", "about" }, uri.Scheme) < 0)
            {
                uri = new Uri("http://" + url.Trim());
            }
            Navigate(uri);
        }

        public void Navigate(Uri uri)
        {
            if (Open(uri))
            {
                history.RemoveRange(current + 1, history.Count - current - 1);
                history.Add(uri);
                current = history.Count - 1;
                UpdateCanGo();
            }
        }

        public void GoBack()
        {
            if (CanGoBack)
            {
                Go(current - 1);
            }
        }

        public void GoForward()
        {
            if (CanGoForward)
            {
                Go(current + 1);
            }
        }

        public void Refresh(WebBrowserRefreshOption option)
        {
            if (current >= 0)
            {
                Open(history[current]);
            }
        }

        private void Go(int entry)
        {
            if (Open(history[entry]))
            {
                current = entry;
                UpdateCanGo();
            }
        }

        private void UpdateCanGo()
        {
            if (couldGoBack != CanGoBack)
            {
                couldGoBack = CanGoBack;
                CanGoBackChanged?.Invoke(this, EventArgs.Empty);
            }
            if (couldGoForward != CanGoForward)
            {
                couldGoForward = CanGoForward;
                CanGoForwardChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>Starts fetching the page on a worker; false when a Navigating handler cancels.</summary>
        private bool Open(Uri uri)
        {
            WebBrowserNavigatingEventArgs navigating = new WebBrowserNavigatingEventArgs(uri, null);
            Navigating?.Invoke(this, navigating);
            if (navigating.Cancel)
            {
                return false;
            }
            int id = ++loadId;
            ReadyState = WebBrowserReadyState.Loading;
            view.Text = "Loading " + uri + " ...";
            if (!IsHandleCreated)
            {
                CreateHandle();
            }
            ThreadPool.QueueUserWorkItem(state =>
            {
                string error;
                string html = Fetch(uri, out error);
                try
                {
                    BeginInvoke((MethodInvoker)(() => Show(id, uri, html, error)));
                }
                catch (InvalidOperationException)
                {
                    // the browser was closed meanwhile
                }
            });
            return true;
        }

        private static string Fetch(Uri uri, out string error)
        {
            error = null;
            if (uri.Scheme == "about")
            {
                return string.Empty;
            }
            try
            {
                WebRequest request = WebRequest.Create(uri);
                request.Timeout = TimeoutMs;
                using (WebResponse response = request.GetResponse())
                {
                    string type = response.ContentType ?? string.Empty;
                    if (type.Length > 0 && !type.StartsWith("text/") && !type.Contains("html") && !type.Contains("xml"))
                    {
                        // A response that is not text, HTML or XML is not offered as a download.
                        // It shows only one line giving its content type and length, for example
                        // "image/png, 2048 bytes".
                        return WebUtility.HtmlEncode(type + ", " + response.ContentLength + " bytes");
                    }
                    Match charset = Regex.Match(type, @"charset=([\w-]+)", Options);
                    using (StreamReader reader = new StreamReader(response.GetResponseStream(), charset.Success ? Encoding.GetEncoding(charset.Groups[1].Value) : Encoding.UTF8))
                    {
                        return reader.ReadToEnd();
                    }
                }
            }
            catch (Exception ex)
            {
                error = ex.Message;
                return null;
            }
        }

        private void Show(int id, Uri uri, string html, string error)
        {
            if (id != loadId || IsDisposed)
            {
                return;
            }
            Url = uri;
            links.Items.Clear();
            if (error != null)
            {
                DocumentTitle = "This page can't be displayed";
                view.Text = DocumentTitle + "\r\n\r\n" + uri + "\r\n" + error;
            }
            else
            {
                DocumentTitle = PlainText(Regex.Match(html, "<title[^>]*>(.*?)</title>", Options).Groups[1].Value);
                view.Text = DocumentTitle + "\r\n\r\n" + PlainText(Regex.Replace(html, @"<(script|style|head)\b.*?</\1\s*>", " ", Options));
                foreach (Match a in Regex.Matches(html, @"<a\s([^>]*)>(.*?)</a>", Options))
                {
                    Match href = Regex.Match(a.Groups[1].Value, "href\\s*=\\s*([\"'])(.*?)\\1", Options);
                    if (href.Success)
                    {
                        links.Items.Add(new Link(PlainText(a.Groups[2].Value), WebUtility.HtmlDecode(href.Groups[2].Value), Regex.IsMatch(a.Groups[1].Value, "target\\s*=\\s*[\"']?_blank", Options)));
                    }
                }
            }
            ReadyState = WebBrowserReadyState.Complete;
            ProgressChanged?.Invoke(this, new WebBrowserProgressChangedEventArgs(view.TextLength, view.TextLength));
            Navigated?.Invoke(this, new WebBrowserNavigatedEventArgs(uri));
            DocumentCompleted?.Invoke(this, new WebBrowserDocumentCompletedEventArgs(uri));
        }

        /// <summary>The text of an HTML fragment: tags dropped, entities decoded, one line per block.</summary>
        private static string PlainText(string html)
        {
            string text = Regex.Replace(html, @"<(br|/p|/div|/h\d|/li|/tr)\b[^>]*>", "\n", Options);
            text = WebUtility.HtmlDecode(Regex.Replace(text, "<[^>]*>", " "));
            List<string> lines = new List<string>();
            foreach (string line in text.Split('\n'))
            {
                string plain = Regex.Replace(line, @"\s+", " ").Trim();
                if (plain.Length > 0)
                {
                    lines.Add(plain);
                }
            }
            return string.Join("\r\n", lines);
        }

        /// <summary>Follows the chosen link: a window.external call goes to ObjectForScripting, a link to a new
        /// window raises NewWindow and NewWindow2 (the stand-in has no other window, so it opens here unless
        /// cancelled), any other link opens here.</summary>
        private void FollowLink()
        {
            Link link = links.SelectedItem as Link;
            if (link == null)
            {
                return;
            }
            Match call = Regex.Match(link.Href, @"^javascript:\s*window\.external\.(\w+)\(\s*['""](.*?)['""]\s*\)", Options);
            if (call.Success)
            {
                ObjectForScripting?.GetType().GetMethod(call.Groups[1].Value, new[] { typeof(string) })?.Invoke(ObjectForScripting, new object[] { call.Groups[2].Value });
                return;
            }
            Uri target;
            if (!Uri.TryCreate(Url, link.Href, out target))
            {
                return;
            }
            if (link.NewWindow)
            {
                CancelEventArgs newWindow = new CancelEventArgs();
                NewWindow?.Invoke(this, newWindow);
                WebBrowserNewWindow2EventArgs newWindow2 = new WebBrowserNewWindow2EventArgs(target);
                NewWindow2?.Invoke(this, newWindow2);
                if (newWindow.Cancel || newWindow2.Cancel)
                {
                    return;
                }
            }
            Navigate(target);
        }

        private class Link
        {
            public Link(string text, string href, bool newWindow)
            {
                Text = text;
                Href = href;
                NewWindow = newWindow;
            }

            public string Text { get; }

            public string Href { get; }

            public bool NewWindow { get; }

            public override string ToString()
            {
                return Text + "   <" + Href + ">";
            }
        }
    }
}
