namespace PredictADry.BizLogic
{
    public partial class CommonDataUtils
    {
        /// <summary>
        /// True when a download is to replace the changes made to a loss on this device.
        /// </summary>
        public static bool OverwriteLocalChanges { get; set; }

        /// <summary>
        /// True once a loss has been brought in line with the server, from when its changes count again.
        /// </summary>
        public bool IsSetLossDirtyModeOn { get; set; }

        /// <summary>
        /// The loss chosen in the home window.
        /// </summary>
        public Loss CurrentlySelectedLoss { get; set; }

        /// <summary>
        /// The screen of the module being worked on, whose styles its lists use.
        /// </summary>
        public object CurrentSelectedModuleUI { get; set; }

        /// <summary>
        /// Stores whether the loss has changes that the server does not have.
        /// </summary>
        public void ResetLossDirtyStatus(Loss loss, bool dirty)
        {
            loss.Row.DIRTY = dirty;
            loss.Save();
        }

        /// <summary>
        /// Stores whether the current loss has changes that the server does not have (nothing while no loss is chosen).
        /// </summary>
        public void ResetLossDirtyStatus(bool dirty)
        {
            if (Bridge.LossExplorer.CurrentLoss != null)
                ResetLossDirtyStatus(Bridge.LossExplorer.CurrentLoss, dirty);
        }

        /// <summary>
        /// True for a loss in the United States (its country is US or United States).
        /// </summary>
        public bool IsCountryUS(string country)
        {
            string name = (country ?? string.Empty).Trim().ToUpper();
            return name == "US" || name == "UNITED STATES";
        }
    }
}
