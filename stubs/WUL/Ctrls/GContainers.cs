// Stand-in for the maker's WUL container controls: a flow panel and the page switchers. A page control
// (and a wizard) holds pages that fill it and shows exactly one of them, the active page.
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Forms;

namespace WUL.Ctrls
{
    public class GFlowLayoutPanel : FlowLayoutPanel
    {
        public Control.ControlCollection GControls => Controls;

        public GScrollBars ScrollBars
        {
            get { return AutoScroll ? GScrollBars.Vertical : GScrollBars.None; }
            set { AutoScroll = value != GScrollBars.None; }
        }
    }

    public class GWizardPage : GPanel
    {
    }

    public class GPageControl : GPanel, ISupportInitialize
    {
        private GControl activePage;

        public GPageControl()
        {
            Pages = new GPageCollection(this);
        }

        public event EventHandler PageChanged;

        public GPageCollection Pages { get; }

        /// <summary>The page shown; setting a page that is not in Pages adds it.</summary>
        public GControl ActivePage
        {
            get { return activePage; }
            set
            {
                if (value != null && !Pages.Contains(value))
                {
                    Pages.Add(value);
                }
                bool changed = value != activePage;
                activePage = value;
                foreach (GControl page in Pages)
                {
                    page.Visible = page == value;
                }
                if (changed)
                {
                    PageChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        public void BeginUpdate()
        {
            SuspendLayout();
        }

        public void EndUpdate()
        {
            ResumeLayout(true);
        }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }
    }

    public class GWizardControl : GPageControl
    {
        /// <summary>The wizard's step bar; the stand-in does not show one.</summary>
        public GPanel BarControl { get; } = new GPanel();
    }

    public class GPageCollection : Collection<GControl>
    {
        private readonly GPageControl owner;

        internal GPageCollection(GPageControl owner)
        {
            this.owner = owner;
        }

        protected override void InsertItem(int index, GControl page)
        {
            if (Contains(page))
            {
                return; // already added by ActivePage
            }
            base.InsertItem(index, page);
            page.Dock = DockStyle.Fill;
            page.Visible = false;
            owner.Controls.Add(page);
            if (owner.ActivePage == null)
            {
                owner.ActivePage = page;
            }
        }

        protected override void RemoveItem(int index)
        {
            GControl page = this[index];
            base.RemoveItem(index);
            owner.Controls.Remove(page);
            if (owner.ActivePage == page)
            {
                owner.ActivePage = Count > 0 ? this[0] : null;
            }
        }
    }
}
