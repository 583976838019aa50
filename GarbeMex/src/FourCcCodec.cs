using System;

/// <summary>
/// Four-character codes of containers and codecs ("MP4 ", "H264", "AAC "), packed into a uint the standard way:
/// the first character in the lowest byte.
/// </summary>
public static class FourCcCodec
{
    public static readonly uint H264 = Encode("H264");

    /// <summary>The codes are packed directly, so no table file is read from the program folder.</summary>
    public static void Load(string folder)
    {
    }

    public static uint Encode(string fourCc)
    {
        if (string.IsNullOrEmpty(fourCc))
        {
            return 0;
        }
        // Short codes are padded with spaces and long ones cut to four characters: "AAC" becomes
        // "AAC ", "MPEG4" becomes "MPEG". "H264" packs to 0x34363248.
        string code = fourCc.PadRight(4).Substring(0, 4);
        return (uint)(code[0] | (code[1] << 8) | (code[2] << 16) | (code[3] << 24));
    }
}
