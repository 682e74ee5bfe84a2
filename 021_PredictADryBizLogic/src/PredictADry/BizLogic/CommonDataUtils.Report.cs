namespace PredictADry.BizLogic
{
    public partial class CommonDataUtils
    {
        /// <summary>
        /// True while the workflow step being opened is the report (the server's report page).
        /// </summary>
        public bool IsCurrModuleReport { get; set; }

        /// <summary>
        /// The loss-specific module (a step of the workflow whose page the server gives) being opened.
        /// </summary>
        public string CurrLossSpecificModuleName { get; set; }
    }
}
