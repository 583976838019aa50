/*
 * Shows a modal dialog that asks for a URL and a title and hands both back to the caller.
 * PromptSite creates the form, shows it and copies both text boxes out before the form is
 * disposed. The OK button keeps the dialog open until the URL text passes a pattern check. Cancel
 * or Escape closes it without any check.
 */
using System;
using System.ComponentModel;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using WUL.Ctrls;
using WUL.Localization;

namespace GarbeMex.Online
{
    /// <summary>
    /// Favortie界面URL添加窗体
    /// </summary>
    public class AddUrlForm : BaseForm
    {
        #region Class Vars

        private IContainer components;
        private GButton btnOK;
        private GButton btnCancel;
        private GLabel lblEnterUrl;
        private GLabel lblEnterTitle;
        private GTextBox txtUrl;
        private GTextBox txtTitle;

        #endregion

        #region Static methods

        /// <summary>
        /// The texts are read whether or not OK was chosen, so callers must look at the returned
        /// flag, which is true only for DialogResult.OK.
        /// </summary>
        public static bool PromptSite(IWin32Window owner, out string url, out string title)
        {
            using (var addUrlForm = new AddUrlForm())
            {
                var result = addUrlForm.ShowDialog(owner) == DialogResult.OK;

                url = addUrlForm.txtUrl.Text;
                title = addUrlForm.txtTitle.Text;

                return result;
            }
        }

        #endregion

        #region Overwrite methods

        protected override void ApplyLayout()
        {
            base.ApplyLayout();

            AppHelpers.SetObjectHorizontalAlignment(btnCancel, HorizontalAlignment.Right, 12, false);
            AppHelpers.SetObjectHorizontalAlignment(btnOK, HorizontalAlignment.Right, 10, false);
            AppHelpers.SetObjectsHorizontalGap(btnOK, btnCancel, 10, false);
        }

        #endregion

        /// <summary>
        /// Add New UrlForm
        /// </summary>
        public AddUrlForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 正则表达式检测url
        /// </summary>
        /// <param name="url"></param>
        /// <returns></returns>
        private bool CheckUrl(string url)
        {
            // The pattern is not anchored, so any part of the text shaped like name.name counts:
            // "see example.com" passes, while "hello" fails.
            const string strReg = @"((http|https)://)?([\w-]+\.)+[\w-]+(/[\w- ./?%&=]*)?";
            return Regex.IsMatch(url, strReg);
        }

        #region 事件

        private void btnOK_Click(object sender, EventArgs e)
        {
            if (!CheckUrl(txtUrl.Text))
            {
                MsgBox.ShowInformation(ML.GetText("INF_InputUrl", "Please enter a right URL!"));
                // btnOK carries DialogResult.OK, so resetting to None here keeps the dialog open
                // after a failed check.
                DialogResult = DialogResult.None;
                txtUrl.Focus();
            }
        }

        #endregion

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }
        private void InitializeComponent()
        {
            this.btnOK = new GButton();
            this.btnCancel = new GButton();
            this.lblEnterUrl = new GLabel();
            this.lblEnterTitle = new GLabel();
            this.txtUrl = new GTextBox();
            this.txtTitle = new GTextBox();

            this.SuspendLayout();

            this.btnOK.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.btnOK.BackColor = System.Drawing.Color.Transparent;
            this.btnOK.BackgroundSkin = "BlueButton";
            this.btnOK.DialogResult = DialogResult.OK;
            this.btnOK.Location = new System.Drawing.Point(262, 161);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(90, 30);
            this.btnOK.TabIndex = 2;
            this.btnOK.Text = "OK";
            this.btnOK.Click += new EventHandler(this.btnOK_Click);

            this.btnCancel.Anchor = (AnchorStyles.Bottom | AnchorStyles.Right);
            this.btnCancel.BackColor = System.Drawing.Color.Transparent;
            this.btnCancel.DialogResult = DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(362, 161);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(90, 30);
            this.btnCancel.TabIndex = 3;
            this.btnCancel.Text = "Cancel";

            this.lblEnterUrl.AutoSize = true;
            this.lblEnterUrl.Location = new System.Drawing.Point(9, 12);
            this.lblEnterUrl.Name = "lblEnterUrl";
            this.lblEnterUrl.Size = new System.Drawing.Size(86, 16);
            this.lblEnterUrl.Text = "Enter the URL";

            this.lblEnterTitle.AutoSize = true;
            this.lblEnterTitle.Location = new System.Drawing.Point(9, 98);
            this.lblEnterTitle.Name = "lblEnterTitle";
            this.lblEnterTitle.Size = new System.Drawing.Size(74, 16);
            this.lblEnterTitle.TabIndex = 4;
            this.lblEnterTitle.Text = "Enter a title";

            this.txtUrl.Anchor = ((AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right);
            this.txtUrl.AutoSize = false;
            this.txtUrl.Location = new System.Drawing.Point(12, 34);
            this.txtUrl.Multiline = true;
            this.txtUrl.Name = "txtUrl";
            this.txtUrl.Size = new System.Drawing.Size(440, 52);
            this.txtUrl.TabStop = true;

            this.txtTitle.Anchor = ((AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right);
            this.txtTitle.AutoSize = false;
            this.txtTitle.Location = new System.Drawing.Point(12, 120);
            this.txtTitle.Name = "txtTitle";
            this.txtTitle.Size = new System.Drawing.Size(440, 26);
            this.txtTitle.TabIndex = 1;
            this.txtTitle.TabStop = true;

            // AddUrlForm
            this.AcceptButton = this.btnOK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(464, 203);
            this.GControls.Add(this.btnOK);
            this.GControls.Add(this.btnCancel);
            this.GControls.Add(this.lblEnterUrl);
            this.GControls.Add(this.lblEnterTitle);
            this.GControls.Add(this.txtUrl);
            this.GControls.Add(this.txtTitle);

            this.Name = "AddUrlForm";
            this.Text = "Add New";

            this.ResumeLayout(false);
        }
    }
}
