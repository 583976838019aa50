// Stand-in for the maker's WUL form statics, thumbnail sizes and splash form. No skin art exists; the
// settings are kept for the code that reads them back.
using System.Drawing.Text;
using System.Windows.Forms;

namespace WUL.Forms
{
    public static class SkinForm
    {
        public static TextRenderingHint DefaultTextRenderingHint { get; set; } = TextRenderingHint.SystemDefault;
    }

    public enum ThumbnailSize
    {
        Large,
        Huge
    }

    /// <summary>Splash form; Finished is set once start-up work is over.</summary>
    public class FlashForm : Form
    {
        public bool Finished { get; set; }
    }
}
