using System;
using System.Data;

namespace PredictADry.BizLogic
{
    /// <summary>
    /// The part of DataManager that checks a loss's data before it is confirmed or sent.
    /// </summary>
    public class ExportData
    {
        public ExportData(DataManager bridge)
        {
            Bridge = bridge;
        }

        public DataManager Bridge { get; private set; }

        /// <summary>
        /// The number of moisture points of the loss (or of its chamber or room) whose latest reading has not reached
        /// its goal (UP_GetMMCompletion): the dry-out of a chamber asks for a note while any is left.
        /// </summary>
        public int GetDryoutConfirmStatus(string lossId, string chamberId, string areaId)
        {
            try
            {
                IDbCommand command = Bridge.DBFactory.CreateCommand("UP_GetMMCompletion");
                command.CommandType = CommandType.StoredProcedure;
                Bridge.DBFactory.AddParameter(command, "@plossId", DbType.String, lossId ?? string.Empty);
                Bridge.DBFactory.AddParameter(command, "@pchamberId", DbType.String, chamberId ?? string.Empty);
                Bridge.DBFactory.AddParameter(command, "@pAreaId", DbType.String, areaId ?? string.Empty);
                int count = 0;
                foreach (DataRow row in Bridge.DBFactory.ExecuteTable(command).Rows)
                {
                    if (Convert.ToInt32(row["ISMOISTUREGOALMET"]) == 0)
                        count++;
                }
                return count;
            }
            catch (Exception ex)
            {
                ex.LogThis();
                return 0;
            }
        }
    }
}
