/*
 * Holds shared keys and layout values for the task list view: string keys for button and state
 * images, thumbnail and list item sizes, and the two progress colors.
 */
using System.Drawing;

internal static class TaskViewResources
{
    /// <summary>
    /// These fields are static and assignable, so a change made at run time applies to every later
    /// reader.
    /// </summary>
    public static string ToolStartButtonKey = "BtnStart(tool)";
    public static string ToolPauseButtonKey = "BtnPause(tool)";
    public static string RetryButtonKey = "BtnRetry";
    public static string CancelButtonKey = "BtnCancel";
    public static string SuccessStateKey = "TaskState(Success)";
    public static string FailureStateKey = "TaskState(Failure)";
    public static string VideoThumbnailKey = "ImgThumbnail(Video)";
    public static string AudioThumbnailKey = "ImgThumbnail(Audio)";
    public static string PlaylistExpandKey = "BtnPlaylist(Expand)";
    public static string PlaylistCollapseKey = "BtnPlaylist(Collapse)";
    /// <summary>
    /// Video thumbnails and the large thumbnail share one size, while audio thumbnails use their
    /// own.
    /// </summary>
    public static Size ThumbnailVideoSize = new Size(0x7e, 70);
    public static Size ThumbnailAudioSize = new Size(110, 0x3e);
    public static Size ThumbnailLargeSize = new Size(0x7e, 70);
    public static int ListItemWidth = 0x74;
    public static int ListItemHeight = 0x53;
    public static int ListItemImageHeight = 0x53;
    public static int ListItemMargin = 30;
    /// <summary>
    /// Color.FromArgb with three arguments takes red, green and blue at full opacity.
    /// </summary>
    public static Color ProgressOrangeColor = Color.FromArgb(0xff, 100, 0);
    public static Color ProgressGreenColor = Color.FromArgb(0, 0xc0, 0);
}
