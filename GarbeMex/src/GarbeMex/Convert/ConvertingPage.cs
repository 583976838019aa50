using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using GarbeMex.Dialogs;
using WUL.Ctrls;
using WUL.Localization;

namespace GarbeMex.Convert
{
    /// <summary>
    /// The Convert tab: the local media files to convert, one ConvertItem row each.
    /// </summary>
    public class ConvertingPage : BasePage
    {
        private GButton btnAddFiles;
        private GCustomListBox lbTasks;

        public ConvertingPage()
        {
            // Instance returns the page built last. It is set before the controls are built.
            Instance = this;
            InitializeComponent();
        }

        public static ConvertingPage Instance { get; private set; }

        /// <summary>Reads the files' media info while "Loading data!" shows, then lists each file.</summary>
        public void AddFiles(string[] files)
        {
            // Filled inside LoadData. Rows are added only after ShowDialog returns, so none are
            // listed while the files are still being read.
            List<ConvertTaskItem> tasks = new List<ConvertTaskItem>();
            using (ImportDataForm form = new ImportDataForm())
            {
                form.LoadData = () =>
                {
                    foreach (string file in files)
                    {
                        tasks.Add(new ConvertTaskItem(new LocalMediaInfo(file)));
                    }
                    return true;
                };
                form.ShowDialog(FindForm());
            }
            // Every file gets its own row. An empty selection adds none, and a file chosen twice
            // is listed twice.
            foreach (ConvertTaskItem task in tasks)
            {
                ((ITaskItem)task).SetFrom(TaskFrom.Add);
                AddTask(task);
            }
        }

        /// <summary>Lists a task as a row; its Start button chooses the format and converts.</summary>
        public ConvertItem AddTask(ConvertTaskItem task)
        {
            ConvertItem row = new ConvertItem(task);
            // The row reports to the main form that is active when the row is added.
            row.OperaterNotifyEvent += AppStartup.GetActiveMainForm().OnItemOperation;
            // Pause must stay at index 0 and Resume at 1, because the Opening handler enables them
            // by position.
            ContextMenuStrip menu = new ContextMenuStrip();
            menu.Items.Add(ML.GetText("INF_Pause", "Pause"), null, (s, e) => ((IBrowserPage)row).PauseTask());
            menu.Items.Add(ML.GetText("INF_Resume", "Resume"), null, (s, e) => ((IBrowserPage)row).ResumeTask());
            menu.Opening += (s, e) =>
            {
                menu.Items[0].Enabled = ((ITaskItem)task).GetState() == ItemState.Working;
                menu.Items[1].Enabled = ((ITaskItem)task).GetState() == ItemState.Paused;
            };
            row.ContextMenuStrip = menu;
            lbTasks.Items.Add(row);
            return row;
        }

        private void btnAddFiles_Click(object sender, EventArgs e)
        {
            using (OpenFileDialog dialog = new OpenFileDialog())
            {
                dialog.Multiselect = true;
                dialog.Title = ML.GetText("INF_AddFiles", "Add Files");
                // Cancelling the dialog adds nothing.
                if (dialog.ShowDialog(FindForm()) == DialogResult.OK)
                {
                    AddFiles(dialog.FileNames);
                }
            }
        }

        private void InitializeComponent()
        {
            this.btnAddFiles = new GButton();
            this.lbTasks = new GCustomListBox();
            Panel pnlTop = new Panel();
            this.SuspendLayout();
            pnlTop.Dock = DockStyle.Top;
            pnlTop.Height = 40;
            pnlTop.Padding = new Padding(8);
            this.btnAddFiles.Dock = DockStyle.Left;
            this.btnAddFiles.Width = 110;
            this.btnAddFiles.Text = ML.GetText("INF_AddFiles", "Add Files");
            this.btnAddFiles.Click += new EventHandler(this.btnAddFiles_Click);
            pnlTop.Controls.Add(this.btnAddFiles);
            this.lbTasks.Dock = DockStyle.Fill;
            this.Controls.Add(this.lbTasks);
            this.Controls.Add(pnlTop);
            this.Name = "ConvertingPage";
            this.Size = new Size(900, 560);
            this.ResumeLayout(false);
        }
    }
}
