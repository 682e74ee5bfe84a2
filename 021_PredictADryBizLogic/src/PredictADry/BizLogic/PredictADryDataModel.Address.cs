/*
 * Typed table and row for ADDRESS, built like the other model tables except that each getter
 * checks IsNull before casting. An unset string column therefore reads as an empty string, and an
 * unset flag reads as false. GUID_TX, PARENT_ID_TX and ADDRESS_TYPE are the kinds of columns
 * ParentTypeRow's queries and Save use: a stored key, a parent id and a kind.
 */
using System.Data;

namespace PredictADry.BizLogic
{
    public partial class PredictADryDataModel
    {
        #region ADDRESS
        public class ADDRESSDataTable : ModelTable<ADDRESSRow>
        {
            /// <summary>
            /// Ten columns in name/type pairs after the table name; all are strings except the two
            /// bool flags.
            /// </summary>
            public ADDRESSDataTable() : base("ADDRESS", "GUID_TX", typeof(string), "PARENT_ID_TX", typeof(string),
                "ADDRESS_TYPE", typeof(string), "ADDRESS_TX", typeof(string), "ADDRESS_CITY_NM", typeof(string),
                "ADDRESS_STATE_NM", typeof(string), "ADDRESS_ZIP_CD", typeof(string),
                "ADDRESS_COUNTRY_NM", typeof(string), "ADDRESS_PRI_IN", typeof(bool), "ISDATAENCRYPTED", typeof(bool)) { }

            /// <summary>
            /// Makes every row this table builds an ADDRESSRow.
            /// </summary>
            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new ADDRESSRow(builder);
            }
        }

        public class ADDRESSRow : DataRow
        {
            internal ADDRESSRow(DataRowBuilder builder) : base(builder) { }
            /// <summary>
            /// DBNull and a stored empty string both read as an empty string, so this getter alone
            /// cannot tell them apart; IsNull on the column can.
            /// </summary>
            public string GUID_TX { get { return IsNull("GUID_TX") ? string.Empty : (string)this["GUID_TX"]; } set { this["GUID_TX"] = value; } }
            public string PARENT_ID_TX { get { return IsNull("PARENT_ID_TX") ? string.Empty : (string)this["PARENT_ID_TX"]; } set { this["PARENT_ID_TX"] = value; } }
            public string ADDRESS_TYPE { get { return IsNull("ADDRESS_TYPE") ? string.Empty : (string)this["ADDRESS_TYPE"]; } set { this["ADDRESS_TYPE"] = value; } }
            public string ADDRESS_TX { get { return IsNull("ADDRESS_TX") ? string.Empty : (string)this["ADDRESS_TX"]; } set { this["ADDRESS_TX"] = value; } }
            public string ADDRESS_CITY_NM { get { return IsNull("ADDRESS_CITY_NM") ? string.Empty : (string)this["ADDRESS_CITY_NM"]; } set { this["ADDRESS_CITY_NM"] = value; } }
            public string ADDRESS_STATE_NM { get { return IsNull("ADDRESS_STATE_NM") ? string.Empty : (string)this["ADDRESS_STATE_NM"]; } set { this["ADDRESS_STATE_NM"] = value; } }
            public string ADDRESS_ZIP_CD { get { return IsNull("ADDRESS_ZIP_CD") ? string.Empty : (string)this["ADDRESS_ZIP_CD"]; } set { this["ADDRESS_ZIP_CD"] = value; } }
            public string ADDRESS_COUNTRY_NM { get { return IsNull("ADDRESS_COUNTRY_NM") ? string.Empty : (string)this["ADDRESS_COUNTRY_NM"]; } set { this["ADDRESS_COUNTRY_NM"] = value; } }
            /// <summary>
            /// default(bool) is false, so an address whose flag was never set reads as not primary.
            /// </summary>
            public bool ADDRESS_PRI_IN { get { return IsNull("ADDRESS_PRI_IN") ? default(bool) : (bool)this["ADDRESS_PRI_IN"]; } set { this["ADDRESS_PRI_IN"] = value; } }
            /// <summary>
            /// Like the primary flag, an unset value reads as false, the same as one stored as
            /// false.
            /// </summary>
            public bool ISDATAENCRYPTED { get { return IsNull("ISDATAENCRYPTED") ? default(bool) : (bool)this["ISDATAENCRYPTED"]; } set { this["ISDATAENCRYPTED"] = value; } }
        }
        #endregion
    }
}
