using System;
using System.Data;
using ZenveTo.BaseClasses;
using ZenveTo.DataLayer;
using PadDateDataTable = PredictADry.BizLogic.PredictADryDataModel.PAD_DATEDataTable;
using PadDateRow = PredictADry.BizLogic.PredictADryDataModel.PAD_DATERow;

namespace PredictADry.BizLogic
{
    /// <summary>
    /// One date of a loss (table PAD_DATE), by the loss and the date's code, with its upload to XactAnalysis.
    /// </summary>
    public class PadDate : BFTableRow<PadDateRow, PadDateDataTable>
    {
        public override void initialize()
        {
            AddKeys("LOSS_GUID_TX,DT_CD");
            MaintainTransactionLog = false;
            IsMaintainUpdateAndCreationUserInfo = false;
        }

        public PadDate() { }

        /// <summary>
        /// The stored date of this code; a new one, saved by Save, when none is stored.
        /// </summary>
        public PadDate(string lossId, string code, GenericDataFactory dbFactory) : base(dbFactory)
        {
            IDbCommand command = DBFactory.GetCommand("SELECT * FROM PAD_DATE WHERE LOSS_GUID_TX = @LossId AND DT_CD = @Code");
            DBFactory.AddParameter(command, "@LossId", DbType.String, lossId);
            DBFactory.AddParameter(command, "@Code", DbType.String, code);
            SetRow(command);
            if (NewRow)
            {
                Row.LOSS_GUID_TX = lossId;
                Row.DT_CD = code;
            }
        }

        public string Name
        {
            get { return Row.GetDataRowColumnValue("DT_NM", string.Empty); }
            set { Row.DT_NM = value; }
        }

        public bool Active
        {
            get { return Row.GetDataRowColumnValue("ACTIVE", false); }
            set { Row.ACTIVE = value; }
        }

        /// <summary>
        /// The date and time, as text; empty when none is set.
        /// </summary>
        public string TimeStamp
        {
            get { return Date.HasValue ? Date.Value.ToString() : string.Empty; }
            set
            {
                DateTime timestamp;
                if (DateTime.TryParse(value, out timestamp))
                    Row.DT_TS = timestamp;
                else
                    Row["DT_TS"] = DBNull.Value;
            }
        }

        /// <summary>
        /// The date of an active row; null when none is set.
        /// </summary>
        public DateTime? Date
        {
            get { return IsExists && Active && !Row.IsNull("DT_TS") ? Row.DT_TS : (DateTime?)null; }
        }
    }
}
