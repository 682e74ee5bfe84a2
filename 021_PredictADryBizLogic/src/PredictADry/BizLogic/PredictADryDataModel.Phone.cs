/*
 * Typed table and row for PHONE, a seven-column table of string and bool cells. Unlike most row
 * classes in this model, each PHONERow getter first calls IsNull on its column and returns
 * string.Empty or false for DBNull instead of casting, so a DBNull cell does not throw. Setters
 * write through the indexer as given.
 */
using System.Data;

namespace PredictADry.BizLogic
{
    public partial class PredictADryDataModel
    {
        #region PHONE
        public class PHONEDataTable : ModelTable<PHONERow>
        {
            public PHONEDataTable() : base("PHONE", "GUID_TX", typeof(string), "PARENT_ID_TX", typeof(string),
                "PHONE_TYPE", typeof(string), "PHONE_NB", typeof(string), "PHONE_EXT", typeof(string),
                "PHONE_PRI_IN", typeof(bool), "ISDATAENCRYPTED", typeof(bool)) { }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new PHONERow(builder);
            }
        }

        public class PHONERow : DataRow
        {
            internal PHONERow(DataRowBuilder builder) : base(builder) { }
            /// <summary>
            /// Example: a row holding DBNull in PHONE_EXT reads back as "", exactly like a stored
            /// empty string, so these properties cannot tell the two apart. Call IsNull directly
            /// when the difference matters; the bool properties likewise return false for both
            /// DBNull and a stored false.
            /// </summary>
            public string GUID_TX { get { return IsNull("GUID_TX") ? string.Empty : (string)this["GUID_TX"]; } set { this["GUID_TX"] = value; } }
            public string PARENT_ID_TX { get { return IsNull("PARENT_ID_TX") ? string.Empty : (string)this["PARENT_ID_TX"]; } set { this["PARENT_ID_TX"] = value; } }
            public string PHONE_TYPE { get { return IsNull("PHONE_TYPE") ? string.Empty : (string)this["PHONE_TYPE"]; } set { this["PHONE_TYPE"] = value; } }
            public string PHONE_NB { get { return IsNull("PHONE_NB") ? string.Empty : (string)this["PHONE_NB"]; } set { this["PHONE_NB"] = value; } }
            public string PHONE_EXT { get { return IsNull("PHONE_EXT") ? string.Empty : (string)this["PHONE_EXT"]; } set { this["PHONE_EXT"] = value; } }
            public bool PHONE_PRI_IN { get { return IsNull("PHONE_PRI_IN") ? default(bool) : (bool)this["PHONE_PRI_IN"]; } set { this["PHONE_PRI_IN"] = value; } }
            public bool ISDATAENCRYPTED { get { return IsNull("ISDATAENCRYPTED") ? default(bool) : (bool)this["ISDATAENCRYPTED"]; } set { this["ISDATAENCRYPTED"] = value; } }
        }
        #endregion
    }
}
