namespace GarbeMex
{
    /// <summary>
    /// The details of an address opened on the Online page, reported with CollectAction.Online_Complete.
    /// </summary>
    public class OnlineCompleteInfo
    {
        public OnlineCompleteInfo(string url)
        {
            Url = url;
        }

        public string Url { get; private set; }

        /// <summary>
        /// Formats as "url=" followed by the address; a null Url yields just "url=".
        /// </summary>
        public override string ToString()
        {
            return "url=" + Url;
        }
    }
}
