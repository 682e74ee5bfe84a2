namespace PredictADry.BizLogic
{
    public partial class CommonDataUtils
    {
        /// <summary>
        /// Whether the moisture-mapping screen offers the link to the other moisture map (option MMAlternateLink).
        /// </summary>
        public bool MMAlternateLink
        {
            get { return GetFlag("MMAlternateLink", false); }
        }
    }
}
