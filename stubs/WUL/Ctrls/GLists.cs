// Stand-in for the maker's WUL list controls: plain scrolling panels of item controls. A list box stacks
// its items full width, a photo view wraps them in a grid, a list view adds a column header and lays
// each item's sub-items out in the columns. A click on an item (or anything in it) focuses the list and selects it;
// the arrow keys move the selection to the item before or after it.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Windows.Forms;

namespace WUL.Ctrls
{
    public class GCustomListItem : GUserControl
    {
        private bool selected;

        /// <summary>A row is part of its list, not a stop of its own: the list keeps the focus, as a list box does.</summary>
        public GCustomListItem()
        {
            SetStyle(ControlStyles.Selectable, false);
        }

        public Color BorderColor { get; set; }

        /// <summary>The list holding the item.</summary>
        public new IGControlContainer Parent => base.Parent as IGControlContainer;

        public int Index => List == null ? -1 : List.Items.IndexOf(this);

        public bool Selected
        {
            get { return selected; }
            set
            {
                GCustomListBox list = List;
                if (list == null)
                {
                    SetSelected(value);
                }
                else if (value)
                {
                    list.SelectedItem = this;
                }
                else if (selected)
                {
                    list.SelectedItem = null;
                }
            }
        }

        internal GCustomListBox List => base.Parent as GCustomListBox;

        internal void SetSelected(bool value)
        {
            if (value != selected)
            {
                selected = value;
                OnSelectedChanged(new GCustomListSelectItemEventArgs());
            }
        }

        protected virtual void OnSelectedChanged(GCustomListSelectItemEventArgs e)
        {
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (!BorderColor.IsEmpty)
            {
                using (Pen pen = new Pen(BorderColor))
                {
                    e.Graphics.DrawLine(pen, 0, Height - 1, Width, Height - 1);
                }
            }
        }
    }

    public class GCustomListSelectItemEventArgs : EventArgs
    {
    }

    public class GCustomListItemCollection : Collection<GCustomListItem>
    {
        private readonly GCustomListBox owner;

        internal GCustomListItemCollection(GCustomListBox owner)
        {
            this.owner = owner;
        }

        /// <summary>Adds an item; a plain object is shown as a row with its text.</summary>
        public void Add(object value)
        {
            Insert(Count, value as GCustomListItem ?? new GListTextItem(value));
        }

        public void MoveItem(int from, int to)
        {
            GCustomListItem item = this[from];
            base.RemoveItem(from);
            base.InsertItem(to, item);
            owner.PerformLayout();
        }

        protected override void InsertItem(int index, GCustomListItem item)
        {
            base.InsertItem(index, item);
            owner.Controls.Add(item);
            owner.HookItem(item);
            owner.PerformLayout();
        }

        protected override void RemoveItem(int index)
        {
            GCustomListItem item = this[index];
            if (owner.SelectedItem == item)
            {
                owner.SelectedItem = null;
            }
            base.RemoveItem(index);
            owner.Controls.Remove(item);
            owner.PerformLayout();
        }

        protected override void ClearItems()
        {
            owner.SelectedItem = null;
            foreach (GCustomListItem item in this)
            {
                owner.Controls.Remove(item);
            }
            base.ClearItems();
            owner.PerformLayout();
        }
    }

    /// <summary>Row for a plain object put in a list: shows the object's text.</summary>
    internal class GListTextItem : GCustomListItem
    {
        private readonly object value;

        public GListTextItem(object value)
        {
            this.value = value;
            Label label = new Label { Dock = DockStyle.Fill, Text = ToString(), TextAlign = ContentAlignment.MiddleLeft, BackColor = Color.Transparent };
            GControls.Add(label);
            Height = Font.Height + 8;
        }

        public override string ToString()
        {
            return value == null ? string.Empty : value.ToString();
        }
    }

    /// <summary>Vertical list of item controls with its own scroll bar (not AutoScroll, so the items'
    /// width never fights the scroll bars).</summary>
    public class GCustomListBox : GScrollableControl
    {
        private readonly VScrollBar scrollBar = new VScrollBar { Dock = DockStyle.Right, Visible = false };
        private GCustomListItem selectedItem;
        private GScrollBars scrollBars = GScrollBars.Vertical;

        public GCustomListBox()
        {
            Items = new GCustomListItemCollection(this);
            scrollBar.ValueChanged += (sender, e) => PerformLayout();
            Controls.Add(scrollBar);
        }

        public event EventHandler SelectedIndexChanged;

        public GCustomListItemCollection Items { get; }

        public Color BorderColor { get; set; }

        public GScrollBars ScrollBars
        {
            get { return scrollBars; }
            set
            {
                scrollBars = value;
                PerformLayout();
            }
        }

        public Color HighlightBackColor { get; set; } = SystemColors.Highlight;

        public Color HighlightNoFocusBackColor { get; set; } = SystemColors.ControlDark;

        public Color HighlightForeColor { get; set; } = SystemColors.HighlightText;

        public GCustomListItem SelectedItem
        {
            get { return selectedItem; }
            set
            {
                if (value != null && !Items.Contains(value))
                {
                    value = null;
                }
                if (value == selectedItem)
                {
                    return;
                }
                GCustomListItem old = selectedItem;
                selectedItem = value;
                if (old != null)
                {
                    old.SetSelected(false);
                    Highlight(old);
                }
                if (value != null)
                {
                    value.SetSelected(true);
                    Highlight(value);
                    ScrollIntoView(value);
                }
                SelectedIndexChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public int SelectedIndex
        {
            get { return selectedItem == null ? -1 : Items.IndexOf(selectedItem); }
            set { SelectedItem = value >= 0 && value < Items.Count ? Items[value] : null; }
        }

        public void ClearSelected()
        {
            SelectedItem = null;
        }

        public int IndexFromPoint(Point point)
        {
            for (int i = 0; i < Items.Count; i++)
            {
                if (Items[i].Visible && Items[i].Bounds.Contains(point))
                {
                    return i;
                }
            }
            return -1;
        }

        public GControl GetControlAtPoint(Point point)
        {
            int index = IndexFromPoint(point);
            return index < 0 ? null : Items[index];
        }

        public GCustomListItem GetItemAt(Point point)
        {
            int index = IndexFromPoint(point);
            return index < 0 ? null : Items[index];
        }

        public void BeginUpdate()
        {
            SuspendLayout();
        }

        public void EndUpdate()
        {
            ResumeLayout(true);
        }

        /// <summary>Width left for the items beside the scroll bar.</summary>
        protected int ItemAreaWidth => ClientSize.Width - Padding.Horizontal - (scrollBar.Visible ? scrollBar.Width : 0);

        /// <summary>Places the visible items (in Items order) from y = top; returns the height they take.</summary>
        protected virtual int LayoutItems(int top)
        {
            int y = top;
            foreach (GCustomListItem item in Items)
            {
                if (item.Visible)
                {
                    item.SetBounds(Padding.Left, y, ItemAreaWidth, item.Height);
                    y += item.Height;
                }
            }
            return y - top;
        }

        protected override void OnLayout(LayoutEventArgs e)
        {
            int offset = scrollBar.Visible ? scrollBar.Value : 0;
            int height = LayoutItems(Padding.Top - offset);
            int view = Math.Max(1, ClientSize.Height - Padding.Vertical);
            bool need = scrollBars != GScrollBars.None && height > view;
            if (need != scrollBar.Visible)
            {
                scrollBar.Visible = need;
                if (!need)
                {
                    scrollBar.Value = 0;
                }
                offset = scrollBar.Visible ? scrollBar.Value : 0;
                height = LayoutItems(Padding.Top - offset);
            }
            if (ScrollBarSize.Width > 0)
            {
                scrollBar.Width = ScrollBarSize.Width;
            }
            scrollBar.LargeChange = view;
            scrollBar.SmallChange = 20;
            scrollBar.Maximum = Math.Max(0, height - 1);
            if (scrollBar.Value > Math.Max(0, height - view))
            {
                scrollBar.Value = Math.Max(0, height - view);
            }
            base.OnLayout(e);
        }

        protected override void OnMouseWheel(MouseEventArgs e)
        {
            base.OnMouseWheel(e);
            if (scrollBar.Visible)
            {
                int max = Math.Max(0, scrollBar.Maximum - scrollBar.LargeChange + 1);
                scrollBar.Value = Math.Max(0, Math.Min(max, scrollBar.Value - e.Delta / 120 * scrollBar.SmallChange * 3));
            }
        }

        private void ScrollIntoView(GCustomListItem item)
        {
            if (!scrollBar.Visible)
            {
                return;
            }
            if (item.Top < Padding.Top)
            {
                scrollBar.Value = Math.Max(0, scrollBar.Value + item.Top - Padding.Top);
            }
            else if (item.Bottom > ClientSize.Height - Padding.Bottom)
            {
                int max = Math.Max(0, scrollBar.Maximum - scrollBar.LargeChange + 1);
                scrollBar.Value = Math.Min(max, scrollBar.Value + item.Bottom - ClientSize.Height + Padding.Bottom);
            }
        }

        protected override bool IsInputKey(Keys keyData)
        {
            Keys key = keyData & Keys.KeyCode;
            return key == Keys.Up || key == Keys.Down || key == Keys.Left || key == Keys.Right || base.IsInputKey(keyData);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            int step = e.KeyCode == Keys.Up || e.KeyCode == Keys.Left ? -1 : e.KeyCode == Keys.Down || e.KeyCode == Keys.Right ? 1 : 0;
            if (step != 0 && !e.Handled && Items.Count > 0)
            {
                SelectedIndex = Math.Max(0, Math.Min(Items.Count - 1, SelectedIndex + step));
                e.Handled = true;
            }
        }

        protected override void OnEnter(EventArgs e)
        {
            base.OnEnter(e);
            if (selectedItem != null)
            {
                Highlight(selectedItem);
            }
        }

        protected override void OnLeave(EventArgs e)
        {
            base.OnLeave(e);
            if (selectedItem != null)
            {
                Highlight(selectedItem);
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (!BorderColor.IsEmpty && BorderStyle == BorderStyle.None)
            {
                ControlPaint.DrawBorder(e.Graphics, ClientRectangle, BorderColor, ButtonBorderStyle.Solid);
            }
        }

        internal void HookItem(Control control)
        {
            control.MouseDown -= ItemMouseDown;
            control.MouseDown += ItemMouseDown;
            control.MouseUp -= ItemMouseUp;
            control.MouseUp += ItemMouseUp;
            control.MouseMove -= ItemMouseMove;
            control.MouseMove += ItemMouseMove;
            control.MouseClick -= ItemMouseClick;
            control.MouseClick += ItemMouseClick;
            control.MouseDoubleClick -= ItemMouseDoubleClick;
            control.MouseDoubleClick += ItemMouseDoubleClick;
            control.MouseWheel -= ItemMouseWheel;
            control.MouseWheel += ItemMouseWheel;
            foreach (Control child in control.Controls)
            {
                HookItem(child);
            }
        }

        private void Highlight(GCustomListItem item)
        {
            bool on = item == selectedItem;
            item.BackColor = on ? (ContainsFocus ? HighlightBackColor : HighlightNoFocusBackColor) : Color.Empty;
            item.ForeColor = on ? HighlightForeColor : Color.Empty;
        }

        private MouseEventArgs ToList(object sender, MouseEventArgs e)
        {
            Point point = PointToClient(((Control)sender).PointToScreen(e.Location));
            return new MouseEventArgs(e.Button, e.Clicks, point.X, point.Y, e.Delta);
        }

        private void ItemMouseDown(object sender, MouseEventArgs e)
        {
            Control control = (Control)sender;
            while (control != null && control.Parent != this)
            {
                control = control.Parent;
            }
            Focus();
            SelectedItem = control as GCustomListItem;
            OnMouseDown(ToList(sender, e));
        }

        private void ItemMouseUp(object sender, MouseEventArgs e)
        {
            OnMouseUp(ToList(sender, e));
        }

        private void ItemMouseMove(object sender, MouseEventArgs e)
        {
            OnMouseMove(ToList(sender, e));
        }

        private void ItemMouseClick(object sender, MouseEventArgs e)
        {
            OnClick(EventArgs.Empty);
            OnMouseClick(ToList(sender, e));
        }

        private void ItemMouseDoubleClick(object sender, MouseEventArgs e)
        {
            OnDoubleClick(EventArgs.Empty);
            OnMouseDoubleClick(ToList(sender, e));
        }

        private void ItemMouseWheel(object sender, MouseEventArgs e)
        {
            OnMouseWheel(ToList(sender, e));
        }
    }

    public class GPhotoItem : GCustomListItem
    {
        /// <summary>WUL draws an item's parts in the order they were added, the last on top.</summary>
        protected override void OnControlAdded(ControlEventArgs e)
        {
            base.OnControlAdded(e);
            e.Control.BringToFront();
        }
    }

    /// <summary>Grid of photo items, each ThumbSize big, IconSpacing apart, wrapped at the view's width.</summary>
    public class GPhotoView : GCustomListBox
    {
        /// <summary>Items can be dragged onto one another; the owner reorders them on DragDrop.</summary>
        public GPhotoView()
        {
            AllowDrop = true;
        }

        public Size ThumbSize { get; set; }

        public Size IconSpacing { get; set; }

        public WUL.Forms.ThumbnailSize ThumbnailSize { get; set; }

        public bool UseMetaThumbnail { get; set; }

        public Color OutlineColor { get; set; }

        protected override int LayoutItems(int top)
        {
            int x = Padding.Left;
            int y = top;
            int rowHeight = 0;
            foreach (GCustomListItem item in Items)
            {
                if (!item.Visible)
                {
                    continue;
                }
                Size size = new Size(Math.Max(ThumbSize.Width, item.Width), Math.Max(ThumbSize.Height, item.Height));
                if (x > Padding.Left && x + size.Width > Padding.Left + ItemAreaWidth)
                {
                    x = Padding.Left;
                    y += rowHeight + IconSpacing.Height;
                    rowHeight = 0;
                }
                item.SetBounds(x, y, size.Width, size.Height);
                x += size.Width + IconSpacing.Width;
                rowHeight = Math.Max(rowHeight, size.Height);
            }
            return y + rowHeight - top;
        }
    }

    public enum ListViewGridLines
    {
        None,
        Horizontal
    }

    public delegate void GCustomListItemCheckEventHandler(object sender, GCustomListItemCheckEventArgs e);

    public class GCustomListItemCheckEventArgs : EventArgs
    {
    }

    /// <summary>The column header of a list view; it draws its columns' titles.</summary>
    public class GHeader : Control
    {
        public GHeader()
        {
            SetStyle(ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw, true);
        }

        internal List<GHeaderItem> Items { get; } = new List<GHeaderItem>();

        internal bool FullLastColumnWidth { get; set; }

        /// <summary>Width of column i, the last one stretched to the rest of the width if asked.</summary>
        internal int ColumnWidth(int i, int x, int total)
        {
            return FullLastColumnWidth && i == Items.Count - 1 ? Math.Max(0, total - x) : Items[i].Width;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            int x = 0;
            for (int i = 0; i < Items.Count; i++)
            {
                GHeaderItem column = Items[i];
                int width = ColumnWidth(i, x, Width);
                TextFormatFlags align = column.TextAlign == HorizontalAlignment.Center ? TextFormatFlags.HorizontalCenter
                    : column.TextAlign == HorizontalAlignment.Right ? TextFormatFlags.Right : TextFormatFlags.Left;
                TextRenderer.DrawText(e.Graphics, column.Text, column.Font ?? Font, new Rectangle(x, 0, width, Height), ForeColor,
                    align | TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis);
                x += width;
            }
        }

        public class GHeaderItem
        {
            public string Name { get; set; }

            public string Text { get; set; }

            public Font Font { get; set; }

            public HorizontalAlignment TextAlign { get; set; }

            public int Width { get; set; } = 60;

            public bool AllowResize { get; set; } = true;
        }
    }

    /// <summary>A list view: a column header above a list box of GCustomListViewItem rows.</summary>
    public class GCustomListView : GControl
    {
        private readonly GHeader header = new GHeader();
        private readonly GCustomListBox list = new GCustomListBox();
        private ColumnHeaderStyle headerStyle = ColumnHeaderStyle.Clickable;

        public GCustomListView()
        {
            header.Dock = DockStyle.Top;
            header.Height = 24;
            list.Dock = DockStyle.Fill;
            list.KeyDown += (sender, e) => OnKeyDown(e);
            Controls.Add(list);
            Controls.Add(header);
        }

        public event GCustomListItemCheckEventHandler ItemCheck;

        public List<GHeader.GHeaderItem> Columns => header.Items;

        public GCustomListItemCollection Items => list.Items;

        public GCustomListViewItem SelectedItem
        {
            get { return list.SelectedItem as GCustomListViewItem; }
            set { list.SelectedItem = value; }
        }

        public int HeaderHeight
        {
            get { return headerStyle == ColumnHeaderStyle.None ? 0 : header.Height; }
            set { header.Height = value; }
        }

        public ColumnHeaderStyle HeaderStyle
        {
            get { return headerStyle; }
            set
            {
                headerStyle = value;
                header.Visible = value != ColumnHeaderStyle.None;
            }
        }

        public string HeaderSkin { get; set; }

        public bool CheckBoxes { get; set; }

        public ListViewGridLines GridLines { get; set; }

        public bool FullHorizontalLines { get; set; }

        public bool FullLastColumnWidth
        {
            get { return header.FullLastColumnWidth; }
            set { header.FullLastColumnWidth = value; }
        }

        public Color BorderColor
        {
            get { return list.BorderColor; }
            set { list.BorderColor = value; }
        }

        public GScrollBars ScrollBars
        {
            get { return list.ScrollBars; }
            set { list.ScrollBars = value; }
        }

        public Size ScrollBarSize
        {
            get { return list.ScrollBarSize; }
            set { list.ScrollBarSize = value; }
        }

        public void BeginUpdate()
        {
            list.BeginUpdate();
        }

        public void EndUpdate()
        {
            list.EndUpdate();
        }

        internal GHeader Header => header;

        internal void OnItemCheck(GCustomListViewItem item)
        {
            ItemCheck?.Invoke(this, new GCustomListItemCheckEventArgs());
        }
    }

    public class GCustomListViewSubItem : GUserControl
    {
    }

    /// <summary>A list view row: its SubItems sit in the view's columns; with CheckBoxes on, the first
    /// sub-item gets the row's check box.</summary>
    public class GCustomListViewItem : GCustomListItem
    {
        private bool isChecked;
        private GCheckBox checkBox;

        public List<GCustomListViewSubItem> SubItems { get; } = new List<GCustomListViewSubItem>();

        public View View { get; set; }

        public bool Checked
        {
            get { return isChecked; }
            set
            {
                if (value == isChecked)
                {
                    return;
                }
                isChecked = value;
                if (checkBox != null)
                {
                    checkBox.Checked = value;
                }
                ListView?.OnItemCheck(this);
            }
        }

        public CheckState CheckState
        {
            get { return isChecked ? CheckState.Checked : CheckState.Unchecked; }
            set { Checked = value != CheckState.Unchecked; }
        }

        private GCustomListView ListView => List?.Parent as GCustomListView;

        protected virtual void ConfigureCheckBox(GCheckBox checkBox)
        {
            InitCheckBox(checkBox);
        }

        /// <summary>Ties the check box to Checked and puts it in the first sub-item.</summary>
        protected void InitCheckBox(GCheckBox checkBox)
        {
            this.checkBox = checkBox;
            checkBox.Checked = isChecked;
            checkBox.CheckedChanged += (sender, e) => Checked = checkBox.Checked;
            if (SubItems.Count > 0)
            {
                SubItems[0].GControls.Add(checkBox);
            }
            else
            {
                GControls.Add(checkBox);
            }
        }

        protected override void OnParentChanged(EventArgs e)
        {
            base.OnParentChanged(e);
            GCustomListView view = ListView;
            if (view != null && view.CheckBoxes && checkBox == null)
            {
                ConfigureCheckBox(new GCheckBox());
            }
        }

        protected override void OnLayout(LayoutEventArgs e)
        {
            GCustomListView view = ListView;
            if (view != null)
            {
                int x = 0;
                for (int i = 0; i < SubItems.Count; i++)
                {
                    int width = i < view.Columns.Count ? view.Header.ColumnWidth(i, x, Width) : SubItems[i].Width;
                    SubItems[i].SetBounds(x, 0, width, Height);
                    x += width;
                }
            }
            base.OnLayout(e);
        }
    }
}
