using System.Data.Common;

namespace PredictADry.BizLogic
{
    public partial class DataManager
    {
        /// <summary>
        /// The parts of the database's connection string (the repair of the log screen connects to master with them).
        /// </summary>
        public DbConnectionStringBuilder ConnectionStringBuilder
        {
            get { return new DbConnectionStringBuilder { ConnectionString = DBFactory.ConnectionString }; }
        }
    }
}
