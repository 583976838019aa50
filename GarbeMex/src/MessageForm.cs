/*
 * Shows a skinned, localized replacement for the standard message box. A constructor only stores
 * the text, button style, icon, default button and optional captions in fields. Nothing is laid
 * out until the Load event: ApplyMessageStyle picks the icon and title, sets button visibility,
 * captions, dialog results and focus, and resizes the form around the message. The Load handler
 * then centers the window over the active or main form, or else the screen. FitButtonToText widens
 * buttons from right to left, shifting each left neighbour to stay clear, and the close handler
 * can rewrite the result of a Yes/No box.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using GarbeMex;
using WUL.Ctrls;
using WUL.Localization;

internal class MessageForm : BaseForm
{
	private const string DEFAULTICONKEY = "";

	private const string INFORMATIONICON = "InformationIcon";

	private const string QUESTIONICON = "QuestionIcon";

	private const string WARNINGICON = "WarningIcon";

	private const string ERRORICON = "ErrorIcon";

	private const int FormWidth = 500;

	private const int FormHeight = 190;

	private MessageBoxIcon messageIcon = MessageBoxIcon.Asterisk;

	private MessageBoxButtons messageButtons;

	private MessageBoxDefaultButton messageDefaultButton;

	/// <summary>
	/// When true, Escape is not bound to a cancel button and a user close of a Yes/No box keeps its
	/// result; only the first constructor sets it.
	/// </summary>
	private bool ignoreDialogResultNo;

	private string iconSkinName = string.Empty;

	private string button1Caption = string.Empty;

	private string button2Caption = string.Empty;

	private string button3Caption = string.Empty;

	private IContainer components = null;

	private GButton btn2;

	private GLabel lblMessage;

	private GButton btn3;

	private GImage imgIcon;

	private GButton btn1;

	public GCheckBox cbNoShow;

	public MessageForm()
	{
		InitializeComponent();
		base.Icon = GetAppIcon();
		Form mainForm = AppStartup.GetActiveMainForm();
		// The form gets its own taskbar entry only when no main form is active.
		base.ShowInTaskbar = mainForm == null;
	}

	/// <summary>
	/// Empty captions mean the localized default text for that button position under the chosen
	/// style.
	/// </summary>
	public MessageForm(string messageText, MessageBoxButtons buttonStyle = MessageBoxButtons.OK, MessageBoxIcon iconStyle = MessageBoxIcon.Asterisk, MessageBoxDefaultButton defaultButton = MessageBoxDefaultButton.Button1, string button1Text = "", string button2Text = "", string button3Text = "", bool ignoreDialogResultNo = false)
		: this()
	{
		cbNoShow.Visible = false;
		lblMessage.Text = messageText;
		messageButtons = buttonStyle;
		messageIcon = iconStyle;
		messageDefaultButton = defaultButton;
		button1Caption = button1Text;
		button2Caption = button2Text;
		button3Caption = button3Text;
		this.ignoreDialogResultNo = ignoreDialogResultNo;
	}

	/// <summary>
	/// This variant takes no default-button or ignore argument, so messageDefaultButton stays at
	/// its zero value Button1 and btn3 always uses its default caption.
	/// </summary>
	public MessageForm(string messageText, MessageBoxButtons buttonStyle, MessageBoxIcon iconStyle, string button1Text = "", string button2Text = "", string noShowText = "", bool showNoShowBox = true)
		: this()
	{
		cbNoShow.Visible = showNoShowBox;
		lblMessage.Text = messageText;
		messageButtons = buttonStyle;
		messageIcon = iconStyle;
		button1Caption = button1Text;
		button2Caption = button2Text;
		cbNoShow.Text = ((string.IsNullOrEmpty(noShowText) ? ML.GetText("INF_NoShowAgain", "Don't ask me again") : noShowText));
	}

	private void MessageForm_Load(object sender, EventArgs e)
	{
		// Styling runs first because it changes the form's size, which the centering below depends
		// on.
		ApplyMessageStyle();
		Form mainForm = AppStartup.GetActiveMainForm();
		if (mainForm != null)
		{
			mainForm.Activate();
		}
		Form ownerForm = ((Form.ActiveForm != null) ? Form.ActiveForm : mainForm);
		Rectangle workingArea;
		// Example: a 400x300 owner at (100,100) and a 500x190 form give Left = 100 + (400-500)/2 =
		// 50 and Top = 100 + (300-190)/2 = 155.
		if (mainForm != null && mainForm.WindowState != FormWindowState.Minimized && ownerForm != null)
		{
			base.Left = ownerForm.Left + (ownerForm.Width - base.Width) / 2;
			base.Top = ownerForm.Top + (ownerForm.Height - base.Height) / 2;
		}
		else
		{
			workingArea = SystemInformation.WorkingArea;
			base.Left = (workingArea.Width - base.Width) / 2;
			base.Top = (workingArea.Height - base.Height) / 2;
		}
		// A form larger than its owner near the screen edge can end up at a negative position; it
		// is then recentered on the working area.
		if (base.Left < 0 || base.Top < 0)
		{
			workingArea = SystemInformation.WorkingArea;
			base.Left = (workingArea.Width - base.Width) / 2;
			base.Top = (workingArea.Height - base.Height) / 2;
		}
	}

	private void ApplyMessageStyle()
	{
		// A non-empty shared MsgBox.IconSkinName overrides the per-icon skin for every style; if
		// the skin does not resolve, the matching system icon is drawn instead.
		iconSkinName = MsgBox.IconSkinName;
		switch (messageIcon)
		{
		case MessageBoxIcon.Warning:
			imgIcon.SkinName = ((!string.IsNullOrEmpty(iconSkinName)) ? iconSkinName : "WarningIcon");
			if (!imgIcon.IsSkinValid)
			{
				imgIcon.Image = SystemIcons.Warning.ToBitmap();
			}
			base.Text = ML.GetText("INF_Warning", "Warning");
			break;
		case MessageBoxIcon.Hand:
			imgIcon.SkinName = ((!string.IsNullOrEmpty(iconSkinName)) ? iconSkinName : "ErrorIcon");
			if (!imgIcon.IsSkinValid)
			{
				imgIcon.Image = SystemIcons.Error.ToBitmap();
			}
			base.Text = ML.GetText("INF_Error", "Error");
			break;
		case MessageBoxIcon.Question:
			imgIcon.SkinName = ((!string.IsNullOrEmpty(iconSkinName)) ? iconSkinName : "QuestionIcon");
			if (!imgIcon.IsSkinValid)
			{
				imgIcon.Image = SystemIcons.Question.ToBitmap();
			}
			base.Text = ML.GetText("INF_Question", "Question");
			break;
		case MessageBoxIcon.Asterisk:
			imgIcon.SkinName = ((!string.IsNullOrEmpty(iconSkinName)) ? iconSkinName : "InformationIcon");
			if (!imgIcon.IsSkinValid)
			{
				imgIcon.Image = SystemIcons.Information.ToBitmap();
			}
			base.Text = ML.GetText("INF_Information", "Information");
			break;
		default:
			// Styles without a case here, such as None, show no system icon, and the label is
			// moved left and widened to take the icon's space plus a 12-pixel gap at 96 DPI.
			imgIcon.SkinName = ((!string.IsNullOrEmpty(iconSkinName)) ? iconSkinName : "");
			base.Text = ML.GetText("INF_Information", "Information");
			lblMessage.Left = imgIcon.Left;
			lblMessage.Width = lblMessage.Width + imgIcon.Width + AppHelpers.DPI(12);
			break;
		}
		// OK shows only btn1; OKCancel, YesNo and RetryCancel show two buttons; YesNoCancel and
		// AbortRetryIgnore show all three.
		btn2.Visible = messageButtons != MessageBoxButtons.OK;
		btn3.Visible = messageButtons == MessageBoxButtons.YesNoCancel || messageButtons == MessageBoxButtons.AbortRetryIgnore;
		if (!btn3.Visible)
		{
			// With no third button, btn2 is the rightmost and takes the plain "Button" skin
			// instead of the designer's blue one.
			btn2.BackgroundSkin = "Button";
		}
		if (!ignoreDialogResultNo)
		{
			// Escape maps to the rightmost visible button: btn1 for OK, btn3 for the three-button
			// styles, otherwise btn2.
			base.CancelButton = ((messageButtons == MessageBoxButtons.OK) ? btn1 : (btn3.Visible ? btn3 : btn2));
		}
		// Two-button layouts slide both buttons one slot right, so the pair ends where btn3 would
		// stand.
		if (btn2.Visible && !btn3.Visible)
		{
			btn1.Left = btn2.Left;
			btn2.Left = btn3.Left;
		}
		if (button1Caption == "")
		{
			btn1.Text = ((messageButtons == MessageBoxButtons.OK || messageButtons == MessageBoxButtons.OKCancel) ? ML.GetText("INF_OK", "OK") : (messageButtons == MessageBoxButtons.AbortRetryIgnore) ? ML.GetText("INF_Abort", "Abort") : (messageButtons == MessageBoxButtons.RetryCancel) ? ML.GetText("INF_Retry", "Retry") : ML.GetText("INF_Yes", "Yes"));
		}
		else
		{
			btn1.Text = button1Caption;
		}
		if (button2Caption == "")
		{
			btn2.Text = ((messageButtons == MessageBoxButtons.OKCancel || messageButtons == MessageBoxButtons.RetryCancel) ? ML.GetText("INF_Cancel", "Cancel") : (messageButtons == MessageBoxButtons.AbortRetryIgnore) ? ML.GetText("INF_Retry", "Retry") : ML.GetText("INF_No", "No"));
		}
		else
		{
			btn2.Text = button2Caption;
		}
		btn3.Text = ((button3Caption == "") ? ((messageButtons == MessageBoxButtons.AbortRetryIgnore) ? ML.GetText("INF_Ignore", "Ignore") : ML.GetText("INF_Cancel", "Cancel")) : button3Caption);
		// Sizing must go right to left: a widened button grows leftward and then pushes its left
		// neighbour, so btn3 is fitted before btn2 and btn2 before btn1. A hidden button is
		// skipped and leaves its neighbour in place.
		FitButtonToText(btn3, btn2);
		FitButtonToText(btn2, btn1);
		FitButtonToText(btn1);
		switch (messageButtons)
		{
		case MessageBoxButtons.OK:
		case MessageBoxButtons.OKCancel:
			btn1.DialogResult = DialogResult.OK;
			btn2.DialogResult = DialogResult.Cancel;
			break;
		case MessageBoxButtons.YesNo:
		case MessageBoxButtons.YesNoCancel:
			btn1.DialogResult = DialogResult.Yes;
			btn2.DialogResult = DialogResult.No;
			break;
		case MessageBoxButtons.AbortRetryIgnore:
			btn1.DialogResult = DialogResult.Abort;
			btn2.DialogResult = DialogResult.Retry;
			break;
		case MessageBoxButtons.RetryCancel:
			btn1.DialogResult = DialogResult.Retry;
			btn2.DialogResult = DialogResult.Cancel;
			break;
		}
		// btn3 is visible only for YesNoCancel and AbortRetryIgnore, so Cancel here serves
		// YesNoCancel.
		btn3.DialogResult = ((messageButtons == MessageBoxButtons.AbortRetryIgnore) ? DialogResult.Ignore : DialogResult.Cancel);
		// A default button that the style does not show is ignored, leaving focus where it was.
		switch (messageDefaultButton)
		{
		case MessageBoxDefaultButton.Button1:
			base.ActiveControl = btn1;
			break;
		case MessageBoxDefaultButton.Button2:
			if (messageButtons != MessageBoxButtons.OK)
			{
				base.ActiveControl = btn2;
			}
			break;
		case MessageBoxDefaultButton.Button3:
			if (messageButtons == MessageBoxButtons.YesNoCancel || messageButtons == MessageBoxButtons.AbortRetryIgnore)
			{
				base.ActiveControl = btn3;
			}
			break;
		}
		// imgw is the form width not used by the label. If the measured text is narrower than the
		// label, the form shrinks to text plus imgw but never below 500x190 scaled for DPI, with
		// height 34% of width; at 96 DPI a width of 600 gives height 204, while 500 gives 170,
		// raised to 190.
		int imgw = base.Width - lblMessage.Width;
		System.Drawing.Size textSize = TextRenderer.MeasureText(lblMessage.Text, lblMessage.Font);
		int lblWidth = textSize.Width;
		if (lblWidth < lblMessage.Width)
		{
			int targetWidth = lblWidth + imgw;
			base.Width = ((targetWidth > AppHelpers.DPI(FormWidth)) ? targetWidth : AppHelpers.DPI(FormWidth));
			int targetHeight = (int)(base.Width * 0.34);
			base.Height = ((targetHeight > AppHelpers.DPI(FormHeight)) ? targetHeight : AppHelpers.DPI(FormHeight));
		}
		// A label above the 12-pixel margin is moved down, and the height is recomputed to leave
		// 150 scaled pixels below it.
		if (lblMessage.Top < AppHelpers.DPI(12))
		{
			lblMessage.Top = AppHelpers.DPI(12);
			base.Height = lblMessage.Top + lblMessage.Height + AppHelpers.DPI(150);
		}
		// Widens the form by the overlap when the check box would come within 12 scaled pixels of
		// btn1; the right-anchored buttons move right with the new width.
		if (cbNoShow.Visible && cbNoShow.Left + cbNoShow.Width > btn1.Left - AppHelpers.DPI(12))
		{
			base.Width += cbNoShow.Left + cbNoShow.Width - (btn1.Left - AppHelpers.DPI(12));
		}
		if (messageButtons == MessageBoxButtons.OK)
		{
			// A single OK button is centered on the final width instead of right-aligned.
			btn1.Left = (base.Width - btn1.Width) / 2;
		}
	}

	/// <summary>
	/// Keeps at least 16 scaled pixels beyond the text width, growing leftward so the right edge
	/// stays fixed: at 96 DPI a 90-wide button with 100-pixel text becomes 116 wide and moves 26
	/// left. The neighbour is then placed 10 scaled pixels to its left even if the button did not
	/// grow.
	/// </summary>
	private void FitButtonToText(GButton button, GButton leftButton = null)
	{
		if (!button.Visible)
		{
			return;
		}
		int w = AppHelpers.CalculateTextWidth(button, true);
		if (w > button.Width - AppHelpers.DPI(16))
		{
			button.Left -= (w + AppHelpers.DPI(16)) - button.Width;
			button.Width = w + AppHelpers.DPI(16);
		}
		if (leftButton != null)
		{
			leftButton.Left = button.Left - AppHelpers.DPI(10) - leftButton.Width;
		}
	}

	private void MessageForm_FormClosed(object sender, FormClosedEventArgs e)
	{
		// For YesNo only, a user-initiated close with any result other than Yes reports No, unless
		// the shared MsgBox.IgnoreDialogResultNo or this form's flag is set.
		if (e.CloseReason == CloseReason.UserClosing && base.DialogResult != DialogResult.Yes && messageButtons == MessageBoxButtons.YesNo && !MsgBox.IgnoreDialogResultNo && !ignoreDialogResultNo)
		{
			base.DialogResult = DialogResult.No;
		}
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
	/// Layout in 96-DPI units with right-anchored buttons; the positions, skins and dialog results
	/// here are starting values that ApplyMessageStyle adjusts on Load.
	/// </summary>
	private void InitializeComponent()
	{
		btn2 = new GButton();
		lblMessage = new GLabel();
		btn3 = new GButton();
		imgIcon = new GImage();
		btn1 = new GButton();
		cbNoShow = new GCheckBox();
		((System.ComponentModel.ISupportInitialize)imgIcon).BeginInit();
		SuspendLayout();
		btn2.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
		btn2.BackColor = Color.Transparent;
		btn2.BackgroundSkin = "BlueButton";
		btn2.DialogResult = DialogResult.Cancel;
		btn2.Location = new Point(311, 84);
		btn2.Name = "btn2";
		btn2.Size = new Size(90, 30);
		btn2.TabIndex = 1;
		btn2.Text = "btn2";
		lblMessage.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
		lblMessage.AutoHeight = true;
		lblMessage.ForeColor = Color.FromArgb(80, 80, 80);
		lblMessage.Location = new Point(68, 24);
		lblMessage.Name = "lblMessage";
		lblMessage.Size = new Size(433, 16);
		lblMessage.TabIndex = 1;
		lblMessage.Text = "Message";
		lblMessage.TextAlign = ContentAlignment.MiddleLeft;
		btn3.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
		btn3.BackColor = Color.Transparent;
		btn3.DialogResult = DialogResult.Ignore;
		btn3.Location = new Point(411, 84);
		btn3.Name = "btn3";
		btn3.Size = new Size(90, 30);
		btn3.TabIndex = 2;
		btn3.Text = "btn3";
		btn3.Visible = false;
		imgIcon.ErrorImage = null;
		imgIcon.InitialImage = null;
		imgIcon.Location = new Point(12, 12);
		imgIcon.Name = "imgIcon";
		imgIcon.Size = new Size(50, 50);
		imgIcon.SizeMode = PictureBoxSizeMode.CenterImage;
		imgIcon.SkinName = "InformationIcon";
		btn1.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
		btn1.BackColor = Color.Transparent;
		btn1.BackgroundSkin = "BlueButton";
		btn1.DialogResult = DialogResult.OK;
		btn1.Location = new Point(211, 84);
		btn1.Name = "btn1";
		btn1.Size = new Size(90, 30);
		btn1.Text = "btn1";
		cbNoShow.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
		cbNoShow.AutoSize = true;
		cbNoShow.Location = new Point(12, 90);
		cbNoShow.Name = "cbNoShow";
		cbNoShow.Size = new Size(138, 20);
		cbNoShow.TabIndex = 3;
		cbNoShow.TabStop = true;
		cbNoShow.Text = "Don't ask me again";
		base.AcceptButton = btn1;
		base.AutoScaleDimensions = new SizeF(96f, 96f);
		base.AutoScaleMode = AutoScaleMode.Dpi;
		base.ClientSize = new Size(513, 126);
		base.FormBorderStyle = FormBorderStyle.FixedDialog;
		GControls.Add(imgIcon);
		GControls.Add(lblMessage);
		GControls.Add(btn3);
		GControls.Add(btn2);
		GControls.Add(btn1);
		GControls.Add(cbNoShow);
		base.Name = "MessageForm";
		SkinName = "SkinForm";
		base.Text = "Information";
		base.FormClosed += new FormClosedEventHandler(MessageForm_FormClosed);
		base.Load += new EventHandler(MessageForm_Load);
		((System.ComponentModel.ISupportInitialize)imgIcon).EndInit();
		ResumeLayout(false);
	}
}
