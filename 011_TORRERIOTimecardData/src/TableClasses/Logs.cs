/*
 * Typed collection and row wrappers over the timecard data model's error log, log status and
 * server date tables, where each row type keys on ClientId and turns off transaction logging and
 * user tracking.
 */
#region Using...

using ZenveTo.BaseClasses;
using System.Data.SqlClient;

#endregion

namespace TORRERIO.Timecard.Data.TableClasses
{
    /// <summary>
    /// Collection over the ErrorLog typed table, holding Log items.
    /// </summary>
    public class Logs : BFTableRows<Log, TimecardDataModel.ErrorLogDataTable, TimecardDataModel.ErrorLogRow> { }

    public class LogStatuses : BFTableRows<LogStatus, TimecardDataModel.LogStatusDataTable, TimecardDataModel.LogStatusRow> { }

    public class LogStatus : BFTableRow<TimecardDataModel.LogStatusRow, TimecardDataModel.LogStatusDataTable>
    {
        public override void initialize()
        {
            // ClientId is registered as the key column for this row.
            this.AddKey("ClientId");

            this.TableName = Table.TableName;
            // Transaction logging and creation or update user stamping are both switched off for
            // this table.
            MaintainTransactionLog = false;
            IsMaintainUpdateAndCreationUserInfo = false;
        }
    }

    public class ServerDates : BFTableRows<ServerDate, TimecardDataModel.ServerDateDataTable, TimecardDataModel.ServerDateRow> { }

    public class ServerDate : BFTableRow<TimecardDataModel.ServerDateRow, TimecardDataModel.ServerDateDataTable>
    {
        public override void initialize()
        {
            this.AddKey("ClientId");

            this.TableName = Table.TableName;
            // Same key and settings as LogStatus.
            MaintainTransactionLog = false;
            IsMaintainUpdateAndCreationUserInfo = false;
        }
    }
}
