using System.Data;
using ZenveTo.BaseClasses;
using ZenveTo.DataLayer;
using ReadingDataTable = PredictADry.BizLogic.PredictADryDataModel.MOISTUREREADINGDataTable;
using ReadingRow = PredictADry.BizLogic.PredictADryDataModel.MOISTUREREADINGRow;

namespace PredictADry.BizLogic
{
    /// <summary>
    /// The moisture readings of a moisture point, or of a trip of a loss, the latest first.
    /// </summary>
    public class MoistureReadings : BFTableRows<MoistureReading, ReadingDataTable, ReadingRow>
    {
        private const string CON_ACTIVE = " AND IsNull(MR.ACTIVE, 1) = 1";

        /// <summary>
        /// The active readings of a point.
        /// </summary>
        public MoistureReadings(string pointId, GenericDataFactory dbFactory) : this(true, pointId, dbFactory) { }

        /// <summary>
        /// The readings of a point: the active ones, or with <paramref name="isActiveOnly"/> false the removed ones too.
        /// </summary>
        public MoistureReadings(bool isActiveOnly, string pointId, GenericDataFactory dbFactory) : base(dbFactory)
        {
            IDbCommand command = DBFactory.GetCommand("SELECT MR.* FROM MOISTUREREADING MR WHERE MR.ParentId = @PointId"
                + (isActiveOnly ? CON_ACTIVE : string.Empty) + " ORDER BY MR.[TimeStamp] DESC");
            DBFactory.AddParameter(command, "@PointId", DbType.String, pointId ?? string.Empty);
            FillTable(command);
        }

        /// <summary>
        /// The active readings of a trip at the active points of a loss.
        /// </summary>
        public MoistureReadings(GenericDataFactory dbFactory, string lossId, string tripId) : base(dbFactory)
        {
            IDbCommand command = DBFactory.GetCommand("SELECT MR.* FROM MOISTUREREADING MR INNER JOIN VW_TB_MM_POINTS P ON P.PointId = MR.ParentId"
                + " WHERE P.LossId = @LossId AND IsNull(P.ACTIVE, 1) = 1 AND MR.TRIPID = @TripId" + CON_ACTIVE + " ORDER BY MR.[TimeStamp] DESC");
            DBFactory.AddParameter(command, "@LossId", DbType.String, lossId ?? string.Empty);
            DBFactory.AddParameter(command, "@TripId", DbType.String, tripId ?? string.Empty);
            FillTable(command);
        }

        /// <summary>
        /// Loads the rows of a query that joins more columns to the readings (see MoistureReading.GoalEmc).
        /// </summary>
        internal MoistureReadings(IDbCommand command, GenericDataFactory dbFactory) : base(dbFactory)
        {
            FillTable(command);
        }
    }
}
