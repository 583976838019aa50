/*
 * Exercises the feedback form and its mailer against servers on 127.0.0.1. ServeSettings answers
 * one HTTP request with encoded SMTP settings and points AppSettings at it. ReceiveMail runs a
 * minimal SMTP dialogue and keeps the DATA part of the message. Submit fills in and sends the
 * form, then waits for its result page, so both servers must be started first. The remaining tests
 * check that bad input is refused and call the mailer's private Decode and BuildSubject through
 * reflection.
 */
using System;
using System.Drawing;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using Xunit;
using ZALRELIN.UI.Main;

namespace GarbeMex.Tests
{
    public class FeedbackTests
    {
        /// <summary>A value as the settings server sends it: XOR with the key, Base64 with '*' for '+', no padding.</summary>
        private static string Encode(string value)
        {
            byte[] key = Encoding.ASCII.GetBytes("erahsrednow");
            // Each byte is XORed with the key byte at its position modulo the key length, so the
            // key repeats over values longer than itself.
            byte[] bytes = Encoding.ASCII.GetBytes(value).Select((b, i) => (byte)(b ^ key[i % key.Length])).ToArray();
            // "+" becomes "*" and the "=" padding is dropped; the last test pins "pw_x" to
            // "FQU*EA".
            return System.Convert.ToBase64String(bytes).Replace('+', '*').TrimEnd('=');
        }

        /// <summary>Points the program's settings at an HTTP reply on 127.0.0.1 that names the SMTP port.</summary>
        private static void ServeSettings(int smtpPort)
        {
            string url = "http://127.0.0.1:" + TestServer.FreePort() + "/";
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add(url);
            listener.Start();
            // BeginGetContext is called once, so this listener answers a single request.
            listener.BeginGetContext(ar =>
            {
                HttpListenerContext context = listener.EndGetContext(ar);
                byte[] reply = Encoding.UTF8.GetBytes(string.Format("<smtpinfo><hostname>{0}</hostname><username>{1}</username><password>{2}</password><port>{3}</port></smtpinfo>",
                    Encode("127.0.0.1"), Encode("feedback@localhost"), Encode("pw_x"), Encode(smtpPort.ToString())));
                context.Response.OutputStream.Write(reply, 0, reply.Length);
                context.Response.Close();
            }, null);
            string ini = Path.Combine(TestHost.NewFolder(), "GarbeMexPro.ini");
            // The settings URL adds interface.php and a query to the listener's prefix; an
            // HttpListener prefix also matches the paths below it, so the request reaches the
            // callback.
            File.WriteAllText(ini, "[General]\r\nSmtpInfoUrl=" + url + "interface.php?m=smtpinfo\r\n");
            AppSettings.Instance = new AppSettings(ini);
        }

        /// <summary>An SMTP sink on 127.0.0.1 that keeps the message it is sent.</summary>
        private static StringBuilder ReceiveMail(int port)
        {
            StringBuilder mail = new StringBuilder();
            // The port is chosen by the caller so the same number can go into the served settings.
            TcpListener listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            new Thread(() =>
            {
                using (TcpClient client = listener.AcceptTcpClient())
                {
                    StreamReader reader = new StreamReader(client.GetStream());
                    StreamWriter writer = new StreamWriter(client.GetStream()) { AutoFlush = true, NewLine = "\r\n" };
                    writer.WriteLine("220 ready");
                    StringBuilder data = null;
                    string line;
                    // Commands are read until QUIT or until the client closes the connection.
                    while ((line = reader.ReadLine()) != null && !line.StartsWith("QUIT"))
                    {
                        if (data == null)
                        {
                            // Outside a message every command gets 250 OK, except DATA, which
                            // starts collecting lines and is answered with 354.
                            data = line.StartsWith("DATA") ? new StringBuilder() : null;
                            writer.WriteLine(data == null ? "250 OK" : "354 go");
                        }
                        else if (line != ".")
                        {
                            // Message lines are appended as they arrive until a line holding only
                            // ".".
                            data.AppendLine(line);
                        }
                        else
                        {
                            // The builder is the one returned to the caller, which reads it after
                            // Submit returns.
                            lock (mail)
                            {
                                mail.Append(data);
                            }
                            data = null;
                            writer.WriteLine("250 queued");
                        }
                    }
                    writer.WriteLine("221 bye");
                }
                listener.Stop();
            }) { IsBackground = true }.Start();
            return mail;
        }

        private static T Find<T>(Form form, string name) where T : Control
        {
            // Searches all descendants by name and takes the first match; it throws if there is
            // none.
            return (T)form.Controls.Find(name, true)[0];
        }

        /// <summary>Fills the form, presses Submit and waits until the named page shows.</summary>
        private static FeedBackForm Submit(string email, string text, string page)
        {
            FeedBackForm form = new FeedBackForm();
            form.Show();
            // the program has one window thread: Mono's WindowsFormsSynchronizationContext posts to the first one made
            typeof(WindowsFormsSynchronizationContext).GetField("invoke_control", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, form);
            Find<TextBox>(form, "txtEmail").Text = email;
            Find<TextBox>(form, "txtContent").Text = text;
            Find<Button>(form, "btnSend").PerformClick();
            // Waits up to 30 seconds for the named page to become visible, then returns the form
            // for further checks.
            Assert.True(TestHost.WaitUntil(() => Find<Control>(form, page).Visible, 30000), page + " did not show");
            return form;
        }

        [Fact]
        public void SubmitMailsTheTextWithTheLogFolderZipped()
        {
            int smtpPort = TestServer.FreePort();
            ServeSettings(smtpPort);
            StringBuilder mail = ReceiveMail(smtpPort);
            string logs = Directory.CreateDirectory(Path.Combine(TestHost.UserDataFolder, "logs")).FullName;
            // The writer stays open with FileShare.ReadWrite during Submit, so the logs are packed
            // while another handle still holds the file.
            using (StreamWriter log = new StreamWriter(new FileStream(Path.Combine(logs, "GarbeMexPro.log"), FileMode.Create, FileAccess.Write, FileShare.ReadWrite)))
            {
                log.Write("still being written");
                log.Flush();
                TestHost.RunSta(() => Submit("user@example.com", "The download stops", "succeedPage").Dispose());
            }
            string text = mail.ToString();
            // The subject joins "T", the email, the product ID, the kind of mail and a label with
            // "#".
            Assert.Contains("Subject: T#user@example.com#" + AppSettings.ProductId + "#client:contact#Contact from product", text);
            Assert.Contains("To: support@mail.example", text);
            Assert.Contains("Content:The download stops; Product Version:", text);
            // Finds the MIME part whose header names Logs.zip, skips its remaining header lines up
            // to the blank line, and captures the following Base64 lines.
            Match zip = Regex.Match(text, "name=\"?Logs\\.zip\"?[^\n]*\n(?:[^\n]+\n)*\n((?:[A-Za-z0-9+/=]+\n)+)");
            Assert.True(zip.Success, "no Logs.zip attached");
            // The captured lines are joined without newlines and decoded into the zip's bytes.
            using (ZipArchive archive = new ZipArchive(new MemoryStream(System.Convert.FromBase64String(zip.Groups[1].Value.Replace("\n", "")))))
            using (StreamReader entry = new StreamReader(archive.GetEntry("GarbeMexPro.log").Open()))
            {
                // The entry holds exactly what was flushed before Submit.
                Assert.Equal("still being written", entry.ReadToEnd());
            }
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void SendingFailsWhenTheSettingsOrTheSmtpServerIsDown(bool settingsUp)
        {
            int smtpPort = TestServer.FreePort();
            // With settingsUp, the settings are served but nothing listens on the SMTP port;
            // otherwise the settings URL points at a port with no listener.
            if (settingsUp)
            {
                ServeSettings(smtpPort);
            }
            else
            {
                string ini = Path.Combine(TestHost.NewFolder(), "GarbeMexPro.ini");
                File.WriteAllText(ini, "[General]\r\nSmtpInfoUrl=http://127.0.0.1:" + TestServer.FreePort() + "/\r\n");
                AppSettings.Instance = new AppSettings(ini);
            }
            TestHost.RunSta(() =>
            {
                using (FeedBackForm form = Submit("user@example.com", "text", "errorPage"))
                {
                    // The error page offers both retry and exit.
                    Assert.True(Find<Button>(form, "btnRetry").Visible && Find<Button>(form, "btnExit").Visible);
                }
            });
        }

        [Fact]
        public void AFailureWhilePackingTheLogsShowsTheErrorPage()
        {
            ServeSettings(TestServer.FreePort());
            string logs = Path.Combine(TestHost.UserDataFolder, "logs");
            string away = logs + "-away";
            // Moving the logs folder aside makes packing fail; finally moves it back.
            if (Directory.Exists(logs))
            {
                Directory.Move(logs, away);
            }
            try
            {
                TestHost.RunSta(() => Submit("user@example.com", "text", "errorPage").Dispose());
            }
            finally
            {
                if (Directory.Exists(away))
                {
                    Directory.Move(away, logs);
                }
            }
        }

        [Theory]
        [InlineData("user.example.com", "text", true)]
        [InlineData("user@example.com", "  ", false)]
        public void BadEmailOrEmptyDescriptionIsRefused(string email, string text, bool pink)
        {
            TestHost.NewSettings();
            TestHost.RunSta(() =>
            {
                using (FeedBackForm form = new FeedBackForm())
                {
                    form.Show();
                    Find<TextBox>(form, "txtEmail").Text = email;
                    Find<TextBox>(form, "txtContent").Text = text;
                    Find<Button>(form, "btnSend").PerformClick();
                    // Refused input leaves the form on its edit page.
                    Assert.True(Find<Control>(form, "editPage").Visible);
                    // The pink background marks an invalid email; with a valid email and a blank
                    // description the email box stays unmarked.
                    Assert.Equal(pink, Find<TextBox>(form, "txtEmail").BackColor == Color.FromArgb(255, 182, 193));
                }
            });
        }

        [Fact]
        public void SettingsValuesAreDecodedAndSubjectNamesTheKind()
        {
            TestHost.NewSettings();
            FeedbackMailer mailer = new FeedbackMailer();
            MethodInfo decode = typeof(FeedbackMailer).GetMethod("Decode", BindingFlags.NonPublic | BindingFlags.Instance);
            Assert.Equal("FQU*EA", Encode("pw_x"));
            // With true as the second argument, Decode returns the plain text from a value made by
            // Encode.
            Assert.Equal("pw_x", decode.Invoke(mailer, new object[] { "FQU*EA", true }));
            MethodInfo subject = typeof(FeedbackMailer).GetMethod("BuildSubject", BindingFlags.NonPublic | BindingFlags.Static);
            Assert.Equal("T#a@b.c#7#client:error#Error from product", subject.Invoke(null, new object[] { "a@b.c", 7, FeedbackMailer.MailCategory.Error }));
            Assert.Equal("T#a@b.c#7#client:tips#Tips from product", subject.Invoke(null, new object[] { "a@b.c", 7, FeedbackMailer.MailCategory.Tips }));
        }
    }
}
