/*
 * Holds video settings as strings, with no parsing or checks: FourCC, Resolution, frame rates, and
 * default, Lw, Mi and Hi video bit rates.
 */
using System.Drawing;
using System.IO;
using WUL.Ctrls;

public class LocaleTextSet {
    public string FourCC;

    public string Resolution;

    public string DefVideoBitRate;

    public string DefFrameRate;

    public string VideoBitRate;

    public string LwVideoBitRate;

    public string MiVideoBitRate;

    public string HiVideoBitRate;

    public string FrameRate;

    public LocaleTextSet() {
    }
}
