/*
 * Turns a workflow step name into a new UI control implementing ILoss and records which module is
 * current in the shared CommonDataUtils. GetFactory picks the control, renaming the step for
 * quick-entry readings, then stores the step and module name. GetHelpVideoPath reads these to
 * choose a screen name, and GetHelpUrl looks that screen up in the HelpLinks table. A non-empty
 * result turns on the home window's help-video flag. Static properties keep the last event
 * arguments and floor selection for other screens, and a second part of Constants adds the
 * alternate colours.
 */
using PAD.Loss;
using PAD.Mitigation;
using PAD.Wizards;
using PADViewModel;
using System.Windows.Media;
using System.Windows.Threading;
using System;
using BizLogic = PredictADry.BizLogic;

namespace PAD.DataAccessors
{
    public static partial class Constants
    {
        /// <summary>
        /// Exposed as properties because Color is a struct and cannot be a const; they always
        /// return AliceBlue and Black.
        /// </summary>
        public static Color AlternateBackColor
        {
            get
            {
                return Colors.AliceBlue;
            }
        }
        public static Color AlternateForeColor
        {
            get
            {
                return Colors.Black;
            }
        }
    }
}

namespace PAD.DataAccessors
{
    public class WindowFactory
    {
        /// <summary>
        /// Static slots shared across screens. Each holds whatever was assigned last and is null
        /// until then.
        /// </summary>
        public static AlertEventArgs CurrentInvokerData { get; set; }
        public static MMEventArgs CurrentFloorPlanInvokerData { get; set; }
        public static MMEventArgs CurrentMoistureMappingInvokerData { get; set; }
        public static EQEventArgs CurrentEquipmentInvokerData { get; set; }
        public static CurrentFloorSelection CurrentFloorSelection { get; set; }

        /// <summary>
        /// Public static mutable field that starts as an empty string.
        /// </summary>
        public static string DryingChamberStatus = string.Empty;

        /// <summary>
        /// Turns the Setting flags into four booleans. All start true and stay true for
        /// Setting.NONE; otherwise each is true only when the setting contains its flag. For
        /// example, a setting holding only SKETCHPLAN leaves just IsSketchPlanAvaialble true.
        /// </summary>
        private class _WindowConstraint
        {
            public _WindowConstraint(Setting setting)
            {
                IsMoistureMapMordernAvaialble = IsMoistureMapClassicAvailable = IsSketchPlanAvaialble = IsFloorPlanClassicAvaialble = true;
                if (setting == Setting.NONE)
                    return;
                IsFloorPlanClassicAvaialble = setting.Contains(Setting.FLOORPLANCLASSIC);
                IsSketchPlanAvaialble = setting.Contains(Setting.SKETCHPLAN);
                IsMoistureMapClassicAvailable = setting.Contains(Setting.MOISTUREMAPCLASSIC);
                IsMoistureMapMordernAvaialble = setting.Contains(Setting.MOISTUREMAPMODERN);
            }

            public bool IsMoistureMapClassicAvailable { get; set; }
            public bool IsMoistureMapMordernAvaialble { get; set; }
            public bool IsFloorPlanClassicAvaialble { get; set; }
            public bool IsSketchPlanAvaialble { get; set; }
        }

        /// <summary>
        /// Step names match exactly, including case. step2 starts as a copy of step, and only the
        /// quick-entry branches of MOISTUREMAP and READINGS change either: step becomes
        /// QUICKREADINGS and step2 becomes QUICKMM or QUICKLOG. Every branch assigns a new control,
        /// so the result is never null unless a constructor throws.
        /// </summary>
        public static ILoss GetFactory(string step, int setting)
        {
            string step2 = step;
            // A negative setting is raised to 0 before the cast, so -5 is treated the same as 0.
            if (setting < 0) setting = 0;
            _WindowConstraint windowConstraint = new _WindowConstraint((Setting)setting);
            ILoss mainWindow=null;

            // Cleared before the switch so that only the REPORT case leaves it true.
            PADDataManager.DataUtil.CommonDataUtils.IsCurrModuleReport = false;
            switch (step)
            {
                case "WORKAUTHORIZATION":
                    mainWindow = new ucMandatoryForms();
                    break;

                case "WORKAUTHORIZATIONOLD":
                    mainWindow = new ucWorkAuthorization();
                    break;

                case "FLOORPLANNER":
                    mainWindow = new PAD.Mitigation.ucFloorPlanner();
                    break;

                case "CLASSNCATEGORY":
                    mainWindow = new ucCategoryClass();
                    break;

                case "DRYCHAMBER":
                    mainWindow = new ucDCWiz();
                    break;

                case "AIRMOVER":
                    mainWindow = new ucEquipment();
                    break;

                case "LINEITEMS":
                    mainWindow = new ucLineItemsWiz();
                    break;

                case "ESTIMATE":
                    mainWindow = new ucPricing();
                    break;

                case "PICTURE":
                    mainWindow = new ucPictureWiz();
                    break;

                case "NOTES":
                    mainWindow = new ucNotesWiz();
                    break;

                case "EXPORTLOSS":
                    mainWindow = new ucExportLoss();
                    break;

                case "TRACKINGITEMS":
                    mainWindow = new ucTrackingItems();
                    break;

                case "SMARTITEMS":
                    mainWindow = new ucSmartWiz();
                    break;

                case "ASSET":
                    mainWindow = new ucAssetWiz();
                    break;
                case "CONTENTMANAGEMENT":
                    mainWindow = new ucContentManagement();
                    break;
                case "TIMECARD":
                    mainWindow = new ucTimecard();
                    break;
                case "EQUIPMENT":
                    ucFPEquipments equip = new ucFPEquipments();
                    // With Setting.NONE both flags are true, so IsAddEquipmentRequired is false.
                    // Only a setting with SKETCHPLAN and without FLOORPLANCLASSIC makes it true.
                    equip.IsAddEquipmentRequired = windowConstraint.IsSketchPlanAvaialble && !windowConstraint.IsFloorPlanClassicAvaialble; //checking setting file only contains sketch!
                    mainWindow = equip;
                    break;

                case "MOISTUREMAP":
                    if (PADDataManager.DataUtil.CommonDataUtils.IsQuickEntryEnabled)
                    {
                        step = "QUICKREADINGS";
                        step2 = "QUICKMM";
                        mainWindow = new ucMM();
                    }
                    else
                        mainWindow = new ucMoistureMappingSingleWiz();
                    break;

                case "READINGS":
                    if (PADDataManager.DataUtil.CommonDataUtils.IsQuickEntryEnabled)
                    {
                        step = "QUICKREADINGS";
                        // Under quick entry, IsQuickEntryReading chooses the log view over the
                        // moisture-map view. Without quick entry, READINGS opens ucLossQuickLinks.
                        if (PADDataManager.DataUtil.CommonDataUtils.IsQuickEntryReading)
                        {
                            step2 = "QUICKLOG";
                            mainWindow = new ucLOG();
                        }
                        else
                        {
                            step2 = "QUICKMM";
                            mainWindow = new ucMM();
                        }
                    }

                    else
                        mainWindow = new ucLossQuickLinks();
                    break;

                case "OUTSIDE":
                    mainWindow = new ucOutside();
                    break;

                case "DATES":
                    mainWindow = new ucDates();
                    break;

                case "CUSTOMPRICING":
                    mainWindow = new ucEstimate();
                    break;

                case "REPORT":
                    PADDataManager.DataUtil.CommonDataUtils.IsCurrModuleReport = true;
                    mainWindow=new ucReport();
                    break;
                case "ACTIONITEM":
                    mainWindow = new ucActionItems();
                    break;
                // Both step names open the same control.
                case "DAMAGEINFO":
                case "WATERDAMAGE":
                    mainWindow = new ucAreaHelper ();
                    break;

                case "DRYINGENV":
                    mainWindow = new ucDryingEnvironment();
                    break;

                default:

                    // An unlisted step is tried as a loss-specific module. If found, its name is
                    // stored and a ucReport opens with IsCurrModuleReport false, unlike the REPORT
                    // case. Otherwise the user sees a message and gets ucDates as a fallback.
                    if (PADDataManager.DataUtil.CommonDataUtils.IsLossSpecificModulePresent(step))
                    {
                        PADDataManager.DataUtil.CommonDataUtils.CurrLossSpecificModuleName = step;
                        PADDataManager.DataUtil.CommonDataUtils.IsCurrModuleReport = false;
                        mainWindow = new ucReport();
                    }
                    else
                    {
                        PADDataManager.ShowMessage("The requested module is not present");
                        mainWindow = new ucDates(); 
                    }

                    break;
            }

            try
            {
                // These writes must follow the switch, because GetHelpVideoPath reads
                // CurrentSelectedModule and CurrentSelectedModuleName. Any exception here is
                // swallowed, so the created control is still returned.
                PADDataManager.DataUtil.CommonDataUtils.Addedtimeinmsforlogoff = 0;
                PADDataManager.DataUtil.CommonDataUtils.CurrentSelectedModule = step;
                PADDataManager.DataUtil.CommonDataUtils.CurrentSelectedModuleName = step2;

                try
                {
                    var strUrl = GetHelpVideoPath();
                    // If ParentWindow is not a wndHome, the cast yields null and the next line
                    // throws. The inner catch then leaves IsHelpVideoPresent unchanged.
                    wndHome w = BizLogic.CommonDataUtils.ParentWindow as wndHome;
                    w.IsHelpVideoPresent = !String.IsNullOrEmpty(strUrl);
                }
                catch
                {

                }
            }
            catch
            {

            }
            
            return mainWindow;
        }

        /// <summary>
        /// Reads the module recorded by GetFactory rather than taking a parameter, so it reflects
        /// the last GetFactory call. Modules mapped to an empty screen name are still passed to
        /// GetHelpUrl.
        /// </summary>
        public static string GetHelpVideoPath()
        {
            string moduleName = PADDataManager.DataUtil.CommonDataUtils.CurrentSelectedModule;

            string screenname = String.Empty;

            switch (moduleName)
            {
                case "WORKAUTHORIZATION":

                    screenname = "MOD_FORMS";
                    break;

                case "WORKAUTHORIZATIONOLD":

                    screenname = "";
                    break;

                case "FLOORPLANNER":

                    screenname = "FP_SKETCH";
                    break;

                case "CLASSNCATEGORY":

                    screenname = "";
                    break;

                case "DRYCHAMBER":

                    screenname = "MOD_CHAMBER";
                    break;

                case "AIRMOVER":
                    screenname = "";
                    break;

                case "LINEITEMS":

                    screenname = "";
                    break;

                case "ESTIMATE":

                    screenname = "";
                    break;

                case "PICTURE":

                    screenname = "";
                    break;

                case "NOTES":

                    screenname = "MOD_NOTE";
                    break;

                case "EXPORTLOSS":

                    screenname = "MOD_EXPORT";
                    break;

                case "TRACKINGITEMS":

                    screenname = "";
                    break;

                case "SMARTITEMS":

                    screenname = "";
                    break;

                case "ASSET":

                    screenname = "";
                    break;

                case "CONTENTMANAGEMENT":

                    screenname = "";
                    break;

                case "TIMECARD":

                    screenname = "";
                    break;

                case "EQUIPMENT":
                    screenname = "MOD_EQUIPMENT";
                    break;

                case "MOISTUREMAP":

                    screenname = "MOD_MMREAD";
                    break;

                case "READINGS":

                    screenname = "MOD_LOGREAD";
                    break;

                case "OUTSIDE":

                    screenname = "";
                    break;

                case "DATES":

                    screenname = "MOD_DATE";
                    break;

                case "CUSTOMPRICING":

                    screenname = "";
                    break;

                case "REPORT":

                    screenname = "MOD_REPORT";
                    break;

                case "ACTIONITEM":

                    screenname = "MOD_ACTION";
                    break;

                case "DAMAGEINFO":
                case "WATERDAMAGE":

                    screenname = "MOD_DAMAGE";
                    break;

                case "DRYINGENV":

                    screenname = "MOD_DRYING";
                    break;

                case "QUICKREADINGS":
                    // For quick entry the screen depends on the module name: QUICKLOG gives
                    // MOD_LOGREAD and QUICKMM gives MOD_MMREAD, matching READINGS and MOISTUREMAP
                    // without quick entry. Any other name leaves the screen name empty. When
                    // called from GetFactory, a null module name makes ToUpper throw, and
                    // GetFactory's catch absorbs it.
                    switch (PADDataManager.DataUtil.CommonDataUtils.CurrentSelectedModuleName.ToUpper())
                    {
                        case "QUICKLOG":
                            screenname = "MOD_LOGREAD";
                            break;

                        case "QUICKMM":
                            screenname = "MOD_MMREAD";
                            break;
                    }
                    break;

                default:

                    screenname = "";
                    break;
            }


            string path = WindowFactory.GetHelpUrl(screenname);

            return path;

        }

        /// <summary>
        /// Runs a parameterized query for the first visible link of the screen. A null or DBNull
        /// result becomes an empty string through Convert.ToString, and any exception also returns
        /// empty. Callers therefore see an empty string both when no link exists and when the query
        /// fails.
        /// </summary>
        public static string GetHelpUrl(string screen)
        {

            string strvideoname = "";

            try
            {
                var result = PADDataManager.DataUtil.DBFactory.ExecuteScalar("SELECT TOP 1 URL_LINK FROM HelpLinks WHERE SCREEN_NAME = ? AND VISIBLE = 1", screen);
                strvideoname = Convert.ToString(result);
            }
            catch
            {
                return "";
            }

            return strvideoname;
        }

    }
}
