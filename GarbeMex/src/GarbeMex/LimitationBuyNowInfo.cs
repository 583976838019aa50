namespace GarbeMex
{
    /// <summary>
    /// The details of a Buy now click in the trial window, reported with CollectAction.Limitation_BuyNow.
    /// </summary>
    public class LimitationBuyNowInfo
    {
        public string BuyNow_From_Module { get; set; }

        public string BuyNow_From_Site { get; set; }

        /// <summary>
        /// Gives one line such as "module=A site=B"; a null property shows as nothing after its
        /// '='.
        /// </summary>
        public override string ToString()
        {
            return "module=" + BuyNow_From_Module + " site=" + BuyNow_From_Site;
        }
    }
}
