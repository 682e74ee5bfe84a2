using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using PredictADry.BizLogic.Services;
using ResourceBase;

namespace PAD.DataAccessors
{
    public static partial class Utils
    {
        #region Licence
        /// <summary>
        /// The licence that the server last sent with a message; null after a sign-in.
        /// </summary>
        public static Licencing CurrentLicence { get; set; }
        #endregion

        #region Themes and languages
        /// <summary>
        /// The themes the program offers: its style dictionary.
        /// </summary>
        public static IEnumerable<ResourceItem> ImageResources
        {
            get { yield return new ResourceItem(new ResourceDescriptionAttribute("Default", "en-US"), new Uri(CON_STYLE_RESOURCE, UriKind.Absolute)); }
        }

        /// <summary>
        /// The languages of the program's texts.
        /// </summary>
        public static IEnumerable<ResourceDescriptionAttribute> LanguageResources
        {
            get { yield return new ResourceDescriptionAttribute("Language", "en-US"); }
        }

        /// <summary>
        /// Fills the box with the languages and selects the first one.
        /// </summary>
        public static void GetLanguageKeys(ComboBox languages)
        {
            List<ResourceDescriptionAttribute> list = LanguageResources.ToList();
            languages.ItemsSource = list;
            languages.SelectedIndex = list.Count > 0 ? 0 : -1;
        }
        #endregion
    }
}
