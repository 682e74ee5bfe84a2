using System.Data.Common;

namespace PredictADry.BizLogic
{
    public partial class DataManager
    {
        /// <summary>
        /// The name of the program's database (the connection string's Initial Catalog).
        /// </summary>
        public string GetDatabaseName()
        {
            object name;
            DbConnectionStringBuilder builder = new DbConnectionStringBuilder { ConnectionString = DBFactory.ConnectionString };
            return builder.TryGetValue("initial catalog", out name) || builder.TryGetValue("database", out name) ? name.ToString() : string.Empty;
        }
    }
}
