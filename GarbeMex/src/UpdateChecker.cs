/*
 * Fetches an update description over HTTP, parses it into a shared UpdateInfo, and can then
 * download the installer that description names. CheckForUpdates stores a one-shot callback and
 * starts an asynchronous string download from a thread-pool thread. The completion handler either
 * parses the XML into updateInfo or resets it, then reports a failure flag to the callback.
 * DownloadUpdate reads its URLs from that same updateInfo, so before a check has filled it, it
 * returns without downloading. Both operations share one WebClient, which runs only one
 * asynchronous operation at a time.
 */
using System;
using System.IO;
using System.Xml;
using System.Net;
using System.Text;
using System.Diagnostics;
using System.Threading;
using System.ComponentModel;
using System.Text.RegularExpressions;
using Syromex.LiveUpdate;

public class UpdateChecker
{
	private WebClient webClient;

	private UpdateChecker.UpdateCheckCallback callback;

	internal UpdateInfo updateInfo;

	private string fileName;

	public UpdateChecker()
	{
		this.updateInfo = new UpdateInfo();
		this.webClient = new WebClient();
	}

	public void CancelDownload()
	{
		if (this.webClient != null)
		{
			this.webClient.CancelAsync();
		}
	}

	public UpdateInfo GetUpdateInfo()
	{
		return this.updateInfo;
	}

	public string GetFileName()
	{
		return this.fileName;
	}

	public void CheckForUpdates(string url, UpdateChecker.UpdateCheckCallback onChecked)
	{
		UpdateChecker.CheckRequest request = new UpdateChecker.CheckRequest();
		request.Owner = this;
		this.callback = onChecked;
		request.TargetUri = new Uri(url);
		this.webClient.Encoding = Encoding.GetEncoding("UTF-8");
		// Removing the handler before adding it keeps exactly one subscription when
		// CheckForUpdates is called repeatedly, so each completion runs the handler once.
		this.webClient.DownloadStringCompleted -= this.WebClient_DownloadStringCompleted;
		this.webClient.DownloadStringCompleted += this.WebClient_DownloadStringCompleted;
		// CheckRequest carries the URI and this checker onto a thread-pool thread that starts
		// DownloadStringAsync; this method returns before any network work begins.
		ThreadPool.QueueUserWorkItem(new WaitCallback(request.StartStringDownload));
	}

	private void WebClient_DownloadStringCompleted(object sender, DownloadStringCompletedEventArgs e)
	{
		bool failed = false;
		// An error, a cancellation, or a client that still reports itself busy all count as
		// failure, and updateInfo is then cleared so callers see no leftover URLs.
		if (e.Error != null || e.Cancelled || this.webClient.IsBusy)
		{
			failed = true;
		}
		if (failed)
		{
			this.updateInfo.Reset();
		}
		else
		{
			failed = !this.ParseUpdateXml(e.Result);
		}
		if (this.callback != null)
		{
			// Called with a null sender and then cleared, so it fires at most once per check.
			this.callback(null, failed, this.updateInfo);
			this.callback = null;
		}
	}

	private bool ParseUpdateXml(string xml)
	{
		XmlDocument xmlDocument = new XmlDocument();
		// A null resolver stops the parser from fetching any external DTD or entity the document
		// refers to.
		xmlDocument.XmlResolver = null;
		try
		{
			// Removes only the first character, and only when it is not '<', such as a byte-order
			// mark before the root element; any further leading characters remain.
			xml = Regex.Replace(xml, "^[^<]", "");
			using (StringReader stringReader = new StringReader(xml))
			{
				xmlDocument.Load(stringReader);
				XmlNode rootNode = xmlDocument.DocumentElement;
				this.updateInfo.LoadFromXml(rootNode);
			}
		}
		catch (XmlException ex)
		{
			// Only XmlException is caught. Returning false makes the completion handler report
			// failure, while updateInfo keeps whatever it held before.
			Trace.WriteLine("Get LiveUpdate Error:" + ex.Message);
			Trace.WriteLine("The LiveUpdate Xml:" + xml);
			return false;
		}
		return true;
	}

	public void DownloadUpdate(DownloadProgressChangedEventHandler progressChangedHandler, AsyncCompletedEventHandler completedHandler)
	{
		Uri uri;
		// The full-version URL is preferred and the trial URL is the fallback; with neither set,
		// the method returns without downloading or attaching any handler.
		if (!string.IsNullOrEmpty(this.updateInfo.GetExeUrl()))
		{
			uri = new Uri(this.updateInfo.GetExeUrl());
		}
		else if (!string.IsNullOrEmpty(this.updateInfo.GetExeTrialUrl()))
		{
			uri = new Uri(this.updateInfo.GetExeTrialUrl());
		}
		else
		{
			return;
		}
		string tempPath = Path.GetTempPath();
		if (uri.Segments.Length > 0)
		{
			// The last URI segment, unescaped, becomes the file name: a path ending in
			// /dl/Setup%20v2.exe gives "Setup v2.exe".
			this.fileName = Uri.UnescapeDataString(uri.Segments[uri.Segments.Length - 1]).TrimEnd(new char[]
			{
				'/'
			});
		}
		// An empty name, or one containing characters not allowed in file names, is replaced by a
		// fixed name before being placed in the temp folder.
		if (string.IsNullOrEmpty(this.fileName) || this.fileName.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0)
		{
			this.fileName = "GarbeMexPro_Update.exe";
		}
		this.fileName = Path.Combine(tempPath, this.fileName);
		// Any earlier file at the target path is deleted first, so the download writes a fresh
		// file.
		if (File.Exists(this.fileName))
		{
			File.Delete(this.fileName);
		}
		this.webClient.DownloadProgressChanged += progressChangedHandler;
		this.webClient.DownloadFileCompleted += completedHandler;
		this.webClient.DownloadFileAsync(uri, this.fileName);
	}

	public delegate void UpdateCheckCallback(object sender, bool failed, UpdateInfo updateInfo);

	/// <summary>
	/// Carries the target URI and the owning checker into the thread-pool callback.
	/// </summary>
	private sealed class CheckRequest
	{
		public Uri TargetUri;

		public UpdateChecker Owner;

		public void StartStringDownload(object state)
		{
			this.Owner.webClient.DownloadStringAsync(this.TargetUri);
		}
	}
}
