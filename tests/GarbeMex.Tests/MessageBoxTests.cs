/*
 * Checks the message box through MsgBox and MessageForm: handlers registered with TestHost.OnForm
 * read the visible button captions and answer the modal box, and each test compares the
 * DialogResult it gets back. Every test first clears the main form with
 * TestHost.SetMainForm(null).
 */
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace GarbeMex.Tests
{
    public class MessageBoxTests
    {
        [Fact]
        public void QuestionWithDontAskAgainReturnsTheAnswerAndTheTick()
        {
            DialogResult result = DialogResult.None;
            bool noShowAgain = false;
            string[] buttons = null;
            TestHost.SetMainForm(null);
            TestHost.RunSta(() =>
            {
                TestHost.OnForm<MessageForm>(form =>
                {
                    // Captions are sorted so the comparison does not depend on the order of the
                    // buttons.
                    buttons = form.Controls.OfType<Button>().Where(b => b.Visible).Select(b => b.Text).OrderBy(t => t).ToArray();
                    form.cbNoShow.Checked = true;
                    // Pressing the accept button of a Yes/No box gives Yes, with the tick kept in
                    // noShowAgain.
                    form.AcceptButton.PerformClick();
                });
                result = MsgBox.ShowWithNoShow("Exit now?", MessageBoxButtons.YesNo, out noShowAgain);
            });
            Assert.Equal(DialogResult.Yes, result);
            Assert.True(noShowAgain);
            Assert.Equal(new[] { "No", "Yes" }, buttons);
        }

        [Theory]
        [InlineData(MessageBoxButtons.AbortRetryIgnore, new[] { "Abort", "Ignore", "Retry" }, DialogResult.Retry)]
        [InlineData(MessageBoxButtons.RetryCancel, new[] { "Cancel", "Retry" }, DialogResult.Cancel)]
        public void EnterChoosesTheDefaultSecondButtonWithTheResultOfItsStyle(MessageBoxButtons style, string[] captions, DialogResult second)
        {
            DialogResult result = DialogResult.None;
            string[] buttons = null;
            TestHost.SetMainForm(null);
            TestHost.RunSta(() =>
            {
                TestHost.OnForm<MessageForm>(form =>
                {
                    buttons = form.Controls.OfType<Button>().Where(b => b.Visible).Select(b => b.Text).OrderBy(t => t).ToArray();
                    // ProcessDialogKey is protected, so Enter is sent through reflection; with
                    // Button2 as the default it picks the second button, Retry for
                    // AbortRetryIgnore and Cancel for RetryCancel.
                    typeof(Form).GetMethod("ProcessDialogKey", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, new object[] { Keys.Enter });
                });
                using (MessageForm box = new MessageForm("Copy failed.", style, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2))
                {
                    result = box.ShowDialog();
                }
            });
            Assert.Equal(captions, buttons);
            Assert.Equal(second, result);
        }

        [Fact]
        public void ClosingAYesNoBoxCountsAsNo()
        {
            DialogResult result = DialogResult.None;
            TestHost.SetMainForm(null);
            TestHost.RunSta(() =>
            {
                // Closing the box without pressing a button must still return No.
                TestHost.OnForm<MessageForm>(form => form.Close());
                result = MsgBox.ShowYesNo("Reset?");
            });
            Assert.Equal(DialogResult.No, result);
        }
    }
}
