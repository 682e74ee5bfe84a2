using System.Data;
using ZenveTo.BaseClasses;
using ZenveTo.DataLayer;
using LGRHumidityDataTable = PredictADry.BizLogic.PredictADryDataModel.LGR_HUMIDITYDataTable;
using LGRHumidityRow = PredictADry.BizLogic.PredictADryDataModel.LGR_HUMIDITYRow;

namespace PredictADry.BizLogic
{
    /// <summary>
    /// A dehumidifier model (table LGR_HUMIDITY): its name and AHAM capacity in pints per day.
    /// </summary>
    public class LGRHumidity : BFTableRow<LGRHumidityRow, LGRHumidityDataTable>
    {
        public override void initialize()
        {
            AddKey("LGR_ID_NB");
            MaintainTransactionLog = false;
            IsMaintainUpdateAndCreationUserInfo = false;
        }

        public LGRHumidity() { }

        /// <summary>
        /// The active model of this name for the franchise and account (or for every franchise).
        /// </summary>
        public LGRHumidity(string name, string franId, string accountId, GenericDataFactory dbFactory) : base(dbFactory)
        {
            IDbCommand command = DBFactory.GetCommand("SELECT TOP 1 * FROM LGR_HUMIDITY WHERE LGR_NM = @Name AND IsNull(ACTIVE, 1) = 1 " +
                "AND (FRANID IS NULL OR FRANID = @FranId) AND (PRI_ACCT_CD IS NULL OR PRI_ACCT_CD = @AccountId) ORDER BY FRANID DESC");
            DBFactory.AddParameter(command, "@Name", DbType.String, name);
            DBFactory.AddParameter(command, "@FranId", DbType.String, franId ?? string.Empty);
            DBFactory.AddParameter(command, "@AccountId", DbType.String, accountId ?? string.Empty);
            SetRow(command);
        }

        public long Id
        {
            get { return Row.GetDataRowColumnValue("LGR_ID_NB", 0L); }
        }

        public string DehumidifierName
        {
            get { return Row.GetDataRowColumnValue("LGR_NM", string.Empty); }
        }

        public long AHAM
        {
            get { return Row.GetDataRowColumnValue("AHAM_NB", 0L); }
        }

        /// <summary>
        /// The barcode of the unit chosen for this model, kept with the dehumidifier placed (Dehu).
        /// </summary>
        public string BarCode { get; set; }
    }

    /// <summary>
    /// The active dehumidifier models of a franchise and account (and those of every franchise), by name.
    /// </summary>
    public class LGRHumidities : BFTableRows<LGRHumidity, LGRHumidityDataTable, LGRHumidityRow>
    {
        public LGRHumidities() { }

        public LGRHumidities(string franId, string accountId, GenericDataFactory dbFactory) : base(dbFactory)
        {
            IDbCommand command = DBFactory.GetCommand("SELECT * FROM LGR_HUMIDITY WHERE IsNull(ACTIVE, 1) = 1 " +
                "AND (FRANID IS NULL OR FRANID = @FranId) AND (@AccountId = '' OR PRI_ACCT_CD IS NULL OR PRI_ACCT_CD = @AccountId) ORDER BY LGR_NM");
            DBFactory.AddParameter(command, "@FranId", DbType.String, franId ?? string.Empty);
            DBFactory.AddParameter(command, "@AccountId", DbType.String, accountId ?? string.Empty);
            FillTable(command);
        }
    }
}
