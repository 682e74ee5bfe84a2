using System.Data;

namespace PredictADry.BizLogic
{
    public partial class MasterDataUtils
    {
        /// <summary>
        /// The countries a loss may be in (CODE, NAME), by name.
        /// </summary>
        public DataTable Countries
        {
            get { return Bridge.DBFactory.ExecuteTable("SELECT CODE, NAME FROM COUNTRY ORDER BY NAME"); }
        }
    }
}
