/*
 * Base class for queued tasks. It holds the media info, where the task came from and its state,
 * and raises NotifyEvent whenever the state is set. The public Start, PauseTask, ResumeTask and
 * CancelTask methods call the virtual Run, Pause, Resume and Cancel. Overrides must call the base
 * methods so the state still changes.
 */
using System;
using System.Xml;
using GarbeMex;

namespace GarbeMex
{
    [Serializable]
    public partial class TaskItem : ITaskItem
    {
        protected ISettingsStore mediaInfo;
        private string fileName;
        private ItemState itemState;
        private TaskFrom taskFrom;

        public TaskItem()
        {
        }

        public TaskItem(ISettingsStore mediaInfo)
            : this()
        {
            this.mediaInfo = mediaInfo;
        }

        public TaskItem(string fileName)
            : this()
        {
            this.mediaInfo = new LocalMediaInfo(fileName);
        }

        TaskFrom ITaskItem.GetFrom()
        {
            return this.taskFrom;
        }

        void ITaskItem.SetFrom(TaskFrom value)
        {
            this.taskFrom = value;
        }

        ItemState ITaskItem.GetState()
        {
            return this.itemState;
        }

        void ITaskItem.SetState(ItemState value)
        {
            this.itemState = value;
            // The event is raised even when the value is unchanged, and always with null event
            // args, so handlers must not read them.
            EventHandler<EventArgs> handler = this.NotifyEvent;
            if (handler != null)
            {
                handler(this, null);
            }
        }

        public event EventHandler<EventArgs> NotifyEvent;

        ISettingsStore ITaskItem.GetMediaInfo()
        {
            return this.mediaInfo;
        }
        public virtual void Remove()
        {
        }

        /// <summary>
        /// The state becomes Working before Run, so listeners see the change before any work
        /// begins.
        /// </summary>
        public void Start()
        {
            ((ITaskItem)this).SetState(ItemState.Working);
            this.Run();
        }

        public void PauseTask()
        {
            this.Pause();
        }

        public void ResumeTask()
        {
            this.Resume();
        }

        public void CancelTask()
        {
            this.Cancel();
        }

        /// <summary>Does the task's work; a resumed task runs again and carries on where it paused.</summary>
        public virtual void Run()
        {
        }

        public virtual void Pause()
        {
            ((ITaskItem)this).SetState(ItemState.Paused);
        }

        /// <summary>
        /// Calls Run again; the override decides whether that continues paused work or starts over.
        /// </summary>
        public virtual void Resume()
        {
            ((ITaskItem)this).SetState(ItemState.Working);
            this.Run();
        }

        public virtual void Cancel()
        {
            ((ITaskItem)this).SetState(ItemState.None);
        }
        /// <summary>
        /// Returns an empty string when the attribute is absent.
        /// </summary>
        protected string GetAttributeValue(XmlNode xmlNode, string attrName)
        {
            if (xmlNode.Attributes[attrName] != null)
            {
                return xmlNode.Attributes[attrName].Value;
            }
            return string.Empty;
        }
    }
}
