/*
 * Typed table and row pairs for nine tables, from WORKAUTH_TYPE through WORKAUTH_EMAIL, each
 * nested in the partial PredictADryDataModel. Every table constructor hands ModelTable the table
 * name followed by alternating column names and types. Every NewRowFromBuilder override makes the
 * table build its own row class, so rows taken from it can be cast to that class. Unlike the plain
 * casts in the other row classes of this model, every getter here reads through the
 * GetDataRowColumnValue extension from the imported data-layer namespace, giving it the column
 * name and a value of the property's own type. Every setter writes straight through the DataRow
 * indexer.
 */
using System;
using System.Data;
using ZenveTo.DataLayer;

namespace PredictADry.BizLogic
{
    public partial class PredictADryDataModel
    {
        #region WORKAUTH_TYPE
        public class WORKAUTH_TYPEDataTable : ModelTable<WORKAUTH_TYPERow>
        {
            public WORKAUTH_TYPEDataTable() : base("WORKAUTH_TYPE", "GUID_TX", typeof(string), "FRANID", typeof(string), "PRI_ACCT_CD", typeof(string), "WORK_NM", typeof(string), "WA_TEMPLATE_DESCRIPTION", typeof(string)) { }

            /// <summary>
            /// DataTable calls this whenever it creates a row, through NewRow or while loading,
            /// which is what lets a cast of any row in WORKAUTH_TYPE to WORKAUTH_TYPERow succeed;
            /// each table below overrides it the same way.
            /// </summary>
            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new WORKAUTH_TYPERow(builder);
            }
        }

        public class WORKAUTH_TYPERow : DataRow
        {
            internal WORKAUTH_TYPERow(DataRowBuilder builder) : base(builder) { }
            /// <summary>
            /// The getter passes GetDataRowColumnValue the column name and string.Empty, a value of
            /// the property's type, and what comes back for an empty cell is decided inside that
            /// extension, not here. The setter bypasses the extension and writes the value through
            /// the indexer; every row class below follows this pattern.
            /// </summary>
            public string GUID_TX { get { return this.GetDataRowColumnValue("GUID_TX", string.Empty); } set { this["GUID_TX"] = value; } }
            public string FRANID { get { return this.GetDataRowColumnValue("FRANID", string.Empty); } set { this["FRANID"] = value; } }
            public string PRI_ACCT_CD { get { return this.GetDataRowColumnValue("PRI_ACCT_CD", string.Empty); } set { this["PRI_ACCT_CD"] = value; } }
            public string WORK_NM { get { return this.GetDataRowColumnValue("WORK_NM", string.Empty); } set { this["WORK_NM"] = value; } }
            public string WA_TEMPLATE_DESCRIPTION { get { return this.GetDataRowColumnValue("WA_TEMPLATE_DESCRIPTION", string.Empty); } set { this["WA_TEMPLATE_DESCRIPTION"] = value; } }
        }
        #endregion

        #region SIGNATURE_DETAILS
        public class SIGNATURE_DETAILSDataTable : ModelTable<SIGNATURE_DETAILSRow>
        {
            /// <summary>
            /// SIGNATURE_DETAILS is the smallest table here, with just a GUID_TX and a SIG_NM
            /// string column, and its row uses the same getter and setter pattern as the others.
            /// </summary>
            public SIGNATURE_DETAILSDataTable() : base("SIGNATURE_DETAILS", "GUID_TX", typeof(string), "SIG_NM", typeof(string)) { }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new SIGNATURE_DETAILSRow(builder);
            }
        }

        public class SIGNATURE_DETAILSRow : DataRow
        {
            internal SIGNATURE_DETAILSRow(DataRowBuilder builder) : base(builder) { }
            public string GUID_TX { get { return this.GetDataRowColumnValue("GUID_TX", string.Empty); } set { this["GUID_TX"] = value; } }
            public string SIG_NM { get { return this.GetDataRowColumnValue("SIG_NM", string.Empty); } set { this["SIG_NM"] = value; } }
        }
        #endregion

        #region WORKTYPE_SIGNTYPE_REL
        public class WORKTYPE_SIGNTYPE_RELDataTable : ModelTable<WORKTYPE_SIGNTYPE_RELRow>
        {
            /// <summary>
            /// Each row holds three GUID strings. The arguments declare only names and types and
            /// add no DataRelation or constraint, so nothing in this class checks WORK_TYPE_GUID or
            /// SIGN_TYPE_GUID against rows of another table.
            /// </summary>
            public WORKTYPE_SIGNTYPE_RELDataTable() : base("WORKTYPE_SIGNTYPE_REL", "GUID_TX", typeof(string), "WORK_TYPE_GUID", typeof(string), "SIGN_TYPE_GUID", typeof(string)) { }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new WORKTYPE_SIGNTYPE_RELRow(builder);
            }
        }

        public class WORKTYPE_SIGNTYPE_RELRow : DataRow
        {
            internal WORKTYPE_SIGNTYPE_RELRow(DataRowBuilder builder) : base(builder) { }
            public string GUID_TX { get { return this.GetDataRowColumnValue("GUID_TX", string.Empty); } set { this["GUID_TX"] = value; } }
            public string WORK_TYPE_GUID { get { return this.GetDataRowColumnValue("WORK_TYPE_GUID", string.Empty); } set { this["WORK_TYPE_GUID"] = value; } }
            public string SIGN_TYPE_GUID { get { return this.GetDataRowColumnValue("SIGN_TYPE_GUID", string.Empty); } set { this["SIGN_TYPE_GUID"] = value; } }
        }
        #endregion

        #region WORKAUTH_MANUALDATA
        public class WORKAUTH_MANUALDATADataTable : ModelTable<WORKAUTH_MANUALDATARow>
        {
            /// <summary>
            /// All five columns are strings, so whatever VALUE holds for a KEYCODE is stored and
            /// returned as text, and any typed use needs a conversion by the reader. This table has
            /// no GUID_TX column; TEMPLATE_ID comes first instead.
            /// </summary>
            public WORKAUTH_MANUALDATADataTable() : base("WORKAUTH_MANUALDATA", "TEMPLATE_ID", typeof(string), "JOB_NO", typeof(string), "FRANID", typeof(string), "KEYCODE", typeof(string), "VALUE", typeof(string)) { }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new WORKAUTH_MANUALDATARow(builder);
            }
        }

        public class WORKAUTH_MANUALDATARow : DataRow
        {
            internal WORKAUTH_MANUALDATARow(DataRowBuilder builder) : base(builder) { }
            public string TEMPLATE_ID { get { return this.GetDataRowColumnValue("TEMPLATE_ID", string.Empty); } set { this["TEMPLATE_ID"] = value; } }
            public string JOB_NO { get { return this.GetDataRowColumnValue("JOB_NO", string.Empty); } set { this["JOB_NO"] = value; } }
            public string FRANID { get { return this.GetDataRowColumnValue("FRANID", string.Empty); } set { this["FRANID"] = value; } }
            public string KEYCODE { get { return this.GetDataRowColumnValue("KEYCODE", string.Empty); } set { this["KEYCODE"] = value; } }
            public string VALUE { get { return this.GetDataRowColumnValue("VALUE", string.Empty); } set { this["VALUE"] = value; } }
        }
        #endregion

        #region WORKAUTH_TEMPLATE_STORE
        public class WORKAUTH_TEMPLATE_STOREDataTable : ModelTable<WORKAUTH_TEMPLATE_STORERow>
        {
            /// <summary>
            /// LOSS_GUID here, and in WORKAUTH_SIGNATURE, SKETCH_NAME, SKETCH_DETAIL and
            /// WORKAUTH_EMAIL, is spelled without the _TX suffix that PAD_DATE and DRY_TRIP use in
            /// LOSS_GUID_TX. Code that filters several tables by the same loss value must use each
            /// table's own column name.
            /// </summary>
            public WORKAUTH_TEMPLATE_STOREDataTable() : base("WORKAUTH_TEMPLATE_STORE", "GUID_TX", typeof(string), "LOSS_GUID", typeof(string), "TEMPLATE_GUID", typeof(string), "TEMPLATE_DESC", typeof(string)) { }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new WORKAUTH_TEMPLATE_STORERow(builder);
            }
        }

        public class WORKAUTH_TEMPLATE_STORERow : DataRow
        {
            internal WORKAUTH_TEMPLATE_STORERow(DataRowBuilder builder) : base(builder) { }
            public string GUID_TX { get { return this.GetDataRowColumnValue("GUID_TX", string.Empty); } set { this["GUID_TX"] = value; } }
            public string LOSS_GUID { get { return this.GetDataRowColumnValue("LOSS_GUID", string.Empty); } set { this["LOSS_GUID"] = value; } }
            public string TEMPLATE_GUID { get { return this.GetDataRowColumnValue("TEMPLATE_GUID", string.Empty); } set { this["TEMPLATE_GUID"] = value; } }
            public string TEMPLATE_DESC { get { return this.GetDataRowColumnValue("TEMPLATE_DESC", string.Empty); } set { this["TEMPLATE_DESC"] = value; } }
        }
        #endregion

        #region WORKAUTH_SIGNATURE
        public class WORKAUTH_SIGNATUREDataTable : ModelTable<WORKAUTH_SIGNATURERow>
        {
            /// <summary>
            /// Seven string columns plus SIG_DT, a DateTime. REL_GUID, SIGN_TYPE_GUID and
            /// TEMPLATE_STORE_GUID are plain strings, and the arguments declare no link from them
            /// to other tables.
            /// </summary>
            public WORKAUTH_SIGNATUREDataTable() : base("WORKAUTH_SIGNATURE", "GUID_TX", typeof(string), "LOSS_GUID", typeof(string), "REL_GUID", typeof(string), "SIGN_TYPE_GUID", typeof(string), "FRANID", typeof(string), "PRI_ACCT_CD", typeof(string), "TEMPLATE_STORE_GUID", typeof(string), "SIG_DT", typeof(DateTime)) { }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new WORKAUTH_SIGNATURERow(builder);
            }
        }

        public class WORKAUTH_SIGNATURERow : DataRow
        {
            internal WORKAUTH_SIGNATURERow(DataRowBuilder builder) : base(builder) { }
            public string GUID_TX { get { return this.GetDataRowColumnValue("GUID_TX", string.Empty); } set { this["GUID_TX"] = value; } }
            public string LOSS_GUID { get { return this.GetDataRowColumnValue("LOSS_GUID", string.Empty); } set { this["LOSS_GUID"] = value; } }
            public string REL_GUID { get { return this.GetDataRowColumnValue("REL_GUID", string.Empty); } set { this["REL_GUID"] = value; } }
            public string SIGN_TYPE_GUID { get { return this.GetDataRowColumnValue("SIGN_TYPE_GUID", string.Empty); } set { this["SIGN_TYPE_GUID"] = value; } }
            public string FRANID { get { return this.GetDataRowColumnValue("FRANID", string.Empty); } set { this["FRANID"] = value; } }
            public string PRI_ACCT_CD { get { return this.GetDataRowColumnValue("PRI_ACCT_CD", string.Empty); } set { this["PRI_ACCT_CD"] = value; } }
            public string TEMPLATE_STORE_GUID { get { return this.GetDataRowColumnValue("TEMPLATE_STORE_GUID", string.Empty); } set { this["TEMPLATE_STORE_GUID"] = value; } }
            /// <summary>
            /// Here the second argument is DateTime.MinValue, matching the DateTime property type
            /// the way string.Empty matches the string properties; the extension decides when that
            /// value is what the getter returns.
            /// </summary>
            public DateTime SIG_DT { get { return this.GetDataRowColumnValue("SIG_DT", DateTime.MinValue); } set { this["SIG_DT"] = value; } }
        }
        #endregion

        #region SKETCH_NAME
        public class SKETCH_NAMEDataTable : ModelTable<SKETCH_NAMERow>
        {
            /// <summary>
            /// Six string columns, with PARENT_GUID beside LOSS_GUID. As with the other tables
            /// here, nothing in the arguments ties either column to another table.
            /// </summary>
            public SKETCH_NAMEDataTable() : base("SKETCH_NAME", "GUID_TX", typeof(string), "LOSS_GUID", typeof(string), "PARENT_GUID", typeof(string), "NOTE_TYPE", typeof(string), "SKETCH_NM", typeof(string), "USER_NM", typeof(string)) { }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new SKETCH_NAMERow(builder);
            }
        }

        public class SKETCH_NAMERow : DataRow
        {
            internal SKETCH_NAMERow(DataRowBuilder builder) : base(builder) { }
            public string GUID_TX { get { return this.GetDataRowColumnValue("GUID_TX", string.Empty); } set { this["GUID_TX"] = value; } }
            public string LOSS_GUID { get { return this.GetDataRowColumnValue("LOSS_GUID", string.Empty); } set { this["LOSS_GUID"] = value; } }
            public string PARENT_GUID { get { return this.GetDataRowColumnValue("PARENT_GUID", string.Empty); } set { this["PARENT_GUID"] = value; } }
            public string NOTE_TYPE { get { return this.GetDataRowColumnValue("NOTE_TYPE", string.Empty); } set { this["NOTE_TYPE"] = value; } }
            public string SKETCH_NM { get { return this.GetDataRowColumnValue("SKETCH_NM", string.Empty); } set { this["SKETCH_NM"] = value; } }
            public string USER_NM { get { return this.GetDataRowColumnValue("USER_NM", string.Empty); } set { this["USER_NM"] = value; } }
        }
        #endregion

        #region SKETCH_DETAIL
        public class SKETCH_DETAILDataTable : ModelTable<SKETCH_DETAILRow>
        {
            /// <summary>
            /// Each row carries one LINE_NO, a long, with COLOR and POINTS each stored as a single
            /// string cell. Any structure inside POINTS is neither parsed nor checked by this table
            /// or its row.
            /// </summary>
            public SKETCH_DETAILDataTable() : base("SKETCH_DETAIL", "GUID_TX", typeof(string), "LOSS_GUID", typeof(string), "SKETCH_GUID", typeof(string), "LINE_NO", typeof(long), "COLOR", typeof(string), "POINTS", typeof(string)) { }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new SKETCH_DETAILRow(builder);
            }
        }

        public class SKETCH_DETAILRow : DataRow
        {
            internal SKETCH_DETAILRow(DataRowBuilder builder) : base(builder) { }
            public string GUID_TX { get { return this.GetDataRowColumnValue("GUID_TX", string.Empty); } set { this["GUID_TX"] = value; } }
            public string LOSS_GUID { get { return this.GetDataRowColumnValue("LOSS_GUID", string.Empty); } set { this["LOSS_GUID"] = value; } }
            public string SKETCH_GUID { get { return this.GetDataRowColumnValue("SKETCH_GUID", string.Empty); } set { this["SKETCH_GUID"] = value; } }
            /// <summary>
            /// 0L is a long literal, so the second argument has the same type as the long property
            /// and the LINE_NO column.
            /// </summary>
            public long LINE_NO { get { return this.GetDataRowColumnValue("LINE_NO", 0L); } set { this["LINE_NO"] = value; } }
            public string COLOR { get { return this.GetDataRowColumnValue("COLOR", string.Empty); } set { this["COLOR"] = value; } }
            public string POINTS { get { return this.GetDataRowColumnValue("POINTS", string.Empty); } set { this["POINTS"] = value; } }
        }
        #endregion

        #region WORKAUTH_EMAIL
        public class WORKAUTH_EMAILDataTable : ModelTable<WORKAUTH_EMAILRow>
        {
            /// <summary>
            /// Twelve columns. TemplateIds is the one mixed-case name, and the row property uses
            /// that same spelling. EMAIL_TS is a DateTime, SEND_STATUS and ACTIVE are bools, and
            /// the address fields, subject, body and TemplateIds are each a single string cell.
            /// </summary>
            public WORKAUTH_EMAILDataTable() : base("WORKAUTH_EMAIL", "GUID_TX", typeof(string), "LOSS_GUID", typeof(string), "TemplateIds", typeof(string), "EMAIL_FROM", typeof(string), "EMAIL_TO", typeof(string), "EMAIL_CC", typeof(string), "EMAIL_BCC", typeof(string), "EMAIL_SUB_TX", typeof(string), "EMAIL_BODY", typeof(string), "EMAIL_TS", typeof(DateTime), "SEND_STATUS", typeof(bool), "ACTIVE", typeof(bool)) { }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new WORKAUTH_EMAILRow(builder);
            }
        }

        public class WORKAUTH_EMAILRow : DataRow
        {
            internal WORKAUTH_EMAILRow(DataRowBuilder builder) : base(builder) { }
            public string GUID_TX { get { return this.GetDataRowColumnValue("GUID_TX", string.Empty); } set { this["GUID_TX"] = value; } }
            public string LOSS_GUID { get { return this.GetDataRowColumnValue("LOSS_GUID", string.Empty); } set { this["LOSS_GUID"] = value; } }
            public string TemplateIds { get { return this.GetDataRowColumnValue("TemplateIds", string.Empty); } set { this["TemplateIds"] = value; } }
            public string EMAIL_FROM { get { return this.GetDataRowColumnValue("EMAIL_FROM", string.Empty); } set { this["EMAIL_FROM"] = value; } }
            public string EMAIL_TO { get { return this.GetDataRowColumnValue("EMAIL_TO", string.Empty); } set { this["EMAIL_TO"] = value; } }
            public string EMAIL_CC { get { return this.GetDataRowColumnValue("EMAIL_CC", string.Empty); } set { this["EMAIL_CC"] = value; } }
            public string EMAIL_BCC { get { return this.GetDataRowColumnValue("EMAIL_BCC", string.Empty); } set { this["EMAIL_BCC"] = value; } }
            public string EMAIL_SUB_TX { get { return this.GetDataRowColumnValue("EMAIL_SUB_TX", string.Empty); } set { this["EMAIL_SUB_TX"] = value; } }
            public string EMAIL_BODY { get { return this.GetDataRowColumnValue("EMAIL_BODY", string.Empty); } set { this["EMAIL_BODY"] = value; } }
            public DateTime EMAIL_TS { get { return this.GetDataRowColumnValue("EMAIL_TS", DateTime.MinValue); } set { this["EMAIL_TS"] = value; } }
            /// <summary>
            /// The bool properties pass false as their second argument, matching their type the
            /// same way string.Empty does for the string properties and DateTime.MinValue does for
            /// EMAIL_TS.
            /// </summary>
            public bool SEND_STATUS { get { return this.GetDataRowColumnValue("SEND_STATUS", false); } set { this["SEND_STATUS"] = value; } }
            public bool ACTIVE { get { return this.GetDataRowColumnValue("ACTIVE", false); } set { this["ACTIVE"] = value; } }
        }
        #endregion
    }
}
