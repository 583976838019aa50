// Stand-in for the maker's WUL skinned host form, built on Form. No skin art exists, so skin settings are
// only kept; the language hook runs once when the form loads (texts are the built-in defaults).
using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using WUL.Forms;
using WUL.Localization;

namespace WUL.Ctrls
{
    public class GHostForm : Form, IGControl
    {
        public Control.ControlCollection GControls => Controls;

        public string SkinName { get; set; }

        public bool SkinEnabled { get; set; } = true;

        public bool FullSkin { get; set; }

        public string CloseButtonSkin { get; set; }

        public bool AllowDragResize { get; set; } = true;

        public WindowTransition AppearTransition { get; } = new WindowTransition();

        public WindowTransition ExitTransition { get; } = new WindowTransition();

        /// <summary>Whether the caption shows its close box (the stand-in shows or hides the whole control box).</summary>
        public bool CloseBox
        {
            get { return ControlBox; }
            set { ControlBox = value; }
        }

        /// <summary>As on Windows, a dialog whose button handler sets the result back to None stays open: Mono
        /// starts closing a modal form as soon as a button sets its result, so that close is called off.</summary>
        public new DialogResult DialogResult
        {
            get { return base.DialogResult; }
            set
            {
                base.DialogResult = value;
                if (value == DialogResult.None)
                {
                    foreach (string name in new[] { "closing", "close_raised" })
                    {
                        typeof(Form).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance)?.SetValue(this, false);
                    }
                }
            }
        }

        public Control FocusedControl
        {
            get { return ActiveControl; }
            set { ActiveControl = value; }
        }

        public Icon GetAppIcon()
        {
            return Icon.ExtractAssociatedIcon(Application.ExecutablePath) ?? SystemIcons.Application;
        }

        public void ClearAllTransitions()
        {
            AppearTransition.AnimateType = WindowAnimateType.None;
            ExitTransition.AnimateType = WindowAnimateType.None;
        }

        public object SafeInvoke(Delegate method, params object[] args)
        {
            return Safe.Invoke(this, method, args);
        }

        public void SafeBeginInvoke(Delegate method, params object[] args)
        {
            Safe.BeginInvoke(this, method, args);
        }

        protected virtual void OnLanguageChanged(EventArgs args)
        {
        }

        protected virtual void OnCustomComponentLanguage(CustomComponentLanguageEventArgs args)
        {
        }

        /// <summary>The language hooks run once the form has loaded and shows (the dialogs read their sizes in OnLoad first).</summary>
        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            OnLanguageChanged(EventArgs.Empty);
        }
    }
}
