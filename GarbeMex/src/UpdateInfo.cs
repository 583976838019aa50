/*
 * Holds what the update feed reports: installer, trial and purchase URLs, a registration code, a
 * confirmation text and a list of version entries. UpdateChecker fills it by passing the feed's
 * root element to LoadFromXml, or clears it with Reset after a failed request. Other code then
 * reads the getters, and BuildWhatsNewHtml turns the version list into an HTML fragment with
 * localized headings.
 */
using System;
using System.Xml;
using System.Text;
using WUL.Localization;
using Syromex.LiveUpdate;

public class UpdateInfo
{
	private UpdateVersionList versionList;

	private string exeUrl;

	private string exeTrialUrl;

	private string buyUrl;

	private string regkeyCode;

	private string confirmText;

	private string latestVersion;

	public UpdateInfo()
	{
		this.versionList = new UpdateVersionList();
	}

	public string GetExeUrl()
	{
		return this.exeUrl;
	}

	public string GetExeTrialUrl()
	{
		return this.exeTrialUrl;
	}

	public string GetBuyUrl()
	{
		return this.buyUrl;
	}

	public string GetRegkeyCode()
	{
		return this.regkeyCode;
	}

	public string GetConfirmText()
	{
		return this.confirmText;
	}

	public UpdateVersionList GetVersionItems()
	{
		return this.versionList;
	}

	public string GetLatestVersion()
	{
		// The first entry in feed order counts as the latest, with no version comparison; the
		// value is also kept in latestVersion. An empty list yields an empty string.
		if (this.versionList.Count > 0)
		{
			this.latestVersion = this.versionList[0].Version;
			return this.latestVersion;
		}
		return string.Empty;
	}

	public string BuildWhatsNewHtml()
	{
		StringBuilder stringBuilder = new StringBuilder();
		stringBuilder.AppendLine("<style>h1,h2,h3,h4,h5,li,tr,td,div,p,b,i,font {font-family:'Tahoma'}</style>");
		// More than one entry selects the plural heading text.
		if (this.versionList.Count > 1)
		{
			stringBuilder.Append(ML.GetText("INF_Multi_version", "Found new versions, What's new:"));
		}
		else
		{
			stringBuilder.Append(ML.GetText("INF_OneVersion", "Found new version, What's new:"));
		}
		stringBuilder.AppendLine("<h4 style='margin:0 0 5px 0;padding:0;font-size:14px;font-weight:normal'>");
		stringBuilder.AppendLine(string.Empty);
		stringBuilder.Append("</h4>");
		foreach (UpdateVersionItem updateVersionItem in this.versionList)
		{
			// Each entry's text is split on '\n' and every piece, including empty ones, becomes
			// one list item, so "Fix A\nFix B" gives two <li> elements.
			string[] lines = updateVersionItem.Text.Split(new char[]
			{
				'\n'
			});
			stringBuilder.AppendLine(string.Format("<h5 style='margin:3px 0 3px 0;padding:0;font-weight:bold;font-size:15px'>{0:s} {1:s}:</h5>", ML.GetText("INF_UpdateVersion", "Version"), updateVersionItem.Version));
			stringBuilder.AppendLine("<ul style='margin: 0 0 0 18px'>");
			for (int i = 0; i < lines.Length; i++)
			{
				string line = lines[i];
				stringBuilder.AppendLine(string.Format("<li style='font-size:13px'>{0:s}</li>", line));
			}
			stringBuilder.AppendLine("</ul>");
		}
		return stringBuilder.ToString();
	}

	public void LoadFromXml(XmlNode rootNode)
	{
		if (rootNode != null)
		{
			XmlNode whatsNewNode = null;
			XmlNode buyWhatsNewNode = null;
			foreach (XmlNode childNode in rootNode.ChildNodes)
			{
				// Element names are matched exactly and case-sensitively. Unknown children are
				// ignored, and a repeated name keeps its last value.
				switch (childNode.Name)
				{
				case "ExeUrl":
					this.exeUrl = childNode.InnerText;
					break;
				case "ExeTrialUrl":
					this.exeTrialUrl = childNode.InnerText;
					break;
				case "BuyUrl":
					this.buyUrl = childNode.InnerText;
					break;
				case "RegkeyCode":
					this.regkeyCode = childNode.InnerText;
					break;
				case "Confirm":
					this.confirmText = childNode.InnerText;
					break;
				case "WhatNews":
					whatsNewNode = childNode;
					break;
				case "BuyWhatNews":
					buyWhatsNewNode = childNode;
					break;
				}
			}
			// Only the list is cleared before loading; the URL and text fields are only
			// overwritten by elements present in the new feed. BuyWhatNews entries are used only
			// when WhatNews is absent or has no element children.
			this.versionList.Clear();
			if (this.LoadVersionItems(whatsNewNode) == 0)
			{
				this.LoadVersionItems(buyWhatsNewNode);
			}
		}
	}

	private int LoadVersionItems(XmlNode parentNode)
	{
		if (parentNode == null)
		{
			return 0;
		}
		int count = 0;
		foreach (XmlNode xmlNode in parentNode.ChildNodes)
		{
			// Only element children become entries, so whitespace text and comments between items
			// are skipped. The new item is read back through index count, which matches its
			// position because the list is empty when this method starts.
			if (xmlNode.NodeType == XmlNodeType.Element)
			{
				UpdateVersionItem updateVersionItem = new UpdateVersionItem();
				this.versionList.Add(updateVersionItem);
				this.versionList[count].ReadFromXml(xmlNode);
				count++;
			}
		}
		return count;
	}

	public void Reset()
	{
		this.exeUrl = string.Empty;
		this.exeTrialUrl = string.Empty;
		this.buyUrl = string.Empty;
		this.regkeyCode = string.Empty;
		this.confirmText = string.Empty;
		this.versionList.Clear();
	}
}
