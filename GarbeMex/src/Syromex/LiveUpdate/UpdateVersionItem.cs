/*
 * Holds one version entry from the update feed: ReadFromXml scans an item node's children, takes
 * the inner text of Version and Text, and ignores any other children; absent ones stay null.
 */
using System;
using System.Xml;

namespace Syromex.LiveUpdate
{
	public class UpdateVersionItem
	{
		private string version;

		private string text;

		public string Version
		{
			get
			{
				return this.version;
			}
		}

		public string Text
		{
			get
			{
				return this.text;
			}
		}

		public void ReadFromXml(XmlNode itemNode)
		{
			foreach (XmlNode xmlNode in itemNode.ChildNodes)
			{
				string name;
				if ((name = xmlNode.Name) != null)
				{
					if (!(name == "Version"))
					{
						if (name == "Text")
						{
							this.text = xmlNode.InnerText;
						}
					}
					else
					{
						this.version = xmlNode.InnerText;
					}
				}
			}
		}
	}
}
