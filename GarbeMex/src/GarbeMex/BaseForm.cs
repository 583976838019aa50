using System;
using System.Windows.Forms;
using WUL.Ctrls;

namespace GarbeMex
{
    /// <summary>
    /// Base of the program's dialogs: a skinned host form whose layout hook runs once its texts are set.
    /// </summary>
    public class BaseForm : GHostForm
    {
        public BaseForm()
        {
            // With KeyPreview the form sees keys before the focused control does; derived forms
            // override BaseForm_PreviewKeyDown to handle them.
            base.KeyPreview = true;
            base.PreviewKeyDown += new PreviewKeyDownEventHandler(BaseForm_PreviewKeyDown);
        }

        /// <summary>Places the controls once the texts are set; dialogs override it.</summary>
        protected virtual void ApplyLayout()
        {
        }

        /// <summary>Disables every control but the busy one while work runs (enabled false), enables them all again after.</summary>
        protected void SetControlsEnabled(bool enabled, Control busyControl)
        {
            foreach (Control control in base.Controls)
            {
                // Only direct children are touched. The busy control stays enabled, so it can
                // still be clicked.
                control.Enabled = enabled || control == busyControl;
            }
        }

        /// <summary>Lets a separator line start at left and, when stretchRight, run to the form's right margin.</summary>
        protected void AutoAdjustLine(Control line, int left, bool stretchRight)
        {
            line.Left = left;
            if (stretchRight)
            {
                // The line needs a parent, otherwise this throws NullReferenceException.
                line.Width = line.Parent.ClientSize.Width - left - AppHelpers.DPI(12);
            }
        }

        protected virtual void BaseForm_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
        {
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // Runs after base.OnLoad, so Load handlers that set the texts have already run.
            ApplyLayout();
        }
    }
}
