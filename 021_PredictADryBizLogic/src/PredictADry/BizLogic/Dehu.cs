using System;
using System.Data;
using ZenveTo.BaseClasses;
using ZenveTo.DataLayer;
using DehuDataTable = PredictADry.BizLogic.PredictADryDataModel.DRY_DEHUDataTable;
using DehuRow = PredictADry.BizLogic.PredictADryDataModel.DRY_DEHURow;

namespace PredictADry.BizLogic
{
    /// <summary>
    /// A dehumidifier placed on a dehumidifier log (table DRY_DEHU): its model, label, barcode and meter readings.
    /// </summary>
    public class Dehu : BFTableRow<DehuRow, DehuDataTable>
    {
        public override void initialize()
        {
            AddKey("GUID_TX");
            MaintainTransactionLog = false;
            IsMaintainUpdateAndCreationUserInfo = false;
        }

        public Dehu() { }

        /// <summary>
        /// A new dehumidifier of the model on the log, saved by Save.
        /// </summary>
        public Dehu(string logId, LGRHumidity dehumidifier, GenericDataFactory dbFactory) : base(dbFactory)
        {
            Row.GUID_TX = Guid.NewGuid().ToString();
            Row.LOG_GUID_TX = logId;
            Row.LGR_ID_NB = dehumidifier.Id;
            Row.LGR_NM = dehumidifier.DehumidifierName;
            Row.ACTIVE = true;
            if (!string.IsNullOrEmpty(dehumidifier.BarCode))
                Row.BARCODE = dehumidifier.BarCode;
        }

        /// <summary>
        /// The number of the dehumidifier, which its readings keep (LogDetail.DehuId).
        /// </summary>
        public long Id
        {
            get { return Row.GetDataRowColumnValue("DEHU_ID_NB", 0L); }
        }

        public string DehumidifierName
        {
            get { return Row.GetDataRowColumnValue("LGR_NM", string.Empty); }
        }

        public string DehuLabel
        {
            get { return Row.GetDataRowColumnValue("DEHU_LABEL", string.Empty); }
            set { Row.DEHU_LABEL = value; }
        }

        public float StartReading
        {
            get { return Row.GetDataRowColumnValue("START_READING", 0f); }
            set { Row.START_READING = value; }
        }

        public float EndReading
        {
            get { return Row.GetDataRowColumnValue("END_READING", 0f); }
            set { Row.END_READING = value; }
        }

        /// <summary>
        /// The current (latest) dehumidifier of the log; null when none was placed.
        /// </summary>
        public static Dehu GetLatest(string logId, GenericDataFactory dbFactory)
        {
            Dehu dehu = new Dehu() { DBFactory = dbFactory };
            IDbCommand command = dbFactory.GetCommand("SELECT TOP 1 * FROM DRY_DEHU WHERE LOG_GUID_TX = @LogId AND IsNull(ACTIVE, 1) = 1 ORDER BY DEHU_ID_NB DESC");
            dbFactory.AddParameter(command, "@LogId", DbType.String, logId);
            dehu.SetRow(command);
            return dehu.IsExists ? dehu : null;
        }
    }
}
