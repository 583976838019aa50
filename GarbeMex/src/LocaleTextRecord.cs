/*
 * Holds audio settings as strings, with no parsing or checks: FourCC, Channel, sample rates, and
 * default, Lw, Mi and Hi audio bit rates.
 */
using System.Drawing;
using System.IO;
using WUL.Ctrls;

public class LocaleTextRecord {
    public string FourCC;

    public string Channel;

    public string DefSampleRate;

    public string DefAudioBitRate;

    public string AudioBitRate;

    public string LwAudioBitRate;

    public string MiAudioBitRate;

    public string HiAudioBitRate;

    public string SampleRate;

    public LocaleTextRecord() {
    }
}
