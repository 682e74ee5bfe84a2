/*
 * Defines the typed table and row for contacts under a parent record. Every getter first checks
 * IsNull and returns string.Empty or false for a null column instead of throwing, while every
 * setter writes the value straight to the column.
 */
using System.Data;

namespace PredictADry.BizLogic
{
    public partial class PredictADryDataModel
    {
        #region CONTACT
        public class CONTACTDataTable : ModelTable<CONTACTRow>
        {
            public CONTACTDataTable() : base("CONTACT", "GUID_TX", typeof(string), "PARENT_ID_TX", typeof(string),
                "CONTACT_TYPE", typeof(string), "CONTACT_NM", typeof(string), "CONTACT_EMAIL_TX", typeof(string),
                "CONTACT_REF_TYPE", typeof(string), "CONTACT_PRI_IN", typeof(bool), "ISDATAENCRYPTED", typeof(bool)) { }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new CONTACTRow(builder);
            }
        }

        public class CONTACTRow : DataRow
        {
            internal CONTACTRow(DataRowBuilder builder) : base(builder) { }
            /// <summary>
            /// IsNull looks for DBNull by column name, so a missing value reads as string.Empty.
            /// Writing that value back stores an empty string rather than DBNull, and after that a
            /// null and an empty value can no longer be told apart.
            /// </summary>
            public string GUID_TX { get { return IsNull("GUID_TX") ? string.Empty : (string)this["GUID_TX"]; } set { this["GUID_TX"] = value; } }
            public string PARENT_ID_TX { get { return IsNull("PARENT_ID_TX") ? string.Empty : (string)this["PARENT_ID_TX"]; } set { this["PARENT_ID_TX"] = value; } }
            public string CONTACT_TYPE { get { return IsNull("CONTACT_TYPE") ? string.Empty : (string)this["CONTACT_TYPE"]; } set { this["CONTACT_TYPE"] = value; } }
            public string CONTACT_NM { get { return IsNull("CONTACT_NM") ? string.Empty : (string)this["CONTACT_NM"]; } set { this["CONTACT_NM"] = value; } }
            public string CONTACT_EMAIL_TX { get { return IsNull("CONTACT_EMAIL_TX") ? string.Empty : (string)this["CONTACT_EMAIL_TX"]; } set { this["CONTACT_EMAIL_TX"] = value; } }
            public string CONTACT_REF_TYPE { get { return IsNull("CONTACT_REF_TYPE") ? string.Empty : (string)this["CONTACT_REF_TYPE"]; } set { this["CONTACT_REF_TYPE"] = value; } }
            /// <summary>
            /// default(bool) is false, so an unset CONTACT_PRI_IN reads the same as one stored as
            /// false.
            /// </summary>
            public bool CONTACT_PRI_IN { get { return IsNull("CONTACT_PRI_IN") ? default(bool) : (bool)this["CONTACT_PRI_IN"]; } set { this["CONTACT_PRI_IN"] = value; } }
            public bool ISDATAENCRYPTED { get { return IsNull("ISDATAENCRYPTED") ? default(bool) : (bool)this["ISDATAENCRYPTED"]; } set { this["ISDATAENCRYPTED"] = value; } }
        }
        #endregion
    }
}
