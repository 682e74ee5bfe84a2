/*
 * Reads the loss's dates and their XactAnalysis upload state, each from a PadDate looked up by the
 * loss's global id and a two-letter code. Every property builds a new PadDate, so each read
 * queries the database again and nothing is cached between reads. The dry-out state comes from
 * scalar queries over the loss's active DRY_CHAMBER rows, all run through ChamberDryout.
 */
using System;
using System.Data;
using ZenveTo.DataLayer;

namespace PredictADry.BizLogic
{
    /// <summary>
    /// The dates of the loss (PadDate, by code) and their uploads to XactAnalysis; its dry-out, from its chambers.
    /// </summary>
    public partial class Loss
    {
        #region Constants
        /// <summary>
        /// Each code selects the loss's PadDate row; the upload properties use four of them: ID,
        /// AD, SD and CC.
        /// </summary>
        public const string CON_DATE_INSURED_CONTACTED = "ID";
        public const string CON_DATE_FIRST_ONSITE = "SD";
        public const string CON_DATE_INSPECTION = "AD";
        public const string CON_DATE_TARGET_START = "TS";
        public const string CON_DATE_TARGET_COMPLETION = "TC";
        public const string CON_DATE_VENDOR_RECEIVED = "ND";
        public const string CON_DATE_COMPLETION = "CC";
        public const string CON_DATE_DRYOUT = "DD";
        #endregion

        private DateTime? GetDate(string code)
        {
            return new PadDate(GlobalId, code, DBFactory).Date;
        }

        public DateTime? InsuredContactectedDate { get { return GetDate(CON_DATE_INSURED_CONTACTED); } }

        public DateTime? FirstOnsiteDate { get { return GetDate(CON_DATE_FIRST_ONSITE); } }

        public DateTime? InspectionDate { get { return GetDate(CON_DATE_INSPECTION); } }

        public DateTime? TargetStartDate { get { return GetDate(CON_DATE_TARGET_START); } }

        public DateTime? TargetCompletionDate { get { return GetDate(CON_DATE_TARGET_COMPLETION); } }

        public DateTime? VendorReceivedDate { get { return GetDate(CON_DATE_VENDOR_RECEIVED); } }

        public DateTime? CompletionDate { get { return GetDate(CON_DATE_COMPLETION); } }

        /// <summary>
        /// True when the loss has drying chambers and the dry-out of each is confirmed.
        /// </summary>
        public bool IsDryoutConfirmed
        {
            // Both counts are needed: with no chambers the unconfirmed count is also 0, so the
            // second count keeps such a loss unconfirmed. With 3 chambers of which 1 is
            // unconfirmed, the first count is 1 and the result is false.
            get { return Convert.ToInt32(ChamberDryout("COUNT(*)", "IsNull(DRYOUT_CONFIRM_IN, 0) = 0")) == 0 && Convert.ToInt32(ChamberDryout("COUNT(*)", "1 = 1")) > 0; }
        }

        /// <summary>
        /// When the last chamber's dry-out was confirmed; null when none was.
        /// </summary>
        public DateTime? DryOutDate
        {
            get
            {
                // MAX over no confirmed chambers yields DBNull, which becomes null here, as does a
                // command that returns no row.
                object value = ChamberDryout("MAX(DRYOUT_TS)", "DRYOUT_CONFIRM_IN = 1");
                return value == null || value == DBNull.Value ? (DateTime?)null : Convert.ToDateTime(value);
            }
        }

        private object ChamberDryout(string value, string condition)
        {
            // Only the loss id is bound as a parameter; value and condition become part of the SQL
            // text, and the first column of the first row is the result.
            IDbCommand command = DBFactory.GetCommand(string.Format("SELECT {0} FROM DRY_CHAMBER WHERE PARENT_ID_TX = @LossId AND IsNull(ACTIVE, 1) = 1 AND {1}", value, condition));
            DBFactory.AddParameter(command, "@LossId", DbType.String, GlobalId);
            return DBFactory.ExecuteScalar(command);
        }

        #region Uploads to XactAnalysis
        private bool IsSent(string code)
        {
            // A null IS_TP_TS reads as false, so such a date counts as not sent.
            return new PadDate(GlobalId, code, DBFactory).Row.GetDataRowColumnValue("IS_TP_TS", false);
        }

        private string SentStatus(string code)
        {
            return new PadDate(GlobalId, code, DBFactory).Row.GetDataRowColumnValue("TP_STATUS", string.Empty);
        }

        private string SentTime(string code)
        {
            PadDate date = new PadDate(GlobalId, code, DBFactory);
            // A null upload time gives an empty string; otherwise the time is formatted by
            // DateTime.ToString in the current culture.
            return date.Row.IsNull("TP_UPDATE_TS") ? string.Empty : date.Row.TP_UPDATE_TS.ToString();
        }

        public bool InsuredContactedXASent { get { return IsSent(CON_DATE_INSURED_CONTACTED); } }

        public string InsuredContactedXAStatus { get { return SentStatus(CON_DATE_INSURED_CONTACTED); } }

        public string InsuredContactedXAStatusDt { get { return SentTime(CON_DATE_INSURED_CONTACTED); } }

        public bool InspectionXASent { get { return IsSent(CON_DATE_INSPECTION); } }

        public string InspectionXAStatus { get { return SentStatus(CON_DATE_INSPECTION); } }

        public string InspectionXAStatusDt { get { return SentTime(CON_DATE_INSPECTION); } }

        public bool JobStartedXASent { get { return IsSent(CON_DATE_FIRST_ONSITE); } }

        public string JobStartedXAStatus { get { return SentStatus(CON_DATE_FIRST_ONSITE); } }

        public string JobStartedXAStatusDt { get { return SentTime(CON_DATE_FIRST_ONSITE); } }

        public bool CompletionDateXASent { get { return IsSent(CON_DATE_COMPLETION); } }

        public string CompletionDateXAStatus { get { return SentStatus(CON_DATE_COMPLETION); } }

        public string CompletionDateXAStatusDt { get { return SentTime(CON_DATE_COMPLETION); } }
        #endregion
    }
}
