using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace PredictADry.BizLogic
{
    public partial class CommonDataUtils
    {
        #region Other equipment
        /// <summary>
        /// The active "other" equipment of the franchise and account (table OTHER_EQUIPMENT): its kind (EQUIP_TYPE_NM),
        /// which the floor planner's Other tool offers, and its name (EQUIP_NM).
        /// </summary>
        public DataTable GetOtherTypes(string franId, string primaryAccount)
        {
            IDbCommand command = Bridge.DBFactory.GetCommand(@"SELECT EQUIP_TYPE_NM, EQUIP_NM FROM OTHER_EQUIPMENT
                WHERE FRANID = @FranId AND PRI_ACCT_CD = @Account AND ISNULL(ACTIVE, 1) = 1 ORDER BY EQUIP_TYPE_NM, EQUIP_NM");
            Bridge.DBFactory.AddParameter(command, "@FranId", DbType.String, franId);
            Bridge.DBFactory.AddParameter(command, "@Account", DbType.String, primaryAccount);
            return Bridge.DBFactory.ExecuteTable(command);
        }

        /// <summary>
        /// The kinds of "other" equipment of the franchise and account, each once.
        /// </summary>
        public IEnumerable<string> GetOtherEquipmentTypes(string franId, string primaryAccount)
        {
            return GetOtherTypes(franId, primaryAccount).Rows.Cast<DataRow>().Select(row => row["EQUIP_TYPE_NM"].ToString()).Distinct().ToList();
        }

        /// <summary>
        /// The franchise's own equipment by barcode (EQUIPMENT_DETAIL, downloaded with GETEQUIPMENTDETAILS), with its
        /// type and name from EQUIPMENT: EQUIPMENT_ID, BARCODE_TX, EQUIPMENT_TYPE, EQUIPMENT_NM.
        /// </summary>
        public DataTable GetEquipmentDetails(string franId)
        {
            IDbCommand command = Bridge.DBFactory.GetCommand(@"SELECT D.EQUIPMENT_ID, D.BARCODE_TX, E.EQUIPMENT_TYPE, E.EQUIPMENT_NM
                FROM EQUIPMENT_DETAIL D INNER JOIN EQUIPMENT E ON E.EQUIPMENT_ID = D.EQUIPMENT_ID WHERE D.FRANID = @FranId");
            Bridge.DBFactory.AddParameter(command, "@FranId", DbType.String, franId);
            return Bridge.DBFactory.ExecuteTable(command);
        }

        /// <summary>
        /// The equipment of outside equipment trackers that the franchise may place (EXTERNAL_EQUIPMENT, downloaded with
        /// the third-party equipment): EQUIPMENT_ID, BARCODE_TX, EQUIPMENT_TYPE (the tracker's), SUB_TYPE, SITE_ID, SITE_NM.
        /// </summary>
        public DataTable GetExternalEquipments(string franId)
        {
            IDbCommand command = Bridge.DBFactory.GetCommand("SELECT * FROM EXTERNAL_EQUIPMENT WHERE FRANID = @FranId ORDER BY BARCODE_TX");
            Bridge.DBFactory.AddParameter(command, "@FranId", DbType.String, franId);
            return Bridge.DBFactory.ExecuteTable(command);
        }
        #endregion
        #region Recommendation mode
        /// <summary>
        /// Dehumidifiers are recommended the simple way (by the chamber's volume) rather than the detailed way (by
        /// the factors of the dehumidifier calculation); option (OPT) SimpleRecommendation.
        /// </summary>
        public bool IsSimpleRecommendation
        {
            get { return GetFlag("SimpleRecommendation", true); }
            set { SaveConfig("SimpleRecommendation", CON_OPTION_TYPE, value.ToString()); }
        }

        /// <summary>
        /// Desiccant dehumidifiers are recommended rather than refrigerant ones; option (OPT) DesiccantRecommendation.
        /// </summary>
        public bool IsDehuTypeDesiccant
        {
            get { return GetFlag("DesiccantRecommendation", false); }
            set { SaveConfig("DesiccantRecommendation", CON_OPTION_TYPE, value.ToString()); }
        }

        /// <summary>
        /// Stores the recommendation mode on the selected loss: the detailed calculation (LOSS.DTL_DEHHU_CALC) unless
        /// the simple one is chosen.
        /// </summary>
        public void SetLossRecommendationMode()
        {
            if (CurrentlySelectedLoss == null) return;
            CurrentlySelectedLoss.Row.DTL_DEHHU_CALC = !IsSimpleRecommendation;
            CurrentlySelectedLoss.Save();
        }

        /// <summary>
        /// The equipment type of this program that a type of an outside equipment tracker maps to: air movers and
        /// dehumidifiers by name, everything else OTHER.
        /// </summary>
        public string GetMappingTORRERIOEqpType(string equipmentType)
        {
            string type = (equipmentType ?? string.Empty).ToUpper().Replace(" ", string.Empty);
            if (type.Contains("AIRMOVER") || type.Contains("FAN")) return "AIRMOVER";
            if (type.Contains("DESICCANT")) return "DESICCANT";
            if (type.Contains("DEHU")) return "DEHUMIDIFIER";
            if (type.Contains("SCRUBBER")) return "AIRSCRUBBER";
            return "OTHER";
        }
        #endregion
    }
}
