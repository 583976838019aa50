namespace GarbeMex.Register
{
    using WUL.Ctrls;
    using WUL.Localization;

    partial class SupportSitesForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private GLabel lblSiteCount;
        private GLabel lblTitle;
        private GImage imgLine1;
        private GFlowLayoutPanel pnlSites;
        private GLabel lblPopular;
        private GImage imgLine2;
        private GImage imgOtherSites;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.lblSiteCount = new WUL.Ctrls.GLabel();
            this.lblTitle = new WUL.Ctrls.GLabel();
            this.imgLine1 = new WUL.Ctrls.GImage();
            this.pnlSites = new WUL.Ctrls.GFlowLayoutPanel();
            this.lblPopular = new WUL.Ctrls.GLabel();
            this.imgLine2 = new WUL.Ctrls.GImage();
            this.imgOtherSites = new WUL.Ctrls.GImage();
            ((System.ComponentModel.ISupportInitialize)(this.imgLine1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.imgLine2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.imgOtherSites)).BeginInit();
            this.SuspendLayout();
            // 
            // lblSiteCount
            // 
            this.lblSiteCount.AutoSize = true;
            this.lblSiteCount.Font = new System.Drawing.Font("Tahoma", 20F);
            this.lblSiteCount.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(163)))), ((int)(((byte)(195)))));
            this.lblSiteCount.Location = new System.Drawing.Point(245, 12);
            this.lblSiteCount.Name = "lblSiteCount";
            this.lblSiteCount.Size = new System.Drawing.Size(118, 33);
            this.lblSiteCount.Text = "10,000+";
            // 
            // lblTitle
            // 
            this.lblTitle.AutoSize = true;
            this.lblTitle.Font = new System.Drawing.Font("Tahoma", 20F);
            this.lblTitle.Location = new System.Drawing.Point(363, 12);
            this.lblTitle.Name = "lblTitle";
            this.lblTitle.Size = new System.Drawing.Size(196, 33);
            this.lblTitle.Text = "sites supported";
            // 
            // imgLine1
            // 
            this.imgLine1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.imgLine1.Location = new System.Drawing.Point(12, 57);
            this.imgLine1.Name = "imgLine1";
            this.imgLine1.Size = new System.Drawing.Size(783, 1);
            this.imgLine1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.imgLine1.SkinName = "ImgLine";            
            // 
            // pnlSites
            // 
            this.pnlSites.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.pnlSites.Location = new System.Drawing.Point(27, 94);
            this.pnlSites.Name = "pnlSites";            
            this.pnlSites.ScrollBars = WUL.Ctrls.GScrollBars.None;
            this.pnlSites.Size = new System.Drawing.Size(754, 259);
            this.pnlSites.TabStop = true;            
            // 
            // lblPopular
            // 
            this.lblPopular.AutoSize = true;
            this.lblPopular.Font = new System.Drawing.Font("Tahoma", 14F);
            this.lblPopular.Location = new System.Drawing.Point(24, 65);
            this.lblPopular.Name = "lblPopular";
            this.lblPopular.Size = new System.Drawing.Size(118, 23);
            this.lblPopular.TabIndex = 1;
            this.lblPopular.Text = "Most Popular";
            // 
            // imgLine2
            // 
            this.imgLine2.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.imgLine2.Location = new System.Drawing.Point(12, 371);
            this.imgLine2.Name = "imgLine2";
            this.imgLine2.Size = new System.Drawing.Size(783, 1);
            this.imgLine2.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.imgLine2.SkinName = "ImgLine";
            this.imgLine2.TabIndex = 2;            
            // 
            // imgOtherSites
            // 
            this.imgOtherSites.Location = new System.Drawing.Point(28, 385);
            this.imgOtherSites.Name = "imgOtherSites";
            this.imgOtherSites.Size = new System.Drawing.Size(750, 67);
            this.imgOtherSites.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.imgOtherSites.SkinName = "SupportSiteOther";            
            // 
            // SupportSitesForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(808, 477);
            this.GControls.Add(this.lblSiteCount);
            this.GControls.Add(this.lblTitle);
            this.GControls.Add(this.imgLine1);            
            this.GControls.Add(this.pnlSites);
            this.GControls.Add(this.lblPopular);
            this.GControls.Add(this.imgLine2);
            this.GControls.Add(this.imgOtherSites);
            this.Name = "SupportSitesForm";
            this.Text = "Supported Sites";
            ((System.ComponentModel.ISupportInitialize)(this.imgLine1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.imgLine2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.imgOtherSites)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion
    }
}
