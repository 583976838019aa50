/*
 * Runs one media conversion as a task. Start on the base class sets the Working state and calls
 * Run, which looks up the chosen format, copies its settings into a ConversionProfile, then
 * creates and starts a ConverterTaskItem for the source file. Pause, Resume and Cancel all act on
 * that converter, which stays in the converter field until the run completes or is canceled, while
 * a one-second timer counts the elapsed time. On completion the item rewrites its media info to
 * describe the output file and sets Success or Failed. Each instance also polls a static queue
 * shared by all instances and deletes queued subtitle picture files one at a time.
 */
using GarbeMex.Format;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Timers;
using ZALRELIN.Common;

namespace GarbeMex.Convert
{
    [Serializable]
    public partial class ConvertTaskItem : GarbeMex.TaskItem, ITaskItem
    {
        /// <summary>
        /// Fires every second while a conversion runs. System.Timers.Timer raises Elapsed on a
        /// thread-pool thread, so OnConvertTimeEllapsed subscribers are not called on the UI
        /// thread.
        /// </summary>
        private Timer timer;
        /// <summary>
        /// Started in InitTimer and never stopped here, so each instance polls the shared delete
        /// queue every five seconds for as long as it exists.
        /// </summary>
        private Timer deleteFileTimer;
        /// <summary>
        /// Counts seconds across pauses. It is reset only when a fresh run starts or the task is
        /// canceled.
        /// </summary>
        private int elapsedSeconds;

        /// <summary>
        /// Shared by every instance and guarded by a lock on the queue itself. Completion handlers
        /// add file paths to it, and the deleteFileTimer of any instance removes them.
        /// </summary>
        static private Queue deleteList = new Queue();

        /// <summary>
        /// When set, the converter's subtitle picture file is queued for deletion once its
        /// conversion completes.
        /// </summary>
        protected bool deleteSubPicFile;
        /// <summary>
        /// When set, Run passes the new converter to ConverterTaskItem.DefaultHandler.a before
        /// starting it.
        /// </summary>
        protected bool oneClickConvertTask = false;
        protected string outputFileName = string.Empty;

        /// <summary>
        /// Non-null only from the start of a conversion until it completes or is canceled. Run uses
        /// this to decide between resuming and starting afresh.
        /// </summary>
        private ConverterTaskItem converter;

        /// <summary>
        /// Initialized here so UpdateMediaInfo has a profile even before any run. Run replaces it
        /// whenever a conversion starts from scratch.
        /// </summary>
        private ConversionProfile encParams = new ConversionProfile();

        public ConvertTaskItem() : base()
        {
            this.InitTimer();
        }

        public ConvertTaskItem(ISettingsStore mediaInfo)
            : base(mediaInfo)
        {
            this.InitTimer();
        }

        public ProgressChangedEventHandler OnProgressChanged { get; set; }

        public Action<int> OnConvertTimeEllapsed { get; set; }

        public int FormatID { get; set; }

        public bool MergerSubtitle { get; set; }

        #region Timer Event

        private void InitTimer()
        {
            this.timer = new Timer(1000);
            this.timer.Elapsed += new ElapsedEventHandler(this.timer_Elapsed);

            this.deleteFileTimer = new Timer(5000);
            this.deleteFileTimer.Elapsed += new ElapsedEventHandler(this.deleteFileTimer_Elapsed);
            this.deleteFileTimer.Start();
        }

        /// <summary>
        /// Handles at most one file per tick. The head of the queue is dequeued only when
        /// DeleteFile returns true, so a file that cannot be deleted yet stays in front and is
        /// retried five seconds later, and every file behind it waits.
        /// </summary>
        private void deleteFileTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            lock (deleteList)
            {
                if (deleteList.Count == 0) return;
                string file = deleteList.Peek().ToString();
                if (AppHelpers.DeleteFile(file, AppStartup.GetShutdownRequested()) && deleteList.Count > 0) deleteList.Dequeue();
            }
        }

        private void timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            this.elapsedSeconds++;
            if (this.OnConvertTimeEllapsed != null)
            {
                this.OnConvertTimeEllapsed(this.elapsedSeconds);
            }
        }

        /// <summary>
        /// The count changes only in timer_Elapsed, one interval after Start, so a run started with
        /// a reset reports 1 on its first tick.
        /// </summary>
        private void StartTimer(bool resetValue = false)
        {
            this.timer.Start();
            if (resetValue)
                this.elapsedSeconds = 0;
        }

        private void StopTimer(bool resetValue = false)
        {
            this.timer.Stop();
            if (resetValue)
                this.elapsedSeconds = 0;
        }
        #endregion

        #region Overrides task methods

        /// <summary>
        /// The base call marks the task Paused even when there is no converter. The timer stops
        /// without a reset, so Resume continues the same count.
        /// </summary>
        public override void Pause()
        {
            base.Pause();
            if (this.converter == null)
            {
                return;
            }
            this.converter.TryPause();
            this.StopTimer(false);
        }

        /// <summary>
        /// The base sets Working and calls Run. Run finds the converter still held and takes its
        /// resume branch instead of starting a new conversion.
        /// </summary>
        public override void Resume()
        {
            base.Resume();
        }

        /// <summary>
        /// Clearing the converter makes the next Run start a new conversion rather than resume, and
        /// the elapsed count goes back to zero.
        /// </summary>
        public override void Cancel()
        {
            base.Cancel();
            if (this.converter == null)
            {
                return;
            }
            this.converter.Cancel();
            this.converter = null;
            this.StopTimer(true);
        }

        public override void Run()
        {
            // A converter is still held after a pause: counting continues from the kept value and
            // the converter is resumed.
            if (this.converter != null)
            {
                this.StartTimer(false);
                this.converter.TryResume();
                return;
            }

            this.StartTimer(true);
            // FormatID must name a format known to FormatCatalog.Instance, because the result is
            // used directly.
            GarbeMex.Format.TFormatItem fmtItem = FormatCatalog.Instance.FindFormat(this.FormatID);
            fmtItem.SelResolution = this.mediaInfo.GetResolution();
            this.encParams = new ConversionProfile();
            this.GetEncParamsFromFormatItem(fmtItem, ref this.encParams);
            // StartConvertFile attaches the progress and completion handlers before Start is
            // called below, so no event from this run arrives unhandled.
            this.converter = this.StartConvertFile(new PathMediaSource(mediaInfo.GetName()), this.encParams);
            if (this.oneClickConvertTask)
            {
                ConverterTaskItem.DefaultHandler.a(this.converter);
            }
            this.converter.Start();
        }

        /// <summary>
        /// Video settings are copied only when the format has video, and audio settings only when
        /// it has audio. Otherwise the profile keeps its own values, and UpdateMediaInfo skips a
        /// width or height of zero.
        /// </summary>
        private void GetEncParamsFromFormatItem(GarbeMex.Format.TFormatItem fmtItem, ref ConversionProfile encParams)
        {
            encParams.SetFourCC(fmtItem.FourCC);
            encParams.SetFormatExt(fmtItem.FormatExt);

            if (fmtItem.HasVideo)
            {
                encParams.SetVideoFourCC(fmtItem.VideoFourCC);
                encParams.SetVideoBitRate(fmtItem.VideoBitRate);
                encParams.SetFrameRate(fmtItem.FrameRate);
                encParams.SetHeight(fmtItem.VideoSize.Height);
                encParams.SetWidth(fmtItem.VideoSize.Width);
            }
            if (fmtItem.HasAudio)
            {
                encParams.SetAudioFourCC(fmtItem.AudioFourCC);
                encParams.SetAudioBitRate(fmtItem.AudioBitRate);
                encParams.SetChannel(fmtItem.Channel);
                encParams.SetSampleRate(fmtItem.SampleRate);
            }
        }

        protected virtual string GetSavePath()
        {
            return AppSettings.Instance.GetPathSettings().GetConvertedSavePath();
        }

        private ConverterTaskItem StartConvertFile(ConversionSource sourceMedia, ConversionProfile encodeParams)
        {
            ConvertOptions targetMedia = new ConversionRequest(encodeParams);
            // Builds the output path from the source's base name plus the profile's OutputExt,
            // placed in the save folder and made unique by GetUniqueFilePath. For example, source
            // clip.avi with OutputExt .mp4 gives the candidate clip.mp4 in the converted save
            // path.
            this.outputFileName = AppHelpers.GetUniqueFilePath(this.GetSavePath(), Path.GetFileNameWithoutExtension(mediaInfo.GetName()) + encodeParams.OutputExt);

            FileInfo info = new FileInfo(this.outputFileName);
            targetMedia.SetOutputFolder(info.DirectoryName);

            // remainRef stays 0 unless ConfirmationDialog.smethod_1 returns false; in that case it
            // is a third of the source duration. Multiplying by 1d keeps the division fractional,
            // so a duration of 100 gives 33.33… rather than 33.
            double remainRef = 0;
            if (!ConfirmationDialog.smethod_1())
            {
                remainRef = (mediaInfo.GetDuration() * 1d) / 3;
            }
            ConverterTaskItem converter = new ConverterTaskItem(sourceMedia, this.outputFileName, targetMedia, remainRef, this.MergerSubtitle);
            converter.AddProgressChangedHandler(taskItem_OnProgressChanged);
            converter.AddCompletedHandler(taskItem_OnConvertCompleted);

            return converter;
        }

        /// <summary>
        /// Re-raises converter progress with this task item as the sender, so listeners see the
        /// task rather than the converter.
        /// </summary>
        private void taskItem_OnProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            if (this.OnProgressChanged != null)
            {
                this.OnProgressChanged(this, e);
            }
        }

        /// <summary>The run has ended: the item now shows the output file, or the failure; a later Start converts again.</summary>
        private void taskItem_OnConvertCompleted(object sender, AnalyseEventArgs e)
        {
            // Ignores a completion from any converter other than the current one, such as one that
            // Cancel has already cleared.
            if (sender != this.converter)
            {
                return;
            }
            this.StopTimer(false);
            if (this.deleteSubPicFile && !string.IsNullOrEmpty(this.converter.SubPicFileName))
            {
                lock (deleteList)
                {
                    deleteList.Enqueue(this.converter.SubPicFileName);
                }
            }
            this.converter = null;
            if (e.State == PlatformState.Succeeded)
            {
                // Media info is rewritten before the Success state is set, so NotifyEvent
                // listeners already see the output file's details.
                this.UpdateMediaInfo();
                ((ITaskItem)this).SetState(ItemState.Success);
            }
            else
            {
                Logger.Write("Convert failed: " + this.mediaInfo.GetName() + " " + e.Error, LogLevel.Error);
                ((ITaskItem)this).SetState(ItemState.Failed);
            }
        }

        protected virtual void UpdateMediaInfo()
        {
            if (mediaInfo == null)
                return;

            mediaInfo.SetName(this.outputFileName);

            // Uses the same condition as StartConvertFile, so the recorded duration becomes a
            // third of the source's whenever remainRef was computed that way.
            if (!ConfirmationDialog.smethod_1())
            {
                mediaInfo.SetDuration(
                    (mediaInfo.GetDuration() * 1d) / 3);
            }
            if (this.encParams != null)
            {
                // For example, OutputExt ".mp4" becomes format "MP4", and a 1280 by 720 profile
                // becomes resolution "1280 * 720". A zero width or height leaves the previous
                // resolution in place.
                mediaInfo.SetFormat(this.encParams.OutputExt.ToUpper().Replace(".", ""));
                if (this.encParams.VideoWidth != 0 && this.encParams.VideoHeight != 0)
                {
                    mediaInfo.SetResolution(string.Format("{0} * {1}", this.encParams.VideoWidth, this.encParams.VideoHeight));
                }
            }
            // Runs after the resolution step, so an audio output clears whatever resolution was
            // just set.
            if (AppHelpers.IsAudioFile(mediaInfo.GetName()))
            {
                mediaInfo.SetResolution(String.Empty);
                mediaInfo.SetHasVideo(false);
                mediaInfo.SetThumbnailPath(String.Empty);
            }
        }

        #endregion
    }
}
