// Stand-in for the maker's WUL base controls (GControl, GScrollableControl, GUserControl, GPanel). In the
// stand-in every G-control is a real window built on UserControl. Skins do not exist, so skin names are
// only kept; languages do not exist, so "apply language" just runs the OnLanguageChanged hook that pages
// override to set their texts.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace WUL.Ctrls
{
    public interface IGControl
    {
        bool Visible { get; }

        bool IsHandleCreated { get; }
    }

    public interface IGControlContainer : IGControl
    {
        bool Focused { get; }

        bool Focus();
    }

    public class GControl : UserControl, IGControlContainer
    {
        private Control watchedParent;
        private string toolTip;

        public ControlCollection GControls => Controls;

        public string BackgroundSkin { get; set; }

        public bool Pressable { get; set; }

        public string ToolTip
        {
            get { return toolTip; }
            set { toolTip = Tips.Set(this, value); }
        }

        /// <summary>The window that hosts this control's content: a stand-in G-control is its own window.</summary>
        public Control TopControl => this;

        /// <summary>The outermost G container (normally the host form).</summary>
        public IGControl TopContainer => (TopLevelControl ?? this) as IGControl;

        /// <summary>Handle of the top-level window, the owner of any floating window.</summary>
        public IntPtr ContainerHandle => (TopLevelControl ?? this).Handle;

        public object SafeInvoke(Delegate method, params object[] args)
        {
            return Safe.Invoke(this, method, args);
        }

        public void SafeBeginInvoke(Delegate method, params object[] args)
        {
            Safe.BeginInvoke(this, method, args);
        }

        /// <summary>WUL lays a Fill child out after its edge-docked siblings, whatever the order they were added
        /// in; Windows Forms docks the children from the last one, so those siblings go after the Fill child.</summary>
        protected override void OnControlAdded(ControlEventArgs e)
        {
            base.OnControlAdded(e);
            if (e.Control.Dock != DockStyle.Fill)
            {
                return;
            }
            for (int i = Controls.Count - 1; i >= 0; i--)
            {
                Control sibling = Controls[i];
                if (sibling != e.Control && sibling.Dock != DockStyle.None && sibling.Dock != DockStyle.Fill)
                {
                    Controls.SetChildIndex(sibling, Controls.Count - 1);
                }
            }
        }

        protected virtual void OnParentLocationChanged(EventArgs e)
        {
        }

        protected virtual void OnParentClientSizeChanged(EventArgs e)
        {
        }

        protected override void OnParentChanged(EventArgs e)
        {
            if (watchedParent != null)
            {
                watchedParent.LocationChanged -= ParentLocationChanged;
                watchedParent.ClientSizeChanged -= ParentClientSizeChanged;
            }
            watchedParent = Parent;
            if (watchedParent != null)
            {
                watchedParent.LocationChanged += ParentLocationChanged;
                watchedParent.ClientSizeChanged += ParentClientSizeChanged;
            }
            base.OnParentChanged(e);
        }

        private void ParentLocationChanged(object sender, EventArgs e)
        {
            OnParentLocationChanged(e);
        }

        private void ParentClientSizeChanged(object sender, EventArgs e)
        {
            OnParentClientSizeChanged(e);
        }
    }

    public class GScrollableControl : GControl
    {
        /// <summary>Width (and height) of the control's scroll bars.</summary>
        public Size ScrollBarSize { get; set; }
    }

    public class GUserControl : GScrollableControl
    {
        private Form hostForm;

        public void ApplyLanguage()
        {
            OnLanguageChanged(EventArgs.Empty);
        }

        protected virtual void OnLanguageChanged(EventArgs args)
        {
        }

        /// <summary>Called when the form hosting this control has closed.</summary>
        protected virtual void OnFormClosed(FormClosedEventArgs e)
        {
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            hostForm = FindForm();
            if (hostForm != null)
            {
                hostForm.FormClosed += HostFormClosed;
            }
            ApplyLanguage();
        }

        private void HostFormClosed(object sender, FormClosedEventArgs e)
        {
            hostForm.FormClosed -= HostFormClosed;
            OnFormClosed(e);
        }
    }

    public class GPanel : GScrollableControl
    {
        /// <summary>Kept only: a child window cannot be drawn see-through here.</summary>
        public double Opacity { get; set; } = 1.0;
    }

    public enum GScrollBars
    {
        None,
        Vertical
    }

    /// <summary>Runs a delegate on a control's UI thread: Invoke/BeginInvoke when the handle exists and
    /// is alive and a thread switch is needed, a direct call otherwise.</summary>
    internal static class Safe
    {
        public static object Invoke(Control control, Delegate method, object[] args)
        {
            if (!control.InvokeRequired)
            {
                return method.DynamicInvoke(args);
            }
            if (control.IsDisposed || !control.IsHandleCreated)
            {
                return null;
            }
            return control.Invoke(method, args);
        }

        public static void BeginInvoke(Control control, Delegate method, object[] args)
        {
            if (!control.InvokeRequired)
            {
                method.DynamicInvoke(args);
            }
            else if (!control.IsDisposed && control.IsHandleCreated)
            {
                control.BeginInvoke(method, args);
            }
        }
    }

    /// <summary>One shared tooltip for the G-controls' ToolTip texts.</summary>
    internal static class Tips
    {
        private static ToolTip tip;

        public static string Set(Control control, string text)
        {
            if (tip == null)
            {
                tip = new ToolTip();
            }
            tip.SetToolTip(control, text);
            return text;
        }
    }
}
