using System;
using System.Globalization;
using ZenveTo.DataLayer;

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

        /// <summary>
        /// Whether the quick-entry READINGS step opens the psychrometric log (true) or the moisture readings (false).
        /// </summary>
        public bool IsQuickEntryReading { get; set; }

        /// <summary>
        /// Whether a moisture point is selected in the quick-entry moisture readings.
        /// </summary>
        public bool IsMMPointSelected { get; set; }

        /// <summary>
        /// The material a new moisture point starts with (option DefaultMaterial); empty when none is chosen.
        /// </summary>
        public static string GetDefaultMaterial(GenericDataFactory dbFactory)
        {
            return GetConfigValue("DefaultMaterial", CON_OPTION_TYPE, string.Empty, dbFactory);
        }
    }
}
