// Stand-in for the maker's WUL progress dialog: a host form with a title, a progress bar and a cancel
// button. When shown it runs ExecuteLoad on a worker thread, then OnProcessFinished, which by default
// completes the dialog (closes it when autoClose is set).
using System;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using WUL.Localization;

namespace WUL.Ctrls
{
    public delegate T BoolAction<T>();

    public class ProgressForm : GHostForm
    {
        protected GLabel lblTitle;
        protected GLabel lblProgress;
        protected GProgressBar pbProgress;
        protected GButton btnCancel;

        /// <summary>Ask before the Cancel button cancels.</summary>
        protected bool cancelAsking = true;

        /// <summary>Ask before closing the window cancels a running job.</summary>
        protected bool quitAskCancel = true;

        protected bool autoClose = true;

        private volatile bool running;
        private volatile bool canceled;

        public ProgressForm()
        {
            lblTitle = new GLabel { Location = new Point(12, 12), Size = new Size(395, 18) };
            pbProgress = new GProgressBar { Location = new Point(12, 34), Size = new Size(395, 12) };
            lblProgress = new GLabel { Location = new Point(12, 52), Size = new Size(290, 18) };
            btnCancel = new GButton { Location = new Point(317, 56), Size = new Size(90, 30), Text = ML.GetText("INF_Cancel", "Cancel") };
            btnCancel.Click += BtnCancelClick;
            GControls.Add(lblTitle);
            GControls.Add(pbProgress);
            GControls.Add(lblProgress);
            GControls.Add(btnCancel);
            ClientSize = new Size(419, 96);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
        }

        protected virtual void ExecuteLoad()
        {
        }

        protected virtual void OnProcessFinished(object sender, AnalyseEventArgs e)
        {
            SafeInvoke(new MethodInvoker(CompleteTask));
        }

        protected void CompleteTask()
        {
            running = false;
            if (autoClose && !IsDisposed)
            {
                DialogResult = canceled ? DialogResult.Cancel : DialogResult.OK;
                Close();
            }
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            running = true;
            new Thread(Run) { IsBackground = true }.Start();
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            if (running && e.CloseReason == CloseReason.UserClosing && DialogResult != DialogResult.Cancel)
            {
                if (quitAskCancel && !ConfirmCancel())
                {
                    e.Cancel = true;
                }
                else
                {
                    canceled = true;
                }
            }
            base.OnFormClosing(e);
        }

        private void Run()
        {
            string error = null;
            bool ok = false;
            try
            {
                ExecuteLoad();
                ok = true;
            }
            catch (Exception ex)
            {
                error = ex.Message;
            }
            PlatformState state = canceled ? PlatformState.Canceled : ok ? PlatformState.Succeeded : PlatformState.Failed;
            OnProcessFinished(this, new AnalyseEventArgs(state, error, null));
        }

        private void BtnCancelClick(object sender, EventArgs e)
        {
            if (cancelAsking && !ConfirmCancel())
            {
                return;
            }
            canceled = true;
            DialogResult = DialogResult.Cancel;
            Close();
        }

        private bool ConfirmCancel()
        {
            return MessageBox.Show(this, ML.GetText("INF_ConfirmCancel", "Are you sure you want to cancel?"), Text,
                MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes;
        }
    }
}
