/*
 * Runs a modal dialog that registers the product from a licensed e-mail and a registration code.
 * btnRegister_Click checks the input locally, then hands the pair to EmailDefaults.smethod_31. If
 * that accepts it, the form subscribes OnClientCheck through LicenseService.c, starts a check with
 * LicenseService.b and arms a two-second timer. Whichever comes first, the check callback or the
 * timer tick, ends in CompleteRegistration. The registedHanded flag makes sure
 * CompleteRegistration runs at most once. CompleteRegistration sets DialogResult to OK, which is
 * what makes ShowRegisterDialog return true.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows.Forms;
using ZALRELIN.Common;
using WUL.Ctrls;
using WUL.Localization;

namespace GarbeMex.Register
{
	public class RegisterForm : BaseForm
	{
		/// <summary>
		/// Set only by CompleteRegistration and never reset. Both callers test it first, so a late
		/// callback after the timer has fired does not register a second time.
		/// </summary>
		private bool registedHanded;

		private IContainer components;

		private GLabel lblEmail;

		private GLabel lblRegisterCode;

		private GTextBox txtEmail;

		private GTextBox txtCode;

		private GLabel lbNote;

		private GLabel lblEmailTip;

		private GButton btnBuy;

		private GButton btnRegister;

		private GButton btnTrial;

		private GImage imgLogo;

		private GLinkLabel lblHelp;

		private Timer tmrRegCheckMonitor;

		/// <summary>
		/// Returns true only when CompleteRegistration has set DialogResult to OK. Closing with the
		/// trial or close button gives Cancel, which returns false.
		/// </summary>
		public static bool ShowRegisterDialog(IWin32Window owner)
		{
			using (RegisterForm registerForm = new RegisterForm())
			{
				return registerForm.ShowDialog(owner) == DialogResult.OK;
			}
		}

		public RegisterForm()
		{
			InitializeComponent();
		}

		private void RegisterForm_Load(object sender, EventArgs e)
		{
			// Register starts disabled; txtCode_TextChanged enables it once both boxes hold text.
			GButton gButton = btnRegister;
			btnRegister.Enabled = (gButton.Enabled = false);
			// When smethod_3 returns true, the form shows the stored e-mail and code read-only. It
			// hides Register and Buy and leaves only the Close button.
			if (EmailDefaults.smethod_3())
			{
				txtEmail.Enabled = false;
				txtCode.Enabled = false;
				txtEmail.Text = EmailDefaults.GetCurrentUserEmail();
				txtCode.Text = EmailDefaults.GetRegCode();
				btnTrial.Text = ML.GetText("INF_Close", "Close");
				GButton gButton2 = btnRegister;
				btnBuy.Visible = (gButton2.Visible = false);
			}
		}

		protected override void ApplyLayout()
		{
			// Text boxes start 6 DPI-scaled pixels right of the wider label. With the designer
			// sizes, 12+103=115 against 12+120=132, so the code label sets the edge.
			int labelsRight = Math.Max(lblEmail.Left + lblEmail.Width, lblRegisterCode.Left + lblRegisterCode.Width);
			AutoAdjustLine(txtEmail, labelsRight + AppHelpers.DPI(6), true);
			lblEmailTip.Left = txtEmail.Left;
			txtCode.Left = txtEmail.Left;
			txtCode.Width = txtEmail.Width;
			AppHelpers.SetObjectHorizontalAlignment(btnRegister, HorizontalAlignment.Left, 12, false);
			AppHelpers.CenterVertical(lblHelp, btnRegister, 6, false);
			AppHelpers.SetObjectHorizontalAlignment(btnTrial, HorizontalAlignment.Right, 6, true);
			AppHelpers.SetObjectHorizontalAlignment(btnBuy, HorizontalAlignment.Right, 6, true);
			AppHelpers.SetObjectsHorizontalGap(btnBuy, btnTrial, 6, false);
			AppHelpers.NarrowBefore(lblHelp, btnBuy, 6);
		}

		private void btnRegister_Click(object sender, EventArgs e)
		{
			// Checks only that an '@' is present. On failure it shows the inline tip rather than a
			// message box.
			if (!txtEmail.Text.Contains("@"))
			{
				lblEmailTip.Visible = true;
				txtEmail.Focus();
			}
			else if (string.IsNullOrEmpty(txtCode.Text.Trim()))
			{
				MsgBox.ShowError(ML.GetText("INF_KeycodeEmpty", "Keycode can not be empty"));
				txtCode.Focus();
			}
			else
			{
				lblEmailTip.Visible = false;
				string text = txtEmail.Text.Trim();
				string text2 = txtCode.Text.Trim();
				// The second argument is always string.Empty here.
				if (EmailDefaults.smethod_31(text, string.Empty, text2))
				{
					LicenseService.c(new CheckCallback(OnClientCheck));
					string text3 = AppHelpers.smethod_55();
					LicenseService.b(EmailDefaults.GetCurrentUserEmail(), text3, RegisterMode.Activate);
					// Arms the two-second fallback in case OnClientCheck never fires.
					tmrRegCheckMonitor.Enabled = true;
					Logger.Write("btnRegister_Click WSProductReg.DoRegistration Return True", LogLevel.Info);
				}
				else
				{
					MsgBox.ShowError(ML.GetText("INF_Register_Failed", "Invalid licensed e-mail or registration code! Both the licensed e-mail and registration code are case-sensitive, please check your registration information or make sure your registration code matches the current version."));
					txtCode.Focus();
					txtCode.SelectAll();
				}
			}
		}

		/// <summary>
		/// Can be called off the UI thread, so it unsubscribes itself and marshals the result to
		/// the UI thread through SafeBeginInvoke.
		/// </summary>
		private void OnClientCheck(ClientCheckStatus status, string message)
		{
			LicenseService.b(new CheckCallback(OnClientCheck));
			SafeBeginInvoke(new CheckCallback(OnProductClientCheckComplete), status, message);
		}

		private void OnProductClientCheckComplete(ClientCheckStatus status, string message)
		{
			Logger.Write("OnProductClientCheckComplete enter", LogLevel.Info);
			// Stops the fallback timer so it cannot complete registration a second time.
			tmrRegCheckMonitor.Enabled = false;
			try
			{
				// Invalid and Revoked reject the registration and call smethod_32. Every other
				// status completes it; only Notice adds the server message to the success text.
				if (status == ClientCheckStatus.Invalid || status == ClientCheckStatus.Revoked)
				{
					MsgBox.ShowError(message);
					EmailDefaults.smethod_32();
					txtCode.Focus();
					txtCode.SelectAll();
					return;
				}
				string msg = string.Empty;
				if (status == ClientCheckStatus.Notice)
				{
					msg = message;
				}
				Logger.Write("OnProductClientCheckComplete enter -1", LogLevel.Info);
				if (!registedHanded)
				{
					CompleteRegistration(msg);
				}
			}
			catch (Exception ex)
			{
				Trace.WriteLine("<SE_Reg> OnProductClientCheckComplete Error: " + ex.Message);
				Trace.WriteLine(ex.StackTrace);
			}
			Logger.Write("OnProductClientCheckComplete out", LogLevel.Info);
		}

		/// <summary>
		/// The flag is set before the UI work is queued, so a timer tick that arrives in between
		/// sees it as handled.
		/// </summary>
		private void CompleteRegistration(string message)
		{
			registedHanded = true;
			SafeBeginInvoke(new MethodInvoker(delegate
			{
				txtEmail.Enabled = false;
				txtCode.Enabled = false;
				btnTrial.Text = ML.GetText("INF_Close", "Close");
				string email = txtEmail.Text.Trim();
				string sCodeString = txtCode.Text.Trim();
				LicenseService.h(email, sCodeString);
				// Setting DialogResult on the modal form closes it once this delegate returns.
				DialogResult = DialogResult.OK;
				OpenRegisteredPage();
				string text = ML.GetText("INF_Register_Success", "GarbeMex Pro has been registered!");
				if (!string.IsNullOrEmpty(message))
				{
					text = text + "\r\n\r\n" + message;
				}
				MsgBox.ShowInformation(text);
			}));
		}

		private void tmrRegCheckMonitor_Tick(object sender, EventArgs e)
		{
			Logger.Write("RegCheck not Response,run tmrRegCheckMonitor_Tick", LogLevel.Info);
			tmrRegCheckMonitor.Enabled = false;
			// The timer path completes registration without any server message.
			if (!registedHanded)
			{
				CompleteRegistration(string.Empty);
			}
		}

		private void OpenRegisteredPage()
		{
			AppHelpers.OpenUrl(AppHelpers.GetPageUrl("r", "RegisteredPage"), false);
		}

		private void btnBuy_Click(object sender, EventArgs e)
		{
			AppHelpers.OpenUrl(AppHelpers.GetPageUrl("db", "BuyPage"), false);
		}

		private void txtEmail_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Return)
			{
				txtCode.Focus();
			}
		}

		/// <summary>
		/// Also wired to txtEmail.TextChanged. The sender test hides the e-mail tip only when the
		/// e-mail box itself is edited.
		/// </summary>
		private void txtCode_TextChanged(object sender, EventArgs e)
		{
			btnRegister.Enabled = false;
			if (!string.IsNullOrEmpty(txtCode.Text) && !string.IsNullOrEmpty(txtEmail.Text))
			{
				btnRegister.Enabled = true;
			}
			if (sender.Equals(txtEmail) && lblEmailTip.Visible)
			{
				lblEmailTip.Visible = false;
			}
		}

		private void txtEmail_Leave(object sender, EventArgs e)
		{
			// A blank e-mail hides the tip. Otherwise the tip is shown exactly when the text lacks
			// '@'.
			if (string.IsNullOrEmpty(txtEmail.Text.Trim()))
			{
				lblEmailTip.Visible = false;
			}
			else
			{
				lblEmailTip.Visible = !txtEmail.Text.Contains("@");
			}
		}

		private void txtCode_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Return)
			{
				btnRegister.Focus();
			}
		}

		private void lblHelp_LinkClicked(object sender, GLinkLabelLinkClickedEventArgs e)
		{
			AppHelpers.OpenUrl(AppHelpers.GetPageUrl("c1", "C1"), false);
		}

		protected override void OnLanguageChanged(EventArgs args)
		{
			base.OnLanguageChanged(args);
			txtCode.PlaceHolderText = ML.GetText("INF_RegCodeTips", "Enter the keycode as sent to your email");
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Wires the event handlers and sets the fallback timer to 2000 ms. Register is the accept
		/// button and the trial button is the cancel button, so Enter and Escape map to them.
		/// </summary>
		private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
			btnRegister = new WUL.Ctrls.GButton();
			btnTrial = new WUL.Ctrls.GButton();
			btnBuy = new WUL.Ctrls.GButton();
			lblEmail = new WUL.Ctrls.GLabel();
			lblRegisterCode = new WUL.Ctrls.GLabel();
			txtEmail = new WUL.Ctrls.GTextBox();
			txtCode = new WUL.Ctrls.GTextBox();
			lbNote = new WUL.Ctrls.GLabel();
			lblEmailTip = new WUL.Ctrls.GLabel();
			imgLogo = new WUL.Ctrls.GImage();
			lblHelp = new WUL.Ctrls.GLinkLabel();
			tmrRegCheckMonitor = new System.Windows.Forms.Timer(components);
			((System.ComponentModel.ISupportInitialize)imgLogo).BeginInit();
			SuspendLayout();
			btnRegister.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
			btnRegister.ForeColor = System.Drawing.Color.FromArgb(0, 163, 195);
			btnRegister.Location = new System.Drawing.Point(12, 206);
			btnRegister.Name = "btnRegister";
			btnRegister.Size = new System.Drawing.Size(90, 30);
			btnRegister.TabIndex = 2;
			btnRegister.Text = "Register";
			btnRegister.Click += new System.EventHandler(btnRegister_Click);
			btnTrial.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
			btnTrial.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			btnTrial.Location = new System.Drawing.Point(392, 206);
			btnTrial.Name = "btnTrial";
			btnTrial.Size = new System.Drawing.Size(90, 30);
			btnTrial.TabIndex = 5;
			btnTrial.Text = "Free Trial";
			btnBuy.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
			btnBuy.BackgroundSkin = "BlueButton";
			btnBuy.Location = new System.Drawing.Point(292, 206);
			btnBuy.Name = "btnBuy";
			btnBuy.Size = new System.Drawing.Size(90, 30);
			btnBuy.TabIndex = 4;
			btnBuy.Text = "Buy now";
			btnBuy.Click += new System.EventHandler(btnBuy_Click);
			lblEmail.AutoSize = true;
			lblEmail.Font = new System.Drawing.Font("Tahoma", 9f, System.Drawing.FontStyle.Bold);
			lblEmail.Location = new System.Drawing.Point(12, 111);
			lblEmail.Name = "lblEmail";
			lblEmail.Size = new System.Drawing.Size(103, 14);
			lblEmail.Text = "Licensed E-mail:";
			lblRegisterCode.AutoSize = true;
			lblRegisterCode.Font = new System.Drawing.Font("Tahoma", 9f, System.Drawing.FontStyle.Bold);
			lblRegisterCode.Location = new System.Drawing.Point(12, 161);
			lblRegisterCode.Name = "lblRegisterCode";
			lblRegisterCode.Size = new System.Drawing.Size(120, 14);
			lblRegisterCode.TabIndex = 1;
			lblRegisterCode.Text = "Registration code:";
			txtEmail.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			txtEmail.AutoSize = false;
			txtEmail.Location = new System.Drawing.Point(166, 107);
			txtEmail.Name = "txtEmail";
			txtEmail.PlaceHolderText = "Enter your email address here";
			txtEmail.Size = new System.Drawing.Size(316, 24);
			txtEmail.TabStop = true;
			txtEmail.TextChanged += new System.EventHandler(txtCode_TextChanged);
			txtEmail.KeyDown += new System.Windows.Forms.KeyEventHandler(txtEmail_KeyDown);
			txtEmail.Leave += new System.EventHandler(txtEmail_Leave);
			txtCode.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			txtCode.AutoSize = false;
			txtCode.Location = new System.Drawing.Point(166, 157);
			txtCode.Name = "txtCode";
			txtCode.PlaceHolderText = "Enter the keycode as sent to your email";
			txtCode.Size = new System.Drawing.Size(316, 24);
			txtCode.TabIndex = 1;
			txtCode.TabStop = true;
			txtCode.TextChanged += new System.EventHandler(txtCode_TextChanged);
			txtCode.KeyDown += new System.Windows.Forms.KeyEventHandler(txtCode_KeyDown);
			lbNote.AutoSize = true;
			lbNote.ForeColor = System.Drawing.Color.FromArgb(77, 77, 77);
			lbNote.Location = new System.Drawing.Point(32, 257);
			lbNote.Name = "lbNote";
			lbNote.Size = new System.Drawing.Size(0, 13);
			lbNote.TabIndex = 4;
			lblEmailTip.AutoSize = true;
			lblEmailTip.ForeColor = System.Drawing.Color.Red;
			lblEmailTip.Location = new System.Drawing.Point(166, 135);
			lblEmailTip.Name = "lblEmailTip";
			lblEmailTip.Size = new System.Drawing.Size(156, 16);
			lblEmailTip.Text = "Email format is incorrect !";
			lblEmailTip.Visible = false;
			imgLogo.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			imgLogo.BackColor = System.Drawing.Color.Transparent;
			imgLogo.Location = new System.Drawing.Point(88, -1);
			imgLogo.Name = "imgLogo";
			imgLogo.Size = new System.Drawing.Size(318, 83);
			imgLogo.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			imgLogo.SkinName = "imgAbout";
			imgLogo.TabIndex = 5;
			lblHelp.ActiveLinkColor = System.Drawing.Color.FromArgb(47, 133, 208);
			lblHelp.AutoEllipsis = true;
			lblHelp.AutoSize = true;
			lblHelp.LinkColor = System.Drawing.Color.FromArgb(8, 129, 202);
			lblHelp.Location = new System.Drawing.Point(108, 213);
			lblHelp.Name = "lblHelp";
			lblHelp.Size = new System.Drawing.Size(105, 16);
			lblHelp.TabIndex = 3;
			lblHelp.TabStop = true;
			lblHelp.Text = "Registration Help";
			lblHelp.WordWrap = false;
			lblHelp.LinkClicked += new WUL.Ctrls.GLinkLabelLinkClickedEventHandler(lblHelp_LinkClicked);
			tmrRegCheckMonitor.Interval = 2000;
			tmrRegCheckMonitor.Tick += new System.EventHandler(tmrRegCheckMonitor_Tick);
			base.AcceptButton = btnRegister;
			base.AutoScaleDimensions = new System.Drawing.SizeF(96f, 96f);
			base.CancelButton = btnTrial;
			base.ClientSize = new System.Drawing.Size(494, 262);
			base.GControls.Add(btnBuy);
			base.GControls.Add(lblEmail);
			base.GControls.Add(btnRegister);
			base.GControls.Add(lblRegisterCode);
			base.GControls.Add(btnTrial);
			base.GControls.Add(txtEmail);
			base.GControls.Add(txtCode);
			base.GControls.Add(lbNote);
			base.GControls.Add(lblEmailTip);
			base.GControls.Add(imgLogo);
			base.GControls.Add(lblHelp);
			KeyPreview = true;
			base.Name = "RegisterForm";
			Text = "Register";
			base.Load += new System.EventHandler(RegisterForm_Load);
			((System.ComponentModel.ISupportInitialize)imgLogo).EndInit();
			ResumeLayout(false);
		}
	}
}
