namespace GarbeMex.Download
{
    /// <summary>A subtitle language of the select dialog: its code, shown by its name.</summary>
    public class LangItem
    {
        private readonly string name;

        /// <summary>
        /// Value keeps the code as given; only the name is displayed, because ToString supplies the
        /// combo box text.
        /// </summary>
        public LangItem(string code, string name)
        {
            this.Value = code;
            this.name = name;
        }

        public string Value { get; private set; }

        public override string ToString()
        {
            return this.name;
        }
    }
}
