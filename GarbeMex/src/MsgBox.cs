using System;
using System.Windows.Forms;

/// <summary>
/// The program's message boxes, shown with the skinned MessageForm.
/// </summary>
public static class MsgBox
{
    /// <summary>A skin name that replaces the icon of the next boxes; empty for the icon of the box's kind.</summary>
    public static string IconSkinName = string.Empty;

    /// <summary>When set, closing a Yes/No box with its X does not count as No.</summary>
    public static bool IgnoreDialogResultNo;

    /// <summary>
    /// Every box is owned by the active main form and disposed once closed; returns the button the
    /// user chose.
    /// </summary>
    public static DialogResult Show(string text, MessageBoxButtons buttons, MessageBoxIcon icon)
    {
        using (MessageForm form = new MessageForm(text, buttons, icon, MessageBoxDefaultButton.Button1))
        {
            return form.ShowDialog(AppStartup.GetActiveMainForm());
        }
    }

    /// <summary>Asks a question with a "Don't ask me again" box; noShowAgain tells whether the user ticked it.</summary>
    public static DialogResult ShowWithNoShow(string text, MessageBoxButtons buttons, out bool noShowAgain)
    {
        using (MessageForm form = new MessageForm(text, buttons, MessageBoxIcon.Question, "", "", "", true))
        {
            DialogResult result = form.ShowDialog(AppStartup.GetActiveMainForm());
            // Read the check box before the using block disposes the form.
            noShowAgain = form.cbNoShow.Checked;
            return result;
        }
    }

    public static DialogResult ShowYesNo(string text)
    {
        return Show(text, MessageBoxButtons.YesNo, MessageBoxIcon.Question);
    }

    public static DialogResult Confirm(string text, MessageBoxButtons buttons)
    {
        return Show(text, buttons, MessageBoxIcon.Question);
    }

    public static void ShowInformation(string text)
    {
        // Asterisk is the same icon value as MessageBoxIcon.Information.
        Show(text, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
    }

    public static void ShowWarning(string text)
    {
        Show(text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
    }

    public static void ShowError(string text)
    {
        // Hand is the same icon value as MessageBoxIcon.Error.
        Show(text, MessageBoxButtons.OK, MessageBoxIcon.Hand);
    }
}
