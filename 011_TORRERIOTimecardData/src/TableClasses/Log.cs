using System;
using ZenveTo.BaseClasses;
using ZenveTo.DataLayer;
using TimecardDataModel;

namespace TORRERIO.Timecard.Data.TableClasses
{
    /// <summary>
    /// A row of ErrorLog: an error that a download or an import met.
    /// </summary>
    public class Log : BFTableRow<ErrorLogRow, ErrorLogDataTable>
    {
        public override void initialize()
        {
            this.AddKey("ClientId");

            this.TableName = Table.TableName;
            MaintainTransactionLog = false;
            IsMaintainUpdateAndCreationUserInfo = false;
        }

        public Log() { }

        private Log(GenericDataFactory dbFactory) : base(dbFactory) { }

        /// <summary>
        /// Logs the error and stores it in ErrorLog; a failure to store it is only logged.
        /// </summary>
        public static void LogError(Exception exception, GenericDataFactory dbFactory)
        {
            exception.LogThis();
            try
            {
                var log = new Log(dbFactory);
                log.Row.ClientId = Guid.NewGuid().ToString();
                log.Row.ErrorMessage = exception.Message;
                log.Row.ErrorDetails = exception.ToString();
                log.Row.TimeStamp = DateTime.Now;
                log.Save();
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }
    }
}
