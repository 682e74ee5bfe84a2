using System;
using System.Data;
using ZenveTo.BaseClasses;
using ZenveTo.DataLayer;
using LogDataTable = PredictADry.BizLogic.PredictADryDataModel.DRY_LOGDataTable;
using LogRow = PredictADry.BizLogic.PredictADryDataModel.DRY_LOGRow;

namespace PredictADry.BizLogic
{
    /// <summary>
    /// A psychrometric log: where readings are taken (LogType: C chamber, D dehumidifier, H HVAC outlet, A, I, S inside;
    /// O outside and U unaffected, whose readings are kept apart).
    /// </summary>
    public interface ILog
    {
        string LogId { get; }

        string LogName { get; }

        string LogType { get; }

        bool Active { get; }

        /// <summary>
        /// True while the log is taken out of use (a dehumidifier removed from the chamber); its readings stay.
        /// </summary>
        bool IsRemoved { get; }
    }

    /// <summary>
    /// A psychrometric log of a loss or one of its chambers (table DRY_LOG), by its global id.
    /// </summary>
    public class Log : BFTableRow<LogRow, LogDataTable>, ILog
    {
        public override void initialize()
        {
            AddKey("GUID_TX");
            MaintainTransactionLog = false;
            IsMaintainUpdateAndCreationUserInfo = false;
        }

        public Log() { }

        /// <summary>
        /// The stored log of this id; a new active log with a new global id, saved by Save, when none is stored.
        /// </summary>
        public Log(string logId, GenericDataFactory dbFactory) : base(dbFactory)
        {
            IDbCommand command = DBFactory.GetCommand("SELECT * FROM DRY_LOG WHERE GUID_TX = @LogId");
            DBFactory.AddParameter(command, "@LogId", DbType.String, logId ?? string.Empty);
            SetRow(command);
            if (NewRow)
            {
                Row.GUID_TX = string.IsNullOrEmpty(logId) ? Guid.NewGuid().ToString() : logId;
                Row.ACTIVE = true;
                Row.IS_REMOVED = false;
            }
        }

        public string LogId
        {
            get { return Row.GetDataRowColumnValue("GUID_TX", string.Empty); }
        }

        public string LogName
        {
            get { return Row.GetDataRowColumnValue("LOG_NM", string.Empty); }
        }

        public string LogType
        {
            get { return Row.GetDataRowColumnValue("LOG_TYPE", string.Empty); }
        }

        public string ChamberId
        {
            get { return Row.GetDataRowColumnValue("CHAMBER_GUID_TX", string.Empty); }
        }

        public bool Active
        {
            get { return Row.GetDataRowColumnValue("ACTIVE", true); }
        }

        public bool IsRemoved
        {
            get { return Row.GetDataRowColumnValue("IS_REMOVED", false); }
        }

        /// <summary>
        /// Takes the log out of use, or back into use, and saves it.
        /// </summary>
        public void ActivateOrDeactivate()
        {
            Row.IS_REMOVED = !IsRemoved;
            Save();
        }
    }

    /// <summary>
    /// Active psychrometric logs of a chamber (of one type, or all), in the order they were made.
    /// </summary>
    public class Logs : BFTableRows<Log, LogDataTable, LogRow>
    {
        public Logs() { }

        public Logs(string chamberId, string logType, GenericDataFactory dbFactory) : base(dbFactory)
        {
            IDbCommand command = DBFactory.GetCommand("SELECT * FROM DRY_LOG WHERE CHAMBER_GUID_TX = @ChamberId AND (@LogType = '' OR LOG_TYPE = @LogType) " +
                "AND IsNull(ACTIVE, 1) = 1 ORDER BY LOG_ID_NB");
            DBFactory.AddParameter(command, "@ChamberId", DbType.String, chamberId);
            DBFactory.AddParameter(command, "@LogType", DbType.String, logType ?? string.Empty);
            FillTable(command);
        }
    }

    /// <summary>
    /// The outside or unaffected log of a loss.
    /// </summary>
    public class OutsideLog : Log
    {
    }

    /// <summary>
    /// The active outside and unaffected logs of a loss.
    /// </summary>
    public class OutsideLogs : BFTableRows<OutsideLog, LogDataTable, LogRow>
    {
        public OutsideLogs() { }

        public OutsideLogs(string lossId, GenericDataFactory dbFactory) : base(dbFactory)
        {
            IDbCommand command = DBFactory.GetCommand("SELECT * FROM DRY_LOG WHERE LOSS_GUID_TX = @LossId AND LOG_TYPE IN ('O', 'U') AND IsNull(ACTIVE, 1) = 1 ORDER BY LOG_ID_NB");
            DBFactory.AddParameter(command, "@LossId", DbType.String, lossId);
            FillTable(command);
        }
    }
}
