/*
 * Runs one media conversion as a background task and reports its progress. OnExecute checks the
 * profile, then builds the converter: it adds the sources, copies the output profile, checks disk
 * space, and starts the converter. The caller then waits on a done event that is set by the
 * converter's event sink on completion, failure or cancel, by Cancel, or once a requested length
 * has been reached. Two watchdog threads can release the converter: one after three minutes
 * without progress, one when stopping and disposing take more than three seconds. Pause and resume
 * calls share the convertPause flag with both watchdogs. After a successful run, the source files
 * can be deleted and the output folder opened.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using WsConverter;
using WsMultimedia;
using StreamHelper;
using WUL.Configuration;
using WUL.Localization;
using Multimedia;
using Tasks;
using MobileDevice;
using DownloadMgr;

namespace ZALRELIN.Common
{
    /// <summary>
    /// The converter is a COM object that is created per run in InitConverter and released in
    /// DisposeConverter. Its callbacks arrive through ConverterEventSink.
    /// </summary>
    public class ConverterTaskItem : AnalyseRunner
    {
        //fields
        ICollection<ConversionSource> sources;
        /// <summary>
        /// Output profile and post-task options, checked with IsInvalid in every parameterized
        /// constructor.
        /// </summary>
        ConvertOptions convertSettings;
        /// <summary>
        /// Live converter for the current run; null before InitConverter and after
        /// DisposeConverter.
        /// </summary>
        IMediaConverter converter;
        /// <summary>
        /// Output target; when it is set, InitConverter sends output through a StorageOutputTarget
        /// wrapping it.
        /// </summary>
        IStorage storage;

        string outputFileName;

        /// <summary>
        /// Set to wake DoConvert's wait loop; it is closed and nulled when the loop ends, so late
        /// signals skip it.
        /// </summary>
        AutoResetEvent convertDoneEvent;

        /// <summary>
        /// Set in OnExecute; CalcRemainingTime returns MaxValue while it still holds the default.
        /// </summary>
        DateTime startTime;

        bool convertOk;

        /// <summary>
        /// Set to BadOutputPath by CheckDiskSpace; otherwise it keeps its default.
        /// </summary>
        ConvertErrorReason errorReason;

        /// <summary>
        /// Tick count at which the stop watchdog started; that thread gives up after 3000 ms.
        /// </summary>
        long stopMonitorStartTicks;

        /// <summary>
        /// Tick count of the last progress, or of the last pause tick; the progress watchdog
        /// releases the converter 180000 ms (three minutes) after it.
        /// </summary>
        long converterTimeOut;

        /// <summary>
        /// Keeps the stop watchdog looping; DoConvert clears it once stopping and disposing have
        /// finished.
        /// </summary>
        private bool killConvertProcess = true;

        private object pauseLock = new object();

        private object resumeLock = new object();

        /// <summary>
        /// Set when the requested length is reached, so DoConvert leaves its loop and stops the
        /// converter.
        /// </summary>
        bool manuStop;

        /// <summary>
        /// Sum of the source durations added in InitConverter.
        /// </summary>
        double totalLength;
        /// <summary>
        /// Length to convert; 0 means the whole total, so InitConverter replaces it with
        /// totalLength.
        /// </summary>
        double convertLength;

        /// <summary>
        /// True while paused; both watchdogs then keep waiting instead of timing out.
        /// </summary>
        bool convertPause;
        /// <summary>
        /// Subtitle file handed to the encoder; null unless a constructor was asked for one.
        /// </summary>
        string subPicFileName;

        public static readonly IDefaultHandler DefaultHandler = new DefaultHandler();

        //properties
        public string OutputFileName
        {
            get
            {
                return outputFileName;
            }
        }

        public string SubPicFileName
        {
            get
            {
                return subPicFileName;
            }
        }

        public ConvertErrorReason ErrorReason
        {
            get
            {
                return errorReason;
            }
        }

        /// <summary>
        /// Assumes a steady rate. Example: 25 percent after 60 s is 25/60 ≈ 0.417 percent per
        /// second, so the remaining 75 percent takes 75/0.417 = 180 s.
        /// </summary>
        public TimeSpan CalcRemainingTime
        {
            get
            {
                if ((Percent > 0)&& (startTime!=default(DateTime)))
                {
                    double currentsecond = DateTime.Now.Subtract(startTime).TotalSeconds;
                    return TimeSpan.FromSeconds((100 - Percent) / ((double)Percent / currentsecond));
                }

                // With no progress yet or no start time, no estimate is possible, so MaxValue is
                // returned.
                return TimeSpan.MaxValue;
            }
        }

        //ctor
        public ConverterTaskItem()
        {
            // Turns off the base runner's wait handle for every constructor, since each chains to
            // this one.
            UseWaitHandle = false;
        }

        /// <summary>
        /// Wraps a file path as the only source and writes a FileStorage into OutputFileDir, named
        /// after the input with the profile's extension.
        /// </summary>
        public ConverterTaskItem(string input, ConvertOptions convertSettings, double convertLength = 0, bool getsubpic = false)
            : this()
        {
            this.convertLength = convertLength;
            sources = new ConversionSource[] { 
                new PathMediaSource(input)
            };

            if (getsubpic)
            {
                // The subtitle file sits beside the input: "a.mkv" gives "a.srt".
                subPicFileName = Path.ChangeExtension(input, ".srt");
            }

            this.convertSettings = convertSettings;

            ConversionProfile profile = convertSettings.AVSettings;
            // Throws after the fields are assigned, so a bad profile fails during construction
            // rather than at run time.
            if (convertSettings.IsInvalid)
            {
                throw new ArgumentException("argument 'inputFiles' error.");
            }

            // E.g. folder "out", input "C:\v\clip.avi" and extension "mp4" give "out\clip.mp4".
            outputFileName = GetOutputFileName(convertSettings.OutputFileDir, Path.GetFileName(input), profile.OutputExt);
            storage = new FileStorage(outputFileName);
        }

        /// <summary>
        /// Uses the caller's storage as the output; the reported file name comes from
        /// OutputPathBuilder.
        /// </summary>
        public ConverterTaskItem(ConversionSource source, IStorage outputStorage, ConvertOptions convertSettings, double convertLength = 0, bool getsubpic = false)
            : this()
        {
            this.convertLength = convertLength;
            sources = new ConversionSource[] {
                source
            };

            if (getsubpic)
            {
                // With getsubpic set, the source is read as LocalMedia, and a subtitle is used
                // only when its VideoFile is non-empty.
                LocalMedia localMedia = source as LocalMedia;

                if (!string.IsNullOrEmpty(localMedia.VideoFile))
                {
                    subPicFileName = Path.ChangeExtension(localMedia.VideoFile, ".srt");
                }
            }

            this.convertSettings = convertSettings;


            if (convertSettings.IsInvalid)
            {
                throw new ArgumentException("argument 'inputFiles' error.");
            }

            outputFileName = OutputPathBuilder.GetOutputFullPath(outputStorage);
            storage = outputStorage;
        }

       /// <summary>
       /// Writes to the exact output path given, through a FileStorage.
       /// </summary>
       public ConverterTaskItem(ConversionSource source, string output, ConvertOptions convertSettings, double convertLength = 0, bool getsubpic = false)
            : this()
        {
            this.convertLength = convertLength;
            sources = new ConversionSource[] {
                source
            };

            if (getsubpic)
            {
                LocalMedia localMedia = source as LocalMedia;

                if (!string.IsNullOrEmpty(localMedia.VideoFile))
                {
                    subPicFileName = Path.ChangeExtension(localMedia.VideoFile, ".srt");
                }
            }

            this.convertSettings = convertSettings;


            if (convertSettings.IsInvalid)
            {
                throw new ArgumentException("argument 'inputFiles' error.");
            }

            storage = new FileStorage(output);

            outputFileName = output;
        }
        //methods

        protected override void OnFinishing(bool disposeManagedResources)
        {
            // The converter is released only on the managed-dispose path.
            if (disposeManagedResources)
            {
                DisposeConverter();
            }
            base.OnFinishing(disposeManagedResources);
        }

        /// <summary>
        /// Releases the converter at most once per instance that is set; the watchdog threads, the
        /// task end and the stop path all call this.
        /// </summary>
        private void DisposeConverter()
        {
            if (converter != null)
            {
                IMediaConverter tmp = converter;
                // The field is cleared before releasing, so a later call finds null and skips the
                // release.
                converter = null;
                try
                {
                    // Detaching the sink first stops further callbacks into this task during and
                    // after the release.
                    tmp.Progress = null;

                    ComReleaser.BestReleaseComObject(tmp);
                }
                catch (Exception ex)
                {
                    // Release failures are logged and swallowed, so shutdown continues.
                    Logger.Publish(ex);
                }
            }
        }

        private string GetOutputFileName(string fileFolder, string fileName, string fileExt)
        {
            string tmpfileName = Path.GetFileNameWithoutExtension(fileName);
            // Adds a dot only when the extension lacks one. "clip" with "mp4" or ".mp4" both give
            // "clip.mp4"; a null or empty extension gives "clip".
            if ((!string.IsNullOrEmpty(fileExt)) && (fileExt.Length > 0) && (fileExt[0] != '.'))
                tmpfileName = tmpfileName + "." + fileExt;
            else
                tmpfileName = tmpfileName + fileExt;

            return Path.Combine(fileFolder, tmpfileName);
        }

        /// <summary>
        /// Passes the optional subtitle file with fixed placement values; it is called after the
        /// profile copy in InitConverter.
        /// </summary>
        private void SetConverterParams(IEncoderSettings conv)
        {
            conv.SubFileName = subPicFileName;
            conv.SubPercentage = 0;
            conv.SubPicInfo.VedioStreamIndex = 1;
            conv.SubPicInfo.FontSize = 20;
        }

        /// <summary>
        /// Returns false when the profile cannot produce output. That means: no format, neither
        /// codec set, a video codec without a bit rate or frame rate, or an audio codec without a
        /// bit rate, channels or sample rate. An audio-only profile with all audio fields set
        /// passes.
        /// </summary>
        private bool CheckEncoderParams(ConversionProfile audioVideoSettings)
        {
            if (audioVideoSettings.Format == 0)
            {
                return false;
            }
            else
            {
                if (audioVideoSettings.VideoCodec == 0 && audioVideoSettings.AudioCodec == 0)
                {
                    return false;
                }
            }

            if (audioVideoSettings.VideoCodec != 0)
            {
                if (audioVideoSettings.VideoBitRate == 0 || audioVideoSettings.FrameRate == 0)
                {
                    return false;
                }
            }

            if (audioVideoSettings.AudioCodec != 0)
            {
                if (
                    audioVideoSettings.AudioBitRate == 0 ||
                    audioVideoSettings.AudioChannels == 0 ||
                    audioVideoSettings.SampleRate == 0)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Takes the largest width and height independently across sources with video. Sources of
        /// 1920×800 and 1440×1080 give 1920×1080; no video at all gives Size.Empty.
        /// </summary>
        private Size GetMaxVideoSize(IMediaConverter mediaConverter)
        {
            Size maxSize = Size.Empty;
            if (mediaConverter != null && mediaConverter.Sources.Count > 0)
            {
                for (int i = 0; i < mediaConverter.Sources.Count; i++)
                {
                    Size size;
                    StreamInfo source = mediaConverter.Sources[i];
                    VideoStreamInfo videoStream = source.VideoStream;
                    if (videoStream == null)
                    {
                        continue;
                    }
                    size = new Size(videoStream.Width, videoStream.Height);
                    if (size.Width > maxSize.Width)
                    {
                        maxSize.Width = size.Width;
                    }
                    if (size.Height > maxSize.Height)
                    {
                        maxSize.Height = size.Height;
                    }
                }
            }
            return maxSize;
        }

        /// <summary>
        /// Must run after the sources are added, because the frame size is read from
        /// converter.Sources.
        /// </summary>
        private void CopyParamToConverter(IOutputProfile outputProfile, ConversionProfile audioVideoSettings)
        {
            outputProfile.Format = audioVideoSettings.Format;
            outputProfile.SoundOnly = false;

            // A zero video codec disables video, and the whole video block below is skipped.
            outputProfile.VideoDisabled = (audioVideoSettings.VideoCodec == 0);
            IVideoSettings video;
            Size sourceSize;
            if (audioVideoSettings.VideoCodec != 0)
            {
                video = outputProfile.Video;
                video.Codec = audioVideoSettings.VideoCodec;
                video.BitRate = audioVideoSettings.VideoBitRate;
                video.FourCc = FourCcCodec.H264;
                video.Level = 12;
                video.FrameRate = audioVideoSettings.FrameRate;
                sourceSize = GetMaxVideoSize(this.converter);
                // The original size is used only when asked for and known.
                if (audioVideoSettings.UseOriginalVideoSize
                    && sourceSize.Width > 0 && sourceSize.Height > 0)
                {
                    video.Width = sourceSize.Width;
                    video.Height = sourceSize.Height;
                }
                else
                {
                    // A requested size is used only when the source is at least that big in both
                    // dimensions, so nothing is upscaled. A 1280×720 request on a 1920×1080 source
                    // is kept; on a 640×480 source, 640×480 is used.
                    if (audioVideoSettings.VideoWidth > 0 && audioVideoSettings.VideoHeight > 0
                        && sourceSize.Width >= audioVideoSettings.VideoWidth 
                        && sourceSize.Height >= audioVideoSettings.VideoHeight)
                    {
                        video.Width = audioVideoSettings.VideoWidth;
                        video.Height = audioVideoSettings.VideoHeight;
                    }
                    else
                    {
                        video.Width = sourceSize.Width;
                        video.Height = sourceSize.Height;
                    }
                }
                video.BitRateMode = audioVideoSettings.VideoBitRateMode;
                video.Profile = audioVideoSettings.VideoProfile;
                video.Interlaced = audioVideoSettings.Interlaced;
                video.AspectRatio = audioVideoSettings.AspectRatio;
                video.Preset = audioVideoSettings.VideoPreset;
                // A keyframe every two seconds: 30 fps gives a GOP of 60.
                video.GopSize = audioVideoSettings.FrameRate * 2;
                video.PixelFormat = PixelFormat.Default;
                video.MultiPass = false;
            }

            // Audio fields are copied even when audio is disabled by a zero codec.
            outputProfile.AudioDisabled = audioVideoSettings.AudioCodec == 0;
            IAudioSettings audio = outputProfile.Audio;
            audio.Codec = audioVideoSettings.AudioCodec;
            audio.BitRate = audioVideoSettings.AudioBitRate;
            audio.Channels = audioVideoSettings.AudioChannels;
            audio.SampleRate = audioVideoSettings.SampleRate;
            audio.BitRateMode = audioVideoSettings.AudioBitRateMode;
            // Bytes per sample frame at 16 bits per sample: stereo gives 2×2 = 4.
            audio.BlockAlign = audioVideoSettings.AudioChannels * 2;
            audio.BitsPerSample = 16;
         }

        /// <summary>
        /// Creates a fresh converter for this run and routes its events to this task.
        /// </summary>
        private void InitConverter()
        {
            this.converter = ConverterFactory.NewConvertProvider();

            converter.Progress = new ConverterEventSink(this);

            // With storage set, output goes through the storage wrapper; without it, the output
            // folder is created before conversion.
            if (storage != null)
            {
                converter.ContainerName = outputFileName;
                converter.Output = new StorageOutputTarget(null, storage);
            }
            else
            {
                FileInfo file = new FileInfo(outputFileName);

                if (!file.Directory.Exists)
                    file.Directory.Create();

                converter.ContainerName = outputFileName;
            }

            double offset = 0;
            if (sources != null)
            {
                foreach (ConversionSource m in sources)
                {
                    LocalMedia localMedia = m as LocalMedia;
                    string mediaSourceFilePath = string.Empty;
                    StreamInfo source;
                    // A local file that exists on disk is added by path; anything else is read
                    // through an ItemInputProvider, keyed by the storage name, or by an empty
                    // string for non-local sources.
                    string fileName = localMedia != null ? localMedia.VideoFile : null;
                    if (!string.IsNullOrEmpty(fileName) && System.IO.File.Exists(fileName))
                    {
                        source = converter.Sources.Add(fileName, InputFlags.SovMVandMA, offset);
                    }
                    else
                    {
                        if (localMedia != null)
                        {
                            mediaSourceFilePath = localMedia.StorageName;
                        }
                        source = converter.Sources.Add(mediaSourceFilePath, new ItemInputProvider(mediaSourceFilePath, m), InputFlags.SovMVandMA, offset);
                    }


                    // With two or more sources, each one starts where the previous ended.
                    // Durations 60 and 90 give offsets 0 and 60, for one joined output.
                    if (sources.Count >= 2)
                    {
                        offset += source.Duration;//连贯转换逻辑
                    }
               
                    // Total length sums every source, whether or not offsets are used.
                    totalLength += source.Duration;
                }
            }

            // An unset length means the whole input, which turns off the rescaling in
            // OnProgressChanged.
            if (convertLength == 0)
            {
                convertLength = totalLength;
            }
            CopyParamToConverter(converter.Params, convertSettings.AVSettings);

            SetConverterParams(converter.ConvertParams);
        }

        /// <summary>
        /// True only when the converter exists, implements IComStatus and Verify returns 0. A COM
        /// error counts as false.
        /// </summary>
        private bool CheckConverterStatus()
        {
            bool retValue = false;
            try
            {
                IComStatus status;
                if ((this.converter != null) && ((status = (converter as IComStatus)) != null))
                {
                    retValue = (status.Verify() == 0);
                }
            }
            catch (COMException ex)
            {
                Logger.Publish(ex);
            }
            return retValue;
        }

        /// <summary>
        /// Aborts with BadOutputPath when the output drive has less free space than the converter's
        /// estimate, or less than 1 MiB (1048576 bytes). Any error during the check is ignored.
        /// </summary>
        private void CheckDiskSpace()
        {
            if (this.converter != null)
            {
                try
                {
                    DriveInfo driveInfo = new DriveInfo(Path.GetPathRoot(outputFileName));
                    if (driveInfo.AvailableFreeSpace < converter.Params.SpaceNeed)
                    {
                        this.errorReason = ConvertErrorReason.BadOutputPath;
                        this.AbortTask();
                    }
                    else if (driveInfo.AvailableFreeSpace < 1048576L)
                    {
                        this.errorReason = ConvertErrorReason.BadOutputPath;
                        this.AbortTask();
                    }
                }
                catch (Exception)
                {
                }
            }
        }
        /// <summary>
        /// Starts the stop watchdog; it runs until DoConvert clears killConvertProcess or until
        /// 3000 ms pass.
        /// </summary>
        private void MonitorConvertProcess()
        {
            stopMonitorStartTicks = Environment.TickCount;
            Thread t = new Thread(MonitorConvertProcessThread);
            t.Start();
        }

        private void MonitorConvertProcessThread(object state)
        {
            // Paused time does not stop the clock here, since the start tick is never reset; the
            // loop just keeps sleeping.
            while (killConvertProcess)
            {
                if (convertPause)
                {
                    Thread.Sleep(100);
                    continue;
                }
                else if (Environment.TickCount - stopMonitorStartTicks > 3000)
                {
                    // Stopping took too long, so the converter is released from this thread.
                    this.DisposeConverter();
                    Logger.Write("MonitorConvertProcess DisposeConverter WsConverter", LogLevel.All);
                    return;
                }
                Thread.Sleep(50);
            }
        }

        /// <summary>
        /// Starts the converter and blocks until it finishes or is stopped. It then stops and
        /// releases the converter, and returns the base task's success state.
        /// </summary>
        private bool DoConvert()
        {
            convertDoneEvent = new AutoResetEvent(false);
            // Start returns 0 on success; any other value aborts the task at once.
            int ret = ((IConverterControl)converter).Start();

            if (ret == 0)
            {
                // Starts the no-progress clock before the progress watchdog thread begins reading
                // it.
                this.converterTimeOut = Environment.TickCount;
                ConvertProcessMonitor();
                // Each pass waits up to one second for the done event. The loop ends on a stop, on
                // reaching the requested length, when the event is gone, or when the event fires.
                while (!this.StopFlag)
                {
                    if (manuStop)
                        break;

                    if (convertDoneEvent == null)
                        break;

                    bool isSingleSuccess = false;
                    if (!(isSingleSuccess=convertDoneEvent.WaitOne(1000, false)))
                    {
                        // No event within the second and a failed status check mean the converter
                        // is dead. The task is aborted and the loop ends as if it had finished.
                        if (!CheckConverterStatus())
                        {//RPC 调用失败, block stop 状态异常;主动停止并且按 判定停止条件 通知
                            AbortTask();
                            convertDoneEvent.Set();
                            isSingleSuccess = true;
                        }
                    }
                    if (isSingleSuccess)
                    {
                        break;
                    }
                }
            }
            else
            {
                this.AbortTask();
            }
            // The event is closed and nulled, so ConverterComplete and SignalConvertDone skip it
            // from now on.
            AutoResetEvent tmpConvertDoneEvent = convertDoneEvent;
            if (tmpConvertDoneEvent != null)
            {
                tmpConvertDoneEvent.Close();
                convertDoneEvent = null;
            }
            killConvertProcess = true;

            // The stop watchdog guards the Stop and release below against a hang.
            MonitorConvertProcess();

            IMediaConverter stopping = converter;
            // Only a stopped run needs an explicit Stop; a finished converter is just released.
            if ((this.StopFlag || manuStop) && stopping != null)
            {
                // A short pause before detaching the sink and stopping.
                System.Threading.Thread.Sleep(100);
                stopping.Progress = null;
                ((IConverterControl)stopping).Stop();
            }

            DisposeConverter();

            // Ends the stop watchdog's loop once release is done.
            killConvertProcess = false;
            // After a failure, the disk check can still record BadOutputPath when the drive has
            // filled up.
            if (!CheckSucess)
            {
                CheckDiskSpace();
            }
            return CheckSucess;
        }

        /// <summary>
        /// Runs the steps in order on the caller's thread: check the profile, build the converter,
        /// check disk space, convert. Each step is announced through ReportProgress.
        /// </summary>
        private bool DoConvertNoThread()
        {
            bool retValue = false;
            convertOk = false;
                                 
            ReportProgress("CheckEncoderParams", TaskStage.Normal);
        
            if (CheckEncoderParams(convertSettings.AVSettings)) //编码器参数检查通过
            {
                try
                {
                    //转换准备
                    ReportProgress("InitConverter", TaskStage.Normal);
                    // Any converter left from an earlier run is released before a new one is
                    // built.
                    DisposeConverter();
                    InitConverter();
                    
                    //空间检查
                    ReportProgress("CheckDiskSpace", TaskStage.Normal);
                    CheckDiskSpace();

                    //转换
                    ReportProgress("StartConverter", TaskStage.Normal);
                    retValue = DoConvert();
                    convertOk = retValue;
                }
                catch (Exception ex)
                {
                    // Any exception aborts the task and is traced with the output name, and the
                    // method returns false.
                    this.AbortTask();
                    Trace.TraceError(string.Format("Convert to {0} error:", outputFileName) + ex.Message);
                    Trace.Write(ex.StackTrace);
                }
            }
            else
            {
                // An unusable profile aborts without creating a converter.
                this.AbortTask();
            }

            return retValue;
        }

        /// <summary>
        /// Called from the event sink: records success or failure in the stop flag, then wakes
        /// DoConvert.
        /// </summary>
        private void ConverterComplete(bool ret)
        {
            this.SetStopFlag(ret);
            
            var tmpConvertDoneEvent = convertDoneEvent;
            if (tmpConvertDoneEvent != null)
                tmpConvertDoneEvent.Set();
        }
        private void ConvertProcessMonitor()
        {
            Thread t = new Thread(ConverterProgressMonitorThr);
            t.Start();
        }

        /// <summary>
        /// Progress watchdog; it ends on stop, cancellation, or three minutes without progress.
        /// </summary>
        private void ConverterProgressMonitorThr(object state)
        {
            while (!StopFlag)
            {
                if (IsCancellationPending)
                {
                    return;
                }
                if (this.convertPause)
                {
                    Thread.Sleep(100);
                    // While paused the clock is refreshed, so pause time never counts toward the
                    // timeout.
                    this.converterTimeOut = Environment.TickCount;
                    continue;
                }
                else if (Environment.TickCount - this.converterTimeOut > 180000)
                {
                    DisposeConverter();
                    Logger.Write("ConverterProgressMonitorThr DisposeConverter WsConverter", LogLevel.All);
                    return;
                }
                Thread.Sleep(50);
            }
        }

        protected override bool OnExecute(object argument)
        {
            // Recorded first, so CalcRemainingTime measures from the start of the run.
            startTime = DateTime.Now;     

            return DoConvertNoThread();
        }

        protected override void OnTaskEvent(AnalyseEventArgs evArgs)
        {
            base.OnTaskEvent(evArgs);
            // Post-task settings run only for a succeeded task.
            if (evArgs.State == PlatformState.Succeeded)
            {
                ExcuteSettingsAfterTask();
            }

        }

        protected override void OnProgressChanged(ProgressChangedEventArgs progressChangedEventArgs)
        {
            // Progress after a stop is dropped.
            if (StopFlag)
                return;
            Logger.Write("<><>"+ progressChangedEventArgs.ProgressPercentage.ToString(), LogLevel.Debug);
            // Every progress report resets the no-progress watchdog.
            this.converterTimeOut = Environment.TickCount;
            // When only part of the input is wanted, progress is rescaled to that part. Example:
            // total 200 s, wanted 50 s, converter at 10 percent: 20 s done, and step = 10×200/50 =
            // 40.
            if (convertLength != totalLength)
            {
                double per = (double)progressChangedEventArgs.ProgressPercentage * totalLength / 100;
                int step = (int)((double)progressChangedEventArgs.ProgressPercentage * totalLength * 1 / convertLength);
                Logger.Write("<><>" + step.ToString(), LogLevel.Debug);

                // At 25 percent, 50 s are done, which reaches 50. The run is marked as reaching
                // its limit, DoConvert is woken, 100 is reported, and Cancel makes the sink return
                // 1 to the converter.
                if (per >= convertLength)
                {
                    manuStop = true;
                    this.SignalConvertDone();
                    step = 100;
                    ((ConvertProgressArgs)progressChangedEventArgs).Cancel = true;
                }

                ProgressChangedEventArgs evArgs = new ProgressChangedEventArgs(step, null);

                base.OnProgressChanged(evArgs);
            }
            else
            {
                // A whole-input conversion passes the converter's percentage through unchanged.
                base.OnProgressChanged(progressChangedEventArgs);
            }
        }

        /// <summary>
        /// Wakes DoConvert's wait before the base cancel runs.
        /// </summary>
        public override void Cancel()
        {
            SignalConvertDone();
            base.Cancel();
        }

        private void SignalConvertDone()
        {
            var tmpConvertDoneEvent = convertDoneEvent;
            if (tmpConvertDoneEvent != null)
                tmpConvertDoneEvent.Set();
        }

        /// <summary>
        /// Pausing twice returns true without calling the converter again; the flag is set only
        /// when the converter returns 0.
        /// </summary>
        public bool TryPause()
        {
            lock (pauseLock)
            {
                if (convertPause)
                {
                    return true;
                }

                bool ret = false;
                if (converter != null)
                    ret = ((IConverterControl)converter).Pause() == 0;

                convertPause = ret;
                return ret;
            }
        }

        /// <summary>
        /// Clears the pause flag even when the converter's Resume fails or no converter exists, so
        /// the watchdogs start counting again.
        /// </summary>
        public bool TryResume()
        {
            lock (resumeLock)
            {
                bool ret = false;
                if (converter != null)
                    ret = ((IConverterControl)converter).Resume() == 0;

                convertPause = false;
                return ret;
            }
        }

        /// <summary>
        /// Returns true only when a converter exists and its Stop returns 0.
        /// </summary>
        public bool TryStop()
        {
            bool ret = false;
            if (converter != null)
                ret = ((IConverterControl)converter).Stop() == 0;
            return ret;
        }

        private void ExcuteSettingsAfterTask()
        {
            if (!convertSettings.IsInvalid && convertSettings.DeleteSourceFiles)
            {
                // Each deletable source gets up to three attempts, with a three-second sleep after
                // each failure. A source that is not deletable ends its loop at once.
                foreach (ConversionSource m in sources)
                {
                    int nTry = 3;
                    while (nTry > 0)
                    {
                        try
                        {
                            DeletableSource deletable = m as DeletableSource;
                            if (deletable != null)
                            {
                                deletable.Delete();
                            }
                            break;
                        }
                        catch (Exception ex)
                        {
                            Logger.Error("Delete input File Error:", ex);
                        }
                        nTry--;
                        Sleep(3000);
                    }
                }
            }

            // Opens the output folder with the output file selected.
            if (convertSettings.OpenOutputFolder)
            {
                FileRemover.OpenFolderAndSelectItem(OutputFileName);
            }
        }

        /// <summary>
        /// Ends the task through SetStopFlag(false), the same call the sink makes for failed or
        /// canceled conversions.
        /// </summary>
        public void AbortTask()
        {
            SetStopFlag(false);
        }

        /// <summary>
        /// Receives converter callbacks and forwards them to the owning task.
        /// </summary>
        private class ConverterEventSink : IConverterEventSink
        {
            private ConverterTaskItem owner;

            public ConverterEventSink(ConverterTaskItem owner)
            {
                this.owner = owner;
            }

            int IConverterEventSink.Notify(ConverterEventType eventType, int currentValue, int maxValue)
            {
                int retValue = 0;
                switch (eventType)
                {
                    // Completion is reported as success; failure and cancel both report failure;
                    // pause events are ignored.
                    case ConverterEventType.Completed:
                        owner.ConverterComplete(true);
                        break;
                    case ConverterEventType.Failed:
                    case ConverterEventType.Canceled:
                        owner.ConverterComplete(false);
                        break;
                    case ConverterEventType.Paused:
                        break;
                    case ConverterEventType.Started:
                    case ConverterEventType.Running:
                        // Integer percent: 37 of 120 gives 3700/120 = 30.
                        ConvertProgressArgs changeArgs = new ConvertProgressArgs(currentValue * 100 / maxValue, null);
                        owner.OnProgressChanged(changeArgs);
                        // Returns 1 when the progress handler set Cancel, and 0 otherwise.
                        if (changeArgs.Cancel)
                        {
                            retValue = 1;
                        }
                        break;
                }
                return retValue;
            }
        }
    }
}
