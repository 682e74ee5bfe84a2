using System;
using System.Collections.Generic;
using System.IO;
using PredictADry.BizLogic.Services;
using PredictADry.GlobalShare;

namespace PredictADry.BizLogic
{
    /// <summary>
    /// The downloads of the master data that the downloads screen and the first log-in fetch (franchise, insurance
    /// companies, materials, meters, equipment, note macros, forms, lists, workflows) and the upload of the log.
    /// </summary>
    public partial class DownLoadDataUtil
    {
        #region Constants
        private const string CON_FRANCHISE_INFO = "GETFRANINFO";
        private const string CON_INSURANCE_COMPANIES = "GETINSCOMP";
        private const string CON_MOISTURE_CONTENT = "GETMOISTURECONTENT";
        private const string CON_MOISTURE_METERS = "GETMETERS";
        private const string CON_EQUIPMENTS = "GETEQUIPMENTS";
        private const string CON_EQUIPMENT_DETAILS = "GETEQUIPMENTDETAILS";
        private const string CON_THIRD_PARTY_EQUIPMENTS = "GETTHIRDPARTYEQP";
        private const string CON_NOTE_MACROS = "GETNOTEMACRO";
        private const string CON_DYNAMIC_FORMS = "GETFORMS";
        private const string CON_MASTER_LISTS = "GETMASTERLISTS";
        private const string CON_ASSET_TYPES = "GETASSETTYPES";
        private const string CON_SYNCH_ITEMS = "GETSYNCHITEMS";
        private const string CON_UPLOAD_LOG = "UPLOADLOG";
        #endregion

        /// <summary>
        /// True while a download of master data runs.
        /// </summary>
        public bool IsDownloadOn { get; set; }

        #region Master data
        /// <summary>
        /// Downloads the franchise of the signed-in user (name, address, phone; and the site's settings).
        /// </summary>
        public ReturnMessage<bool> DownloadFranchiseInfo()
        {
            return Download(CON_FRANCHISE_INFO, UserData.FranId, "Franchise", "franchise", "FRANCHISE", "FRANID");
        }

        public ReturnMessage<bool> DownloadInsuranceCompany()
        {
            return Download(CON_INSURANCE_COMPANIES, UserData.FranId, "Insurance companies", "inscomp", "INSURANCE_COMPANY", "INS_ID");
        }

        /// <summary>
        /// Downloads the franchise's wall materials with their dry moisture content (EMC).
        /// </summary>
        public ReturnMessage<bool> DownloadDryMoistureContent()
        {
            return Download(CON_MOISTURE_CONTENT, UserData.FranId, "Wall materials", "moisturecontent", "DRY_MOISTURE_CONTENT", "CONTENT_ID_NB");
        }

        public ReturnMessage<bool> DownloadMoistureMeter()
        {
            return Download(CON_MOISTURE_METERS, UserData.FranId, "Moisture meters", "meter", "DRY_MOISTURE_METER", "METER_ID_TX");
        }

        public ReturnMessage<bool> DownloadAllEquipments()
        {
            return Download(CON_EQUIPMENTS, UserData.FranId, "Equipment", "equipment", "EQUIPMENT", "EQUIPMENT_ID");
        }

        public ReturnMessage<bool> DownloadEquipmentDetailsList()
        {
            return Download(CON_EQUIPMENT_DETAILS, UserData.FranId, "Equipment details", "equipmentdetail", "EQUIPMENT_DETAIL", "EQUIPMENT_ID");
        }

        /// <summary>
        /// Downloads the franchise's other equipment (OTHER_EQUIPMENT) and the equipment of outside trackers
        /// (EXTERNAL_EQUIPMENT).
        /// </summary>
        public ReturnMessage<bool> DownloadThirdPartyEquipments()
        {
            return Download(CON_THIRD_PARTY_EQUIPMENTS, UserData.FranId, "Third-party equipment", "otherequipment", "OTHER_EQUIPMENT", "FRANID",
                "externalequipment", "EXTERNAL_EQUIPMENT", "FRANID");
        }

        public ReturnMessage<bool> DownloadNoteMacro()
        {
            return Download(CON_NOTE_MACROS, UserData.FranId, "Note macros", "notemacro", "NOTE_MACRO", "MACRO_ID");
        }

        public ReturnMessage<bool> DownloadDynamicForms()
        {
            return Download(CON_DYNAMIC_FORMS, UserData.FranId, "Forms", "form", "SMART_FORM", "FORM_ID");
        }

        /// <summary>
        /// Downloads the lists of the franchise: the steps of its workflows (WORKFLOW_STEPS) and its pick lists.
        /// </summary>
        public ReturnMessage<bool> DownloadMasterLists()
        {
            return Download(CON_MASTER_LISTS, UserData.FranId, "Lists", "workflow", "WORKFLOW_STEPS", "WORKFLOW_ID", "picklist", "PICKLIST", "PLST_ID_NB");
        }

        public ReturnMessage<bool> DownloadAssetTypes()
        {
            return Download(CON_ASSET_TYPES, UserData.FranId, "Asset types", "assettype", "ASSET_TYPE", "TYPE_ID");
        }

        /// <summary>
        /// Downloads the settings the server keeps for this site (UserConfigurations rows of the franchise).
        /// </summary>
        public ReturnMessage<bool> SynchItems()
        {
            return Download(CON_SYNCH_ITEMS, UserData.FranId, "Settings", "config", "UserConfigurations", "USER_ID");
        }

        /// <summary>
        /// Runs every download of master data, telling progress the name of each before it starts; the first failure
        /// ends it. With the franchise, the franchise's own data is fetched too.
        /// </summary>
        public ReturnMessage<bool> DownloadAll(bool withFranchise, Action<string> progress)
        {
            IsDownloadOn = true;
            var downloads = new List<KeyValuePair<string, Func<ReturnMessage<bool>>>>();
            if (withFranchise)
                downloads.Add(new KeyValuePair<string, Func<ReturnMessage<bool>>>("franchise", DownloadFranchiseInfo));
            downloads.Add(new KeyValuePair<string, Func<ReturnMessage<bool>>>("insurance companies", DownloadInsuranceCompany));
            downloads.Add(new KeyValuePair<string, Func<ReturnMessage<bool>>>("wall materials", DownloadDryMoistureContent));
            downloads.Add(new KeyValuePair<string, Func<ReturnMessage<bool>>>("moisture meters", DownloadMoistureMeter));
            downloads.Add(new KeyValuePair<string, Func<ReturnMessage<bool>>>("equipment", DownloadAllEquipments));
            downloads.Add(new KeyValuePair<string, Func<ReturnMessage<bool>>>("note macros", DownloadNoteMacro));
            downloads.Add(new KeyValuePair<string, Func<ReturnMessage<bool>>>("forms", DownloadDynamicForms));
            downloads.Add(new KeyValuePair<string, Func<ReturnMessage<bool>>>("lists", DownloadMasterLists));
            downloads.Add(new KeyValuePair<string, Func<ReturnMessage<bool>>>("work authorizations", DownloadWorkAuthDetail));
            ReturnMessage<bool> result = new ReturnMessage<bool> { Status = true };
            foreach (var download in downloads)
            {
                if (progress != null)
                    progress(download.Key);
                result = download.Value();
                if (!result.Status)
                    break;
            }
            return result;
        }
        #endregion

        #region Log
        /// <summary>
        /// Sends the program's log (its lines written from the start to the end date's day) to the server.
        /// </summary>
        public ReturnMessage<bool> UploadLog(DateTime startDate, DateTime endDate)
        {
            ReturnMessage<bool> result = new ReturnMessage<bool>();
            try
            {
                ServiceHandlerUtil handler = Bridge.ServiceHandler;
                handler.SetServiceHeader(CON_UPLOAD_LOG);
                handler.Header.AddHeader("SD", startDate.ToString("yyyy-MM-dd"));
                handler.Header.AddHeader("ED", endDate.ToString("yyyy-MM-dd"));
                handler.Body = File.Exists(CommonDataUtils.LogFilePath) ? File.ReadAllText(CommonDataUtils.LogFilePath) : string.Empty;
                result.Status = result.ReturnValue = handler.ProcessService();
                result.TextMessage = result.Status ? "The log was sent." : handler.Message;
                result.ExceptionMessage = result.Status ? string.Empty : handler.Message;
            }
            catch (Exception ex)
            {
                ex.LogThis();
                result.TextMessage = result.ExceptionMessage = ex.Message;
            }
            return result;
        }
        #endregion
    }
}
