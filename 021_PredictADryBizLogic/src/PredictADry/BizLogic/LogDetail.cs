using System;
using System.Data;
using ZenveTo.BaseClasses;
using ZenveTo.DataLayer;
using LogDetailDataTable = PredictADry.BizLogic.PredictADryDataModel.DRY_LOG_DETAILDataTable;
using LogDetailRow = PredictADry.BizLogic.PredictADryDataModel.DRY_LOG_DETAILRow;

namespace PredictADry.BizLogic
{
    /// <summary>
    /// One reading of a psychrometric log: temperature (°F), relative humidity (%), and the grains per pound and
    /// depression computed from them (ChamberUtil.SetPsychrometricReadingValues).
    /// </summary>
    public interface ILogDetail
    {
        string LogDetailId { get; set; }

        string ParentId { get; set; }

        bool Active { get; set; }

        double Temparature { get; set; }

        double RelativeHumidity { get; set; }

        double GrainsPerPound { get; set; }

        double GrainsDepression { get; set; }

        long DehuId { get; set; }

        float DehuReading { get; set; }

        string TimeStamp { get; set; }

        long TripId { get; set; }

        bool IsExists { get; set; }

        DateTime GetTimeStamp();

        void Save();
    }

    /// <summary>
    /// A reading of a chamber, inside, HVAC or dehumidifier log (table DRY_LOG_DETAIL), by its global id.
    /// </summary>
    public class LogDetail : LogDetail<LogDetailRow, LogDetailDataTable>
    {
        public LogDetail() { }

        public LogDetail(string logDetailId, GenericDataFactory dbFactory) : base(logDetailId, dbFactory) { }
    }

    /// <summary>
    /// A reading of a psychrometric log in the typed table of its kind (inside or outside readings).
    /// </summary>
    public class LogDetail<TRow, TTable> : BFTableRow<TRow, TTable>, ILogDetail
        where TRow : LogDetailRow
        where TTable : LogDetailDataTable, new()
    {
        public override void initialize()
        {
            AddKey("GUID_TX");
            MaintainTransactionLog = false;
            IsMaintainUpdateAndCreationUserInfo = false;
        }

        public LogDetail() { }

        /// <summary>
        /// The stored reading of this id; a new active one, taken now, with a new global id when none is stored.
        /// </summary>
        public LogDetail(string logDetailId, GenericDataFactory dbFactory) : base(dbFactory)
        {
            IDbCommand command = DBFactory.GetCommand("SELECT * FROM " + TableName + " WHERE GUID_TX = @LogDetailId");
            DBFactory.AddParameter(command, "@LogDetailId", DbType.String, logDetailId ?? string.Empty);
            SetRow(command);
            if (NewRow)
            {
                Row.GUID_TX = string.IsNullOrEmpty(logDetailId) ? Guid.NewGuid().ToString() : logDetailId;
                Row.ACTIVE = true;
                Row.TIMESTAMP = DateTime.Now;
            }
        }

        public bool DIRTY
        {
            get { return Dirty; }
            set { Dirty = value; }
        }

        public string LogDetailId
        {
            get { return Row.GetDataRowColumnValue("GUID_TX", string.Empty); }
            set { Row.GUID_TX = value; }
        }

        /// <summary>
        /// The log of the reading.
        /// </summary>
        public string ParentId
        {
            get { return Row.GetDataRowColumnValue("PARENT_ID_TX", string.Empty); }
            set { Row.PARENT_ID_TX = value; }
        }

        public bool Active
        {
            get { return Row.GetDataRowColumnValue("ACTIVE", true); }
            set { Row.ACTIVE = value; }
        }

        public double Temparature
        {
            get { return Row.GetDataRowColumnValue("TEMP_DC", 0d); }
            set { Row.TEMP_DC = value; }
        }

        public double RelativeHumidity
        {
            get { return Row.GetDataRowColumnValue("RH_DC", 0d); }
            set { Row.RH_DC = value; }
        }

        public double GrainsPerPound
        {
            get { return Row.GetDataRowColumnValue("GPP_DC", 0d); }
            set { Row.GPP_DC = value; }
        }

        public double GrainsDepression
        {
            get { return Row.GetDataRowColumnValue("GD_DC", 0d); }
            set { Row.GD_DC = value; }
        }

        /// <summary>
        /// The dehumidifier (DRY_DEHU) that was on the log at this reading.
        /// </summary>
        public long DehuId
        {
            get { return Row.GetDataRowColumnValue("DEHU_ID_NB", 0L); }
            set { Row.DEHU_ID_NB = value; }
        }

        /// <summary>
        /// The dehumidifier's meter at this reading.
        /// </summary>
        public float DehuReading
        {
            get { return Row.GetDataRowColumnValue("DEHU_READING", 0f); }
            set { Row.DEHU_READING = value; }
        }

        /// <summary>
        /// The trip (DRY_TRIP) the reading belongs to; 0 when none.
        /// </summary>
        public long TripId
        {
            get { return Row.GetDataRowColumnValue("TRIPID", 0L); }
            set { Row.TRIPID = value; }
        }

        public string TimeStamp
        {
            get { return GetTimeStamp().ToString(); }
            set
            {
                DateTime timestamp;
                if (DateTime.TryParse(value, out timestamp))
                    Row.TIMESTAMP = timestamp;
            }
        }

        public DateTime GetTimeStamp()
        {
            return Row.GetDataRowColumnValue("TIMESTAMP", DateTime.MinValue);
        }
    }

    /// <summary>
    /// A reading of an outside or unaffected log: the same columns, kept in table DRY_OUTSIDE_LOG_DETAIL.
    /// </summary>
    public class OutsideLogDetail : LogDetail<PredictADryDataModel.DRY_OUTSIDE_LOG_DETAILRow, PredictADryDataModel.DRY_OUTSIDE_LOG_DETAILDataTable>
    {
        public OutsideLogDetail() { }

        public OutsideLogDetail(string logDetailId, GenericDataFactory dbFactory) : base(logDetailId, dbFactory) { }
    }

    /// <summary>
    /// The active readings of a log, the latest first.
    /// </summary>
    public class LogDetails : BFTableRows<LogDetail, LogDetailDataTable, LogDetailRow>
    {
        public LogDetails() { }

        /// <summary>
        /// The active readings of a trip of a loss.
        /// </summary>
        public LogDetails(GenericDataFactory dbFactory, string lossId, string tripId) : base(dbFactory)
        {
            FillTable(TripCommand(dbFactory, "DRY_LOG_DETAIL", lossId, tripId));
        }

        internal static IDbCommand TripCommand(GenericDataFactory dbFactory, string table, string lossId, string tripId)
        {
            IDbCommand command = dbFactory.GetCommand("SELECT D.* FROM " + table + " D INNER JOIN DRY_LOG L ON L.GUID_TX = D.PARENT_ID_TX " +
                "WHERE L.LOSS_GUID_TX = @LossId AND D.TRIPID = @TripId AND IsNull(D.ACTIVE, 1) = 1 ORDER BY D.TIMESTAMP DESC");
            dbFactory.AddParameter(command, "@LossId", DbType.String, lossId ?? string.Empty);
            dbFactory.AddParameter(command, "@TripId", DbType.String, tripId ?? string.Empty);
            return command;
        }

        public LogDetails(string logId, GenericDataFactory dbFactory) : base(dbFactory)
        {
            IDbCommand command = DBFactory.GetCommand("SELECT * FROM DRY_LOG_DETAIL WHERE PARENT_ID_TX = @LogId AND IsNull(ACTIVE, 1) = 1 ORDER BY TIMESTAMP DESC");
            DBFactory.AddParameter(command, "@LogId", DbType.String, logId);
            FillTable(command);
        }

        /// <summary>
        /// After a chamber reading: the depressions of the chamber's dehumidifier and HVAC readings taken from
        /// <paramref name="timestamp"/> on, which are measured against the chamber's latest reading before them.
        /// </summary>
        public static void UpdateLatestDehuAndHVACGrainsDepression(string lossId, string chamberId, DateTime timestamp, GenericDataFactory dbFactory)
        {
            IDbCommand command = dbFactory.GetCommand("SELECT D.* FROM DRY_LOG_DETAIL D INNER JOIN DRY_LOG L ON L.GUID_TX = D.PARENT_ID_TX " +
                "WHERE L.CHAMBER_GUID_TX = @ChamberId AND L.LOG_TYPE IN ('D', 'H') AND IsNull(L.ACTIVE, 1) = 1 AND IsNull(D.ACTIVE, 1) = 1 AND D.TIMESTAMP >= @TimeStamp");
            dbFactory.AddParameter(command, "@ChamberId", DbType.String, chamberId);
            dbFactory.AddParameter(command, "@TimeStamp", DbType.DateTime, timestamp);
            LogDetails details = new LogDetails(dbFactory);
            details.FillTable(command);
            foreach (LogDetail detail in details)
            {
                detail.GrainsDepression = ChamberUtil.GetGrainsDepression(lossId, chamberId, "D", detail.GrainsPerPound, detail.GetTimeStamp(), dbFactory);
                detail.Save();
            }
        }

        private LogDetails(GenericDataFactory dbFactory) : base(dbFactory) { }
    }

    /// <summary>
    /// The active readings of an outside or unaffected log, the latest first.
    /// </summary>
    public class OutsideLogDetails : BFTableRows<OutsideLogDetail, PredictADryDataModel.DRY_OUTSIDE_LOG_DETAILDataTable, PredictADryDataModel.DRY_OUTSIDE_LOG_DETAILRow>
    {
        public OutsideLogDetails() { }

        public OutsideLogDetails(GenericDataFactory dbFactory, string lossId, string tripId) : base(dbFactory)
        {
            FillTable(LogDetails.TripCommand(dbFactory, "DRY_OUTSIDE_LOG_DETAIL", lossId, tripId));
        }

        public OutsideLogDetails(string logId, GenericDataFactory dbFactory) : base(dbFactory)
        {
            IDbCommand command = DBFactory.GetCommand("SELECT * FROM DRY_OUTSIDE_LOG_DETAIL WHERE PARENT_ID_TX = @LogId AND IsNull(ACTIVE, 1) = 1 ORDER BY TIMESTAMP DESC");
            DBFactory.AddParameter(command, "@LogId", DbType.String, logId);
            FillTable(command);
        }

        /// <summary>
        /// The grains per pound of the loss's latest outside reading at or before <paramref name="timestamp"/>; 0 when none.
        /// </summary>
        public static double GetLatestOutsideGpp(string lossId, string timestamp, GenericDataFactory dbFactory)
        {
            DateTime time;
            if (!DateTime.TryParse(timestamp, out time))
                time = DateTime.MaxValue;
            return ChamberUtil.GetLatestGpp(lossId, string.Empty, "O", time, dbFactory);
        }
    }
}
