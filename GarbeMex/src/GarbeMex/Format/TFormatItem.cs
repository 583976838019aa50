/*
 * Holds one output format's encoding choices, read from XML, and resolves them into effective
 * values. LoadVideoInfo fills a list of video parameter sets keyed by codec and resolution, and
 * LoadAudioInfo fills a list of audio records keyed by codec and channel; they also set hasVideo
 * and hasAudio. Each setting keeps a default (def*) and a user selection (sel*). The Sel* getters
 * return the selection, else the default, and in some cases else a fixed fallback; the numeric
 * getters parse those strings with ExtractNumber. Setting SelResolution or SelChannel, or calling
 * ApplySelectedParams, copies the matching entry's bitrate, frame-rate and sample-rate defaults
 * and presets into the def*, lw*, mi* and hi* fields.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Xml;

namespace GarbeMex.Format
{
    public class TFormatItem
    {
        private int id;
        /// <summary>
        /// One entry per video-node child other than VideoFourExtendedInfo; a codec appears once
        /// for each resolution it supports.
        /// </summary>
        private List<LocaleTextSet> videoEncParams = new List<LocaleTextSet>();
        /// <summary>
        /// One entry per audio-node child; ApplyAudioParams looks entries up by exact codec and
        /// channel strings.
        /// </summary>
        private List<LocaleTextRecord> audioEncParams = new List<LocaleTextRecord>();
        private List<ItemRecord> videoFourccExtendedInfos = new List<ItemRecord>();
        private bool skip;
        private string icon;
        private int cateID;
        private string formatExt;
        private string formatName;
        private string description;
        private uint fourCC;
        /// <summary>
        /// The def* fields start from the XML node attributes; ApplyVideoParams and
        /// ApplyAudioParams later overwrite the bitrate, frame-rate and sample-rate ones for the
        /// chosen codec, resolution and channel.
        /// </summary>
        private string defVideoFourCC;
        private string defResolution;
        /// <summary>
        /// A null or empty sel* value means no selection, so the matching Sel* getter falls back to
        /// the default.
        /// </summary>
        private string selVideoFourCC;
        private string selResolution;
        private string frameRate;
        private string defFrameRate;
        private string selFrameRate;
        private string videoBitRate;
        /// <summary>
        /// Low, middle and high bitrate presets copied from the matched parameter set; they come
        /// from the optional LW, MI and HI attributes.
        /// </summary>
        private string lwVideoBitRate;
        private string miVideoBitRate;
        private string hiVideoBitRate;
        private string defVideoBitRate;
        private string selVideoBitRate;
        private string defAudioFourCC;
        private string defChannel;
        private string selAudioFourCC;
        private string selChannel;
        private string audioBitRate;
        private string defAudioBitRate;
        private string lwAudioBitRate;
        private string miAudioBitRate;
        private string hiAudioBitRate;
        private string selAudioBitRate;
        private string sampleRate;
        private string defSampleRate;
        private string selSampleRate;
        /// <summary>
        /// Raw Rule attribute; RuleType reads its first '|'-separated field.
        /// </summary>
        private string rule;
        private bool hasVideo;
        private bool hasAudio;
        private bool supportCUDA;
        private bool supportLossLess;
        private bool supportTransferToDevice;
        private Mode format3DType;
        private string deviceID;
        private bool isFavorites;
        /// <summary>
        /// These four are set only as a side effect of GetResolutionList. They stay 0 until
        /// SelResolution is read while hasVideo is true, whether directly, through VideoSize,
        /// VideoWidth or VideoHeight, or through a setter.
        /// </summary>
        private int minHeight;
        private int minWidth;
        private int maxHeight;
        private int maxWidth;

        public int ID
        {
            get
            {
                return this.id;
            }
            set
            {
                this.id = value;
            }
        }

        public string Icon
        {
            get
            {
                return this.icon;
            }
            set
            {
                this.icon = value;
            }
        }

        public int CateID
        {
            get
            {
                return this.cateID;
            }
            set
            {
                this.cateID = value;
            }
        }

        public string Name
        {
            get
            {
                return this.formatName;
            }
            set
            {
                this.formatName = value;
            }
        }

        public string Description
        {
            get
            {
                return this.description;
            }
            set
            {
                this.description = value;
            }
        }

        public bool Skip
        {
            get
            {
                return this.skip;
            }
            set
            {
                this.skip = value;
            }
        }

        public string FormatExt
        {
            get
            {
                return this.formatExt;
            }
            set
            {
                this.formatExt = value;
            }
        }

        public uint FourCC
        {
            get
            {
                return this.fourCC;
            }
            set
            {
                this.fourCC = value;
            }
        }

        /// <summary>
        /// Resolves the selection, then the default, then "M264", so the result is never null or
        /// empty.
        /// </summary>
        public string SelVideoFourCC
        {
            get
            {
                string fourCc = "M264";
                if (!string.IsNullOrEmpty(this.selVideoFourCC))
                {
                    fourCc = this.selVideoFourCC;
                }
                else if (!string.IsNullOrEmpty(this.defVideoFourCC))
                {
                    fourCc = this.defVideoFourCC;
                }
                return fourCc;
            }
            set
            {
                this.selVideoFourCC = value;
            }
        }

        /// <summary>
        /// Because SelVideoFourCC never returns an empty string, Encode always receives a codec
        /// name here.
        /// </summary>
        public uint VideoFourCC
        {
            get
            {
                return FourCcCodec.Encode(this.SelVideoFourCC);
            }
        }

        /// <summary>
        /// Returns "0*0" for formats without video; otherwise reconciles the selection with the
        /// resolutions listed for the effective codec.
        /// </summary>
        public string SelResolution
        {
            get
            {
                if (!this.hasVideo)
                {
                    return "0*0";
                }
                // Reading the list also updates MinWidth, MinHeight, MaxWidth and MaxHeight.
                string resolutions = this.GetResolutionList(this.SelVideoFourCC);
                string resolution = this.selResolution;
                // When the codec has no listed resolutions, the raw selection is returned as is,
                // even when it is empty.
                if (!string.IsNullOrEmpty(resolutions))
                {
                    int diffMin = -1;
                    // With no selection, the default is used, or the first listed resolution if
                    // the default is not in the list.
                    if (string.IsNullOrEmpty(resolution))
                    {
                        resolution = this.defResolution;
                        if (!resolutions.Contains(resolution))
                        {
                            string[] strArray = resolutions.Split(FormatCatalog.Separator.ToCharArray());
                            if (strArray.Length > 0)
                            {
                                resolution = strArray[0];
                            }
                        }
                    }
                    else if (!resolutions.Contains(resolution))
                    {
                        // A selection not in the list is replaced by the listed resolution with
                        // the closest pixel area. For example, 1000*1000 (area 1000000) against
                        // 1280*720 (921600) and 1920*1080 (2073600) picks 1280*720, with a
                        // difference of 78400.
                        int w = 0;
                        int h = 0;
                        this.ParseResolution(resolution, out w, out h);
                        foreach (string candidate in resolutions.Split(FormatCatalog.Separator.ToCharArray()))
                        {
                            int wTmp = 0;
                            int hTmp = 0;
                            this.ParseResolution(candidate, out wTmp, out hTmp);
                            int currDiff = Math.Abs((h * w) - (hTmp * wTmp));
                            // A diffMin of -1 marks that no candidate has been seen yet, so the
                            // first candidate is always taken; later ones win only when strictly
                            // closer.
                            if (diffMin < 0)
                            {
                                diffMin = currDiff;
                                resolution = candidate;
                            }
                            else if (currDiff < diffMin)
                            {
                                diffMin = currDiff;
                                resolution = candidate;
                            }
                        }
                    }
                }
                return resolution;
            }
            set
            {
                // Stores the raw value, then re-applies video parameters for the resolved
                // resolution, so the bitrate and frame-rate defaults follow the new size.
                this.selResolution = value;
                if (this.hasVideo)
                {
                    this.ApplyVideoParams(this.SelVideoFourCC, this.SelResolution);
                }
            }
        }

        public Size VideoSize
        {
            get
            {
                int width;
                int height;
                // Gives 0 by 0 when there is no video, since ParseResolution exits early.
                this.ParseResolution(this.SelResolution, out width, out height);
                return new Size(width, height);
            }
        }

        public string SelFrameRate
        {
            get
            {
                // Falls back from the selection to the default, then to "24".
                string selFrameRate = "24";
                if (!string.IsNullOrEmpty(this.selFrameRate))
                {
                    selFrameRate = this.selFrameRate;
                }
                else if (!string.IsNullOrEmpty(this.defFrameRate))
                {
                    selFrameRate = this.defFrameRate;
                }
                return selFrameRate;
            }
            set
            {
                this.selFrameRate = value;
            }
        }

        public double FrameRate
        {
            get
            {
                double rate = 24d;
                // An unparsable string gives 0, because TryParse overwrites the initial 24; "30
                // fps" gives 30.
                double.TryParse(this.ExtractNumber(this.SelFrameRate), out rate);
                return rate;
            }
        }

        public string SelVideoBitRate
        {
            get
            {
                // Falls back from the selection to the default, then to "128".
                string selVideoBitRate = "128";
                if (!string.IsNullOrEmpty(this.selVideoBitRate))
                {
                    selVideoBitRate = this.selVideoBitRate;
                }
                else if (!string.IsNullOrEmpty(this.defVideoBitRate))
                {
                    selVideoBitRate = this.defVideoBitRate;
                }
                return selVideoBitRate;
            }
            set
            {
                this.selVideoBitRate = value;
            }
        }

        public int VideoBitRate
        {
            get
            {
                int kbps = 128;
                int.TryParse(this.ExtractNumber(this.SelVideoBitRate), out kbps);
                // Multiplies the parsed number by 1000, e.g. "1500 kbps" gives 1500 and then
                // 1500000; a fractional "1.5" fails int parsing and gives 0.
                return kbps * 1000;
            }
        }

        public string LWVideoBitRate
        {
            get
            {
                return this.lwVideoBitRate;
            }
        }

        public string MIVideoBitRate
        {
            get
            {
                return this.miVideoBitRate;
            }
        }

        public string HIVideoBitRate
        {
            get
            {
                return this.hiVideoBitRate;
            }
        }

        public string SelAudioFourCC
        {
            get
            {
                // Unlike the video codec there is no fixed fallback, so the result is null or
                // empty when neither a selection nor a default is set.
                string selAudioFourCc = this.selAudioFourCC;
                if (string.IsNullOrEmpty(selAudioFourCc))
                {
                    selAudioFourCc = this.defAudioFourCC;
                }
                return selAudioFourCc;
            }
            set
            {
                this.selAudioFourCC = value;
            }
        }

        public uint AudioFourCC
        {
            get
            {
                return FourCcCodec.Encode(this.SelAudioFourCC);
            }
        }

        public string SelAudioBitRate
        {
            get
            {
                string selAudioBitRate = this.selAudioBitRate;
                // A null or empty selection falls back to the default, which ApplyAudioParams sets
                // from the matching record.
                if (string.IsNullOrEmpty(this.selAudioBitRate))
                {
                    selAudioBitRate = this.defAudioBitRate;
                }
                return selAudioBitRate;
            }
            set
            {
                this.selAudioBitRate = value;
            }
        }

        public int AudioBitRate
        {
            get
            {
                int kbps = 128;
                int.TryParse(this.ExtractNumber(this.SelAudioBitRate), out kbps);
                // "192kbps" gives 192000; an unparsable string gives 0, not 128.
                return kbps * 1000;
            }
        }

        public string LWAudioBitRate
        {
            get
            {
                return this.lwAudioBitRate;
            }
        }

        public string MIAudioBitRate
        {
            get
            {
                return this.miAudioBitRate;
            }
        }

        public string HIAudioBitRate
        {
            get
            {
                return this.hiAudioBitRate;
            }
        }

        public string SelSampleRate
        {
            get
            {
                string selSampleRate = this.selSampleRate;
                if (string.IsNullOrEmpty(selSampleRate))
                {
                    selSampleRate = this.defSampleRate;
                }
                return selSampleRate;
            }
            set
            {
                this.selSampleRate = value;
            }
        }

        public int SampleRate
        {
            get
            {
                int rate = 44100;
                // Only digits and dots are kept, so "48000 Hz" gives 48000, while "44.1 kHz"
                // becomes "44.1", fails int parsing and gives 0.
                int.TryParse(this.ExtractNumber(this.SelSampleRate), out rate);
                return rate;
            }
        }

        public string SelChannel
        {
            get
            {
                string selChannel = this.selChannel;
                // A selection is kept only if it appears in the joined channel list; otherwise the
                // default channel is used.
                if (string.IsNullOrEmpty(selChannel) || !this.GetChannelList(this.SelAudioFourCC).Contains(selChannel))
                {
                    selChannel = this.defChannel;
                }
                return selChannel;
            }
            set
            {
                // The apply step uses the resolved channel, so an unlisted value applies the
                // default channel's record.
                this.selChannel = value;
                if (this.hasAudio)
                {
                    this.ApplyAudioParams(this.SelAudioFourCC, this.SelChannel);
                }
            }
        }

        public int Channel
        {
            get
            {
                int channels = 1;
                // Parsed without ExtractNumber, so the channel string must be a bare integer;
                // anything else gives 0.
                int.TryParse(this.SelChannel, out channels);
                return channels;
            }
        }

        public List<LocaleTextSet> VideoEncParams
        {
            get
            {
                return this.videoEncParams;
            }
        }

        public List<LocaleTextRecord> AudioEncParams
        {
            get
            {
                return this.audioEncParams;
            }
        }

        public bool HasVideo
        {
            get
            {
                return this.hasVideo;
            }
        }

        public bool HasAudio
        {
            get
            {
                return this.hasAudio;
            }
        }

        public bool SupportCUDA
        {
            get
            {
                return this.supportCUDA;
            }
            set
            {
                this.supportCUDA = value;
            }
        }

        public bool SupportLossLess
        {
            get
            {
                return this.supportLossLess;
            }
            set
            {
                this.supportLossLess = value;
            }
        }

        public bool SupportTransferToDevice
        {
            get
            {
                return this.supportTransferToDevice;
            }
            set
            {
                this.supportTransferToDevice = value;
            }
        }

        public Mode Format3DType
        {
            get
            {
                return this.format3DType;
            }
            set
            {
                this.format3DType = value;
            }
        }

        public string DeviceID
        {
            get
            {
                return this.deviceID;
            }
            set
            {
                this.deviceID = value;
            }
        }

        public bool IsFavorites
        {
            get
            {
                return this.isFavorites;
            }
            set
            {
                this.isFavorites = value;
            }
        }

        public int RuleType
        {
            get
            {
                int ruleType = 0;
                if (string.IsNullOrEmpty(this.rule))
                    return ruleType;
                // Reads the text before the first '|', e.g. "3|x" gives 3; a non-numeric first
                // field gives 0.
                int.TryParse(this.rule.Split('|')[0], out ruleType);
                return ruleType;
            }
        }

        public string Rule
        {
            get
            {
                return this.rule;
            }
        }

        public int VideoHeight
        {
            get
            {
                int height;
                int width;
                // VideoHeight and VideoWidth each re-resolve and re-parse the resolution on every
                // read.
                this.ParseResolution(this.SelResolution, out width, out height);
                return height;
            }
        }

        public int VideoWidth
        {
            get
            {
                int height;
                int width;
                this.ParseResolution(this.SelResolution, out width, out height);
                return width;
            }
        }

        public int MaxWidth
        {
            get
            {
                return this.maxWidth;
            }
        }

        public int MaxHeight
        {
            get
            {
                return this.maxHeight;
            }
        }

        public int MinWidth
        {
            get
            {
                return this.minWidth;
            }
        }

        public int MinHeight
        {
            get
            {
                return this.minHeight;
            }
        }

        public string VideoFourCCStr
        {
            get
            {
                // Collects each distinct codec in load order, joined by FormatCatalog.Separator;
                // duplicates are detected by a substring search on the text built so far.
                string str = string.Empty;
                foreach (LocaleTextSet videoEncParam in this.videoEncParams)
                {
                    string fourCc = videoEncParam.FourCC;
                    if (!str.Contains(fourCc))
                    {
                        if (string.IsNullOrEmpty(str))
                            str += fourCc;
                        else
                            str = str + FormatCatalog.Separator + fourCc;
                    }
                }
                return str;
            }
        }

        public bool IsOtherPropertyKeepDefaultValue
        {
            get
            {
                // Compares effective values, so empty selections count as default unless a getter
                // substitutes something else, such as SelResolution picking a listed entry over an
                // unlisted default.
                bool isDefault = this.SelAudioFourCC == this.defAudioFourCC && this.SelChannel == this.defChannel && this.SelSampleRate == this.defSampleRate;
                // Video fields take part only when the format has video.
                if (isDefault && this.hasVideo)
                {
                    isDefault = this.SelVideoFourCC == this.defVideoFourCC && this.SelResolution == this.defResolution && this.SelFrameRate == this.defFrameRate;
                }
                return isDefault;
            }
        }

        public bool IsVideoBitRateKeepDefaultValue
        {
            get
            {
                // Compares the effective value, which may be the fixed "128" fallback, against the
                // stored default.
                return this.SelVideoBitRate == this.defVideoBitRate;
            }
        }

        public bool IsAudioBitRateKeepDefaultValue
        {
            get
            {
                return this.SelAudioBitRate == this.defAudioBitRate;
            }
        }

        /// <summary>
        /// Reads the video node; the defVideoFourCC and defResolution attributes must exist, and
        /// Rule is optional. Each VideoFourExtendedInfo child becomes an extended-info record, and
        /// every other child becomes a parameter set that requires VideoFourCC, Resolution,
        /// defVideoBitrate and defFrameRate attributes. Calling it again appends to the lists
        /// rather than replacing them.
        /// </summary>
        public void LoadVideoInfo(XmlNode node)
        {
            this.defVideoFourCC = node.Attributes["defVideoFourCC"].Value;
            this.defResolution = node.Attributes["defResolution"].Value;
            if (node.Attributes["Rule"] != null)
                this.rule = node.Attributes["Rule"].Value;
            foreach (XmlNode xmlNode in node.ChildNodes)
            {
                if (xmlNode.Name == "VideoFourExtendedInfo")
                {
                    ItemRecord extendedInfo = new ItemRecord();
                    extendedInfo.Name = xmlNode.Attributes["Name"].Value;
                    int defaultProfile;
                    // Unparsable numbers are stored as 0, since TryParse writes 0 on failure.
                    int.TryParse(xmlNode.Attributes["DefaultProfile"].Value, out defaultProfile);
                    extendedInfo.DefaultProfile = defaultProfile;
                    int defaultLevel;
                    int.TryParse(xmlNode.Attributes["DefaultLevel"].Value, out defaultLevel);
                    extendedInfo.DefaultLevel = defaultLevel;
                    int bFrameCount;
                    int.TryParse(xmlNode.Attributes["BFrameCount"].Value, out bFrameCount);
                    extendedInfo.BFrameCount = bFrameCount;
                    this.videoFourccExtendedInfos.Add(extendedInfo);
                }
                else
                {
                    LocaleTextSet videoParam = new LocaleTextSet();
                    videoParam.FourCC = xmlNode.Attributes["VideoFourCC"].Value;
                    videoParam.Resolution = xmlNode.Attributes["Resolution"].Value;
                    videoParam.DefVideoBitRate = xmlNode.Attributes["defVideoBitrate"].Value;
                    videoParam.DefFrameRate = xmlNode.Attributes["defFrameRate"].Value;
                    // A VideoBitrate child supplies the bitrate text and optional LW, MI and HI
                    // presets, and a FrameRate child supplies the frame-rate text; other names are
                    // ignored.
                    foreach (XmlNode childNode in xmlNode.ChildNodes)
                    {
                        if (childNode.Name == "VideoBitrate")
                        {
                            videoParam.VideoBitRate = childNode.InnerText;
                            if (childNode.Attributes["LW"] != null)
                                videoParam.LwVideoBitRate = childNode.Attributes["LW"].Value;
                            if (childNode.Attributes["MI"] != null)
                                videoParam.MiVideoBitRate = childNode.Attributes["MI"].Value;
                            if (childNode.Attributes["HI"] != null)
                                videoParam.HiVideoBitRate = childNode.Attributes["HI"].Value;
                        }
                        if (childNode.Name == "FrameRate")
                            videoParam.FrameRate = childNode.InnerText;
                    }
                    this.videoEncParams.Add(videoParam);
                    // hasVideo becomes true only when a parameter set is added, so a node holding
                    // only extended-info children leaves the format without video.
                    this.hasVideo = this.videoEncParams.Count > 0;
                }
            }
        }

        /// <summary>
        /// Reads the audio node; defAudioFourCC and defChannel must exist. Every child is treated
        /// as an audio record requiring the AudioFourCC, defSampleRate and defAudioBitrate
        /// attributes.
        /// </summary>
        public void LoadAudioInfo(XmlNode node)
        {
            this.defAudioFourCC = node.Attributes["defAudioFourCC"].Value;
            this.defChannel = node.Attributes["defChannel"].Value;
            foreach (XmlNode audioNode in node.ChildNodes)
            {
                LocaleTextRecord audioParam = new LocaleTextRecord();
                audioParam.FourCC = audioNode.Attributes["AudioFourCC"].Value;
                // A record without a Channel attribute is taken as "2".
                if (audioNode.Attributes["Channel"] == null)
                    audioParam.Channel = "2";
                else
                    audioParam.Channel = audioNode.Attributes["Channel"].Value;
                audioParam.DefSampleRate = audioNode.Attributes["defSampleRate"].Value;
                audioParam.DefAudioBitRate = audioNode.Attributes["defAudioBitrate"].Value;
                // AudioBitrate children give the bitrate text and optional presets, and SampleRate
                // children give the sample-rate text.
                foreach (XmlNode childNode in audioNode.ChildNodes)
                {
                    if (childNode.Name == "AudioBitrate")
                    {
                        audioParam.AudioBitRate = childNode.InnerText;
                        if (childNode.Attributes["LW"] != null)
                            audioParam.LwAudioBitRate = childNode.Attributes["LW"].Value;
                        if (childNode.Attributes["MI"] != null)
                            audioParam.MiAudioBitRate = childNode.Attributes["MI"].Value;
                        if (childNode.Attributes["HI"] != null)
                            audioParam.HiAudioBitRate = childNode.Attributes["HI"].Value;
                    }
                    if (childNode.Name == "SampleRate")
                        audioParam.SampleRate = childNode.InnerText;
                }
                this.audioEncParams.Add(audioParam);
                this.hasAudio = this.audioEncParams.Count > 0;
            }
        }

        /// <summary>
        /// Refreshes the derived defaults for the current selections; the video step is skipped for
        /// formats without video, and the audio step for formats without audio.
        /// </summary>
        public void ApplySelectedParams()
        {
            if (this.hasVideo)
            {
                this.ApplyVideoParams(this.SelVideoFourCC, this.SelResolution);
            }
            if (!this.hasAudio)
            {
                return;
            }
            this.ApplyAudioParams(this.SelAudioFourCC, this.SelChannel);
        }

        /// <summary>
        /// Copies from the first record whose codec and channel both match exactly; with no match,
        /// all previous values stay.
        /// </summary>
        public void ApplyAudioParams(string fourCc, string channel)
        {
            foreach (LocaleTextRecord audioEncParam in this.audioEncParams)
            {
                if (fourCc == audioEncParam.FourCC && channel == audioEncParam.Channel)
                {
                    this.defAudioBitRate = audioEncParam.DefAudioBitRate;
                    this.defSampleRate = audioEncParam.DefSampleRate;
                    this.audioBitRate = audioEncParam.AudioBitRate;
                    this.lwAudioBitRate = audioEncParam.LwAudioBitRate;
                    this.miAudioBitRate = audioEncParam.MiAudioBitRate;
                    this.hiAudioBitRate = audioEncParam.HiAudioBitRate;
                    this.sampleRate = audioEncParam.SampleRate;
                    break;
                }
            }
        }

        /// <summary>
        /// Works in two passes. The first finds, among entries for this codec, the resolution whose
        /// pixel area is closest to the requested one; the second copies the first entry with that
        /// codec and resolution.
        /// </summary>
        public void ApplyVideoParams(string fourCc, string resolution)
        {
            int height;
            int width;
            this.ParseResolution(resolution, out width, out height);
            // Areas are computed as long so that the width-times-height product cannot overflow
            // int.
            long targetArea = (long)width * (long)height;
            long minDiff = long.MaxValue;
            // Starting from the requested text means that a codec with no entries has nothing to
            // match in the second pass, so no field changes.
            string nearestResolution = resolution;
            foreach (LocaleTextSet videoEncParam in this.videoEncParams)
            {
                if (fourCc == videoEncParam.FourCC && !string.IsNullOrEmpty(videoEncParam.Resolution))
                {
                    int width1;
                    int height1;
                    this.ParseResolution(videoEncParam.Resolution, out width1, out height1);
                    long diff = Math.Abs(targetArea - ((long)width1 * (long)height1));
                    // Strict less-than keeps the earliest of equally close entries.
                    if (diff < minDiff)
                    {
                        minDiff = diff;
                        nearestResolution = videoEncParam.Resolution;
                    }
                }
            }
            foreach (LocaleTextSet videoEncParam in this.videoEncParams)
            {
                if (fourCc == videoEncParam.FourCC && nearestResolution == videoEncParam.Resolution)
                {
                    this.defVideoBitRate = videoEncParam.DefVideoBitRate;
                    this.defFrameRate = videoEncParam.DefFrameRate;
                    this.lwVideoBitRate = videoEncParam.LwVideoBitRate;
                    this.miVideoBitRate = videoEncParam.MiVideoBitRate;
                    this.hiVideoBitRate = videoEncParam.HiVideoBitRate;
                    this.videoBitRate = videoEncParam.VideoBitRate;
                    this.frameRate = videoEncParam.FrameRate;
                    break;
                }
            }
        }

        /// <summary>
        /// Expects "width*height"; non-numeric parts give 0, and both outputs are 0 when the format
        /// has no video. Otherwise the text must contain a '*', since the second field is indexed
        /// directly.
        /// </summary>
        private void ParseResolution(string resolution, out int width, out int height)
        {
            width = 0;
            height = 0;
            if (!this.hasVideo)
                return;
            string[] strArray = resolution.Split('*');
            int result = 0;
            int.TryParse(strArray[0], out result);
            width = result;
            int.TryParse(strArray[1], out result);
            height = result;
        }

        /// <summary>
        /// Joins the resolutions of entries for the given codec, in load order, with
        /// FormatCatalog.Separator.
        /// </summary>
        private string GetResolutionList(string fourCc)
        {
            string str = string.Empty;
            if (this.videoEncParams.Count == 0)
            {
                return str;
            }

            foreach (LocaleTextSet videoEncParam in this.videoEncParams)
            {
                if (videoEncParam.FourCC != fourCc)
                    continue;
                if (string.IsNullOrEmpty(str))
                    str += videoEncParam.Resolution;
                else
                    str = str + FormatCatalog.Separator + videoEncParam.Resolution;
            }
            // The min* and max* fields are taken from the first and last entries of the whole
            // list, whichever codec they belong to.
            string minResolution = this.videoEncParams[0].Resolution;
            this.ParseResolution(minResolution, out this.minWidth, out this.minHeight);
            string maxResolution = this.videoEncParams[this.videoEncParams.Count - 1].Resolution;
            this.ParseResolution(maxResolution, out this.maxWidth, out this.maxHeight);
            return str;
        }

        /// <summary>
        /// Keeps only digits and dots, e.g. "1,200 kbps" gives "1200", and null gives an empty
        /// string.
        /// </summary>
        private string ExtractNumber(string text)
        {
            string str = string.Empty;
            foreach (char ch in text ?? string.Empty)
            {
                if ("0123456789.".Contains(ch.ToString()))
                    str = str + ch;
            }
            return str;
        }

        private string GetChannelList(string fourCc)
        {
            // Joins the channel of each audio record in load order, so a channel appears once per
            // record that has it.
            string str = string.Empty;
            foreach (LocaleTextRecord audioEncParam in this.audioEncParams)
            {
                if (string.IsNullOrEmpty(str))
                    str += audioEncParam.Channel;
                else
                    str = str + FormatCatalog.Separator + audioEncParam.Channel;
            }
            return str;
        }

        /// <summary>
        /// Clears every selection so each Sel* getter falls back to its default. SelVideoFourCC and
        /// SelAudioFourCC are cleared before SelResolution and SelChannel because those setters
        /// re-apply parameters using the current codec.
        /// </summary>
        public void ResetSelection()
        {
            this.SelVideoFourCC = string.Empty;
            this.SelFrameRate = string.Empty;
            this.SelResolution = string.Empty;
            this.SelVideoBitRate = string.Empty;
            this.SelAudioFourCC = string.Empty;
            this.SelAudioBitRate = string.Empty;
            this.SelSampleRate = string.Empty;
            this.SelChannel = string.Empty;
        }
    }
}
