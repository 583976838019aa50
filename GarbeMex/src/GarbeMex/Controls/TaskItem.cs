namespace GarbeMex.Controls
{
    /// <summary>An entry of the "when all tasks are complete" list: its glyph skin and its text.</summary>
    public class TaskItem
    {
        public TaskItem(string glyphSkin, string text)
        {
            this.GlyphSkin = glyphSkin;
            this.Text = text;
        }

        public string GlyphSkin { get; private set; }

        public string Text { get; private set; }

        /// <summary>
        /// The list box shows and measures items by this text.
        /// </summary>
        public override string ToString()
        {
            return this.Text;
        }
    }
}
