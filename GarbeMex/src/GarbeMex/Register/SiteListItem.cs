/*
 * A list row that shows a skinned logo, a bold site name and an underlined link. The
 * three-argument constructor fills these in and wires the link so it turns red on hover, returns
 * to the row's ForeColor on leave, and opens its own text as a URL on click.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using WUL.Ctrls;
using WUL.Localization;

namespace GarbeMex.Register
{
	public class SiteListItem : GCustomListViewItem
	{
		private IContainer components;

		private GImage imgLogo;

		private GLabel lblSiteName;

		private GLabel lblSiteLink;

		protected override void Dispose(bool disposing)
		{
			if (disposing && this.components != null)
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.imgLogo = new GImage();
			this.lblSiteName = new GLabel();
			this.lblSiteLink = new GLabel();
			((ISupportInitialize)this.imgLogo).BeginInit();
			base.SuspendLayout();
			this.imgLogo.Location = new Point(3, 3);
			this.imgLogo.Name = "imgLogo";
			this.imgLogo.Size = new Size(46, 46);
			this.imgLogo.SizeMode = PictureBoxSizeMode.CenterImage;
			this.lblSiteName.AutoSize = true;
			this.lblSiteName.Font = new Font("Tahoma", 9f, FontStyle.Bold);
			this.lblSiteName.ForeColor = Color.FromArgb(0, 163, 195);
			this.lblSiteName.Location = new Point(55, 12);
			this.lblSiteName.Name = "lblSiteName";
			this.lblSiteName.Size = new Size(60, 14);
			this.lblSiteName.Text = "YouTube";
			this.lblSiteLink.AutoSize = true;
			this.lblSiteLink.Cursor = Cursors.Hand;
			this.lblSiteLink.Font = new Font("Tahoma", 9f, FontStyle.Underline);
			this.lblSiteLink.Location = new Point(55, 32);
			this.lblSiteLink.Name = "lblSiteLink";
			this.lblSiteLink.Size = new Size(114, 14);
			this.lblSiteLink.TabStop = true;
			this.lblSiteLink.Text = "www.youtube.com";
			base.AutoScaleDimensions = new SizeF(96f, 96f);
			base.AutoScaleMode = AutoScaleMode.Dpi;
			this.Font = new Font("Tahoma", 9f);
			this.ForeColor = Color.FromArgb(59, 59, 59);
			base.GControls.Add(this.imgLogo);
			base.GControls.Add(this.lblSiteName);
			base.GControls.Add(this.lblSiteLink);
			base.Name = "SiteListItem";
			base.Size = new Size(182, 59);
			((ISupportInitialize)this.imgLogo).EndInit();
			base.ResumeLayout(false);
			base.PerformLayout();
		}

		public SiteListItem()
		{
			this.InitializeComponent();
			AppHelpers.SetChildFormColor(this);
		}

		/// <summary>
		/// The parameterless constructor leaves the placeholder texts and attaches no link
		/// handlers, so only this overload gives a working link.
		/// </summary>
		public SiteListItem(string skinName, string siteName, string siteLink) : this()
		{
			this.imgLogo.SkinName = skinName;
			this.lblSiteName.Text = siteName;
			this.lblSiteLink.Text = siteLink;
			this.lblSiteLink.MouseEnter += new EventHandler(this.lblSiteLink_MouseEnter);
			this.lblSiteLink.MouseLeave += new EventHandler(this.lblSiteLink_MouseLeave);
			this.lblSiteLink.Click += new EventHandler(this.lblSiteLink_Click);
		}

		private void lblSiteLink_MouseEnter(object sender, EventArgs e)
		{
			this.lblSiteLink.ForeColor = Color.Red;
		}

		private void lblSiteLink_MouseLeave(object sender, EventArgs e)
		{
			// Restores the row's ForeColor (59,59,59) rather than a saved label color.
			this.lblSiteLink.ForeColor = this.ForeColor;
		}

		private void lblSiteLink_Click(object sender, EventArgs e)
		{
			// The displayed text is the address opened, so siteLink must be a usable URL.
			AppHelpers.OpenUrl(this.lblSiteLink.Text, false);
		}
	}
}
