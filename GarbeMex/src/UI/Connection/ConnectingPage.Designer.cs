using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

using WUL.Ctrls;

namespace UI.Connection
{
	public partial class ConnectingPage
	{
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.imgConnecting = new WUL.Ctrls.GImage();
            this.lblState = new WUL.Ctrls.GLabel();
            this.imgScan = new WUL.Ctrls.GImage();
            this.pbProgress = new WUL.Ctrls.GProgressBar();
            this.lklabNotPhone = new WUL.Ctrls.GLinkLabel();
            this.pnlBk = new WUL.Ctrls.GPanel();
            this.gImage1 = new WUL.Ctrls.GImage();
            this.gImage2 = new WUL.Ctrls.GImage();
            this.btnCancel = new WUL.Ctrls.GButton();
            ((System.ComponentModel.ISupportInitialize)(this.imgConnecting)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.imgScan)).BeginInit();
            this.pnlBk.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.gImage1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gImage2)).BeginInit();
            this.SuspendLayout();
            // 
            // imgConnecting
            // 
            this.imgConnecting.Location = new System.Drawing.Point(143, 25);
            this.imgConnecting.Name = "imgConnecting";
            this.imgConnecting.Size = new System.Drawing.Size(131, 277);
            this.imgConnecting.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.imgConnecting.SkinName = "imgConnecting1";
            this.imgConnecting.TabIndex = 6;
            // 
            // lblState
            // 
            this.lblState.AutoEllipsis = true;
            this.lblState.AutoHeight = true;
            this.lblState.Font = new System.Drawing.Font("Tahoma", 10F);
            this.lblState.Location = new System.Drawing.Point(215, 323);
            this.lblState.Name = "lblState";
            this.lblState.Size = new System.Drawing.Size(518, 17);
            this.lblState.TabIndex = 5;
            this.lblState.Text = "Connecting...";
            this.lblState.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
            // 
            // imgScan
            // 
            this.imgScan.Location = new System.Drawing.Point(143, 352);
            this.imgScan.Name = "imgScan";
            this.imgScan.Size = new System.Drawing.Size(674, 6);
            this.imgScan.SkinName = "scanDevice";
            this.imgScan.TabIndex = 4;
            // 
            // pbProgress
            // 
            this.pbProgress.Location = new System.Drawing.Point(143, 352);
            this.pbProgress.Name = "pbProgress";
            this.pbProgress.NewStyle = true;
            this.pbProgress.ShowPercent = false;
            this.pbProgress.Size = new System.Drawing.Size(674, 6);
            this.pbProgress.Step = 1;
            this.pbProgress.TabIndex = 8;
            this.pbProgress.TabStop = false;
            // 
            // lklabNotPhone
            // 
            this.lklabNotPhone.AutoHeight = true;
            this.lklabNotPhone.LinkColor = System.Drawing.Color.FromArgb(((int)(((byte)(8)))), ((int)(((byte)(129)))), ((int)(((byte)(202)))));
            this.lklabNotPhone.Location = new System.Drawing.Point(143, 367);
            this.lklabNotPhone.Name = "lklabNotPhone";
            this.lklabNotPhone.Size = new System.Drawing.Size(674, 16);
            this.lklabNotPhone.TabIndex = 17;
            this.lklabNotPhone.TabStop = true;
            this.lklabNotPhone.Text = "Report wrong devices";
            this.lklabNotPhone.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.lklabNotPhone.Visible = false;
            this.lklabNotPhone.LinkClicked += new WUL.Ctrls.GLinkLabelLinkClickedEventHandler(this.lklabNotPhone_LinkClicked);
            // 
            // pnlBk
            // 
            this.pnlBk.GControls.Add(this.pbProgress);
            this.pnlBk.GControls.Add(this.imgConnecting);
            this.pnlBk.GControls.Add(this.imgScan);
            this.pnlBk.GControls.Add(this.lklabNotPhone);
            this.pnlBk.GControls.Add(this.lblState);
            this.pnlBk.GControls.Add(this.gImage1);
            this.pnlBk.GControls.Add(this.gImage2);
            this.pnlBk.GControls.Add(this.btnCancel);
            this.pnlBk.Location = new System.Drawing.Point(0, 69);
            this.pnlBk.Name = "pnlBk";
            this.pnlBk.Size = new System.Drawing.Size(961, 408);
            // 
            // gImage1
            // 
            this.gImage1.Location = new System.Drawing.Point(436, 67);
            this.gImage1.Name = "gImage1";
            this.gImage1.Size = new System.Drawing.Size(369, 193);
            this.gImage1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.gImage1.SkinName = "imgConnecting2";
            this.gImage1.TabIndex = 18;
            // 
            // gImage2
            // 
            this.gImage2.Location = new System.Drawing.Point(316, 153);
            this.gImage2.Name = "gImage2";
            this.gImage2.Size = new System.Drawing.Size(120, 20);
            this.gImage2.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.gImage2.SkinName = "imgConnectAnimate";
            this.gImage2.TabIndex = 19;
            // 
            // btnCancel
            // 
            this.btnCancel.Location = new System.Drawing.Point(872, 375);
            this.btnCancel.MinimumSize = new System.Drawing.Size(86, 23);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(86, 30);
            this.btnCancel.TabIndex = 20;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.Visible = false;
            // 
            // ConnectingPage
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.BackgroundSkin = "DeviceInfoBkg";
            this.GControls.Add(this.pnlBk);
            this.Name = "ConnectingPage";
            this.Size = new System.Drawing.Size(976, 547);
            this.SizeChanged += new System.EventHandler(this.ConnectingPage_SizeChanged);
            this.VisibleChanged += new System.EventHandler(this.ConnectingPage_VisibleChanged);
            ((System.ComponentModel.ISupportInitialize)(this.imgConnecting)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.imgScan)).EndInit();
            this.pnlBk.ResumeLayout(false);
            this.pnlBk.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.gImage1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gImage2)).EndInit();
            this.ResumeLayout(false);

		}

		#endregion
	}
}
