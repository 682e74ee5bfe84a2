using System.Data;
using ZenveTo.BaseClasses;
using ZenveTo.DataLayer;
using TripDataTable = PredictADry.BizLogic.PredictADryDataModel.DRY_TRIPDataTable;
using TripRow = PredictADry.BizLogic.PredictADryDataModel.DRY_TRIPRow;

namespace PredictADry.BizLogic
{
    /// <summary>
    /// A trip (visit) of a loss (table DRY_TRIP): the day of drying it falls on (Trip) and its visit on that day.
    /// </summary>
    public class TripTable : BFTableRow<TripRow, TripDataTable>
    {
        public override void initialize()
        {
            AddKey("TRIP_ID_NB");
            MaintainTransactionLog = false;
            IsMaintainUpdateAndCreationUserInfo = false;
        }

        public TripTable() { }

        /// <summary>
        /// The stored trip of this id.
        /// </summary>
        public TripTable(long id, GenericDataFactory dbFactory) : base(dbFactory)
        {
            IDbCommand command = DBFactory.GetCommand("SELECT * FROM DRY_TRIP WHERE TRIP_ID_NB = @Id");
            DBFactory.AddParameter(command, "@Id", DbType.Int64, id);
            SetRow(command);
        }

        public long Id
        {
            get { return Row.GetDataRowColumnValue("TRIP_ID_NB", 0L); }
        }

        /// <summary>The day of drying of the trip.</summary>
        public int Trip
        {
            get { return Row.GetDataRowColumnValue("TRIP_DAY", 0); }
        }
    }

    /// <summary>
    /// The active trips of a loss, in order.
    /// </summary>
    public class TripTables : BFTableRows<TripTable, TripDataTable, TripRow>
    {
        public TripTables(string lossId, GenericDataFactory dbFactory) : base(dbFactory)
        {
            IDbCommand command = DBFactory.GetCommand("SELECT * FROM DRY_TRIP WHERE LOSS_GUID_TX = @LossId AND IsNull(ACTIVE, 1) = 1 ORDER BY TRIP_DAY, TRIP_NB");
            DBFactory.AddParameter(command, "@LossId", DbType.String, lossId ?? string.Empty);
            FillTable(command);
        }
    }
}
