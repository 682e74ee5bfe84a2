/*
 * Defines the typed table and row for a loss. A row holds identity columns (GUID_TX, LOSS_ID_NB,
 * FRANID, PRI_ACCT_CD), claim details, contact, address and phone text, flags, a version, and the
 * same index and factor columns that DRY_CHAMBER carries, plus CLS_ID_NB, CAT_ID_NB and
 * VIDEO_COUNT. The constructor only lists name and type pairs and makes no column auto-increment.
 * Every getter checks IsNull first and falls back to string.Empty, 0, false or DateTime.MinValue,
 * while every setter writes straight to the column.
 */
using System;
using System.Data;

namespace PredictADry.BizLogic
{
    public partial class PredictADryDataModel
    {
        #region LOSS
        public class LOSSDataTable : ModelTable<LOSSRow>
        {
            /// <summary>
            /// Four columns are int rather than long: SETTING, CLS_ID_NB, CAT_ID_NB and
            /// VIDEO_COUNT. Their getters unbox them as int, and unboxing an int as a long or the
            /// reverse throws InvalidCastException, so any type change here must be mirrored in the
            /// property.
            /// </summary>
            public LOSSDataTable() : base("LOSS", "GUID_TX", typeof(string), "FRANID", typeof(string), "PRI_ACCT_CD", typeof(string),
                "LOSS_NM", typeof(string), "LOSS_ID_NB", typeof(long), "LOSS_DT", typeof(DateTime),
                "CLAIM_NB", typeof(string), "CAUSE_TX", typeof(string), "JOB_TYPE", typeof(string),
                "ASSIGNMENTTYPE", typeof(string), "CLAIM_SOURCE", typeof(string), "TIME_ZONE", typeof(string),
                "CONTACT_NM", typeof(string), "CONTACT_EMAIL_TX", typeof(string), "INSURANCE_NM", typeof(string),
                "ADDRESS_TX", typeof(string), "ADDRESS_CITY_NM", typeof(string), "ADDRESS_STATE_NM", typeof(string),
                "ADDRESS_ZIP_CD", typeof(string), "ADDRESS_COUNTRY_NM", typeof(string), "PHONE_NB", typeof(string),
                "PHONE_EXT", typeof(string), "WORK_PHONE_NB", typeof(string), "WORK_PHONE_EXT", typeof(string),
                "OTHER_PHONE_NB", typeof(string), "OTHER_PHONE_EXT", typeof(string), "ISDATAENCRYPTED", typeof(bool),
                "ENCRYPTIONLEVEL", typeof(string), "MOLD_PRESENT", typeof(bool), "SETTING", typeof(int),
                "LOSS_LOCK", typeof(bool), "EXACTIMATE_IN", typeof(bool), "DIRTY", typeof(bool),
                "ISSERVERUPDATEAVAILABLE", typeof(bool), "VERSION_ID_NB", typeof(long), "CLS_ID_NB", typeof(int),
                "CAT_ID_NB", typeof(int), "CLASS_FACTOR", typeof(double), "BOD_INDEX", typeof(double),
                "BOD_FACTOR", typeof(double), "BC_INDEX", typeof(double), "BC_FACTOR", typeof(double),
                "HVAC_INDEX", typeof(double), "HVAC_FACTOR", typeof(double), "TBE_INDEX", typeof(double),
                "TBE_FACTOR", typeof(double), "WC_INDEX", typeof(double), "WEATHER_FACTOR", typeof(double),
                "DTL_DEHHU_CALC", typeof(bool), "VIDEO_COUNT", typeof(int)) { }

            /// <summary>
            /// Returning LOSSRow makes every row this table creates, whether by NewRow, Rows.Add or
            /// a load, castable to LOSSRow.
            /// </summary>
            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new LOSSRow(builder);
            }
        }

        /// <summary>
        /// A row of LOSS; a column left empty reads as its type's default.
        /// </summary>
        public class LOSSRow : DataRow
        {
            /// <summary>
            /// Internal, so rows are built only through the table, with DataTable supplying the
            /// builder.
            /// </summary>
            internal LOSSRow(DataRowBuilder builder) : base(builder) { }
            /// <summary>
            /// A null GUID_TX reads as string.Empty, so a lookup by GUID_TX cannot tell a missing
            /// key from an empty one. Check IsNull("GUID_TX") where that difference matters.
            /// </summary>
            public string GUID_TX { get { return IsNull("GUID_TX") ? string.Empty : (string)this["GUID_TX"]; } set { this["GUID_TX"] = value; } }
            public string FRANID { get { return IsNull("FRANID") ? string.Empty : (string)this["FRANID"]; } set { this["FRANID"] = value; } }
            public string PRI_ACCT_CD { get { return IsNull("PRI_ACCT_CD") ? string.Empty : (string)this["PRI_ACCT_CD"]; } set { this["PRI_ACCT_CD"] = value; } }
            public string LOSS_NM { get { return IsNull("LOSS_NM") ? string.Empty : (string)this["LOSS_NM"]; } set { this["LOSS_NM"] = value; } }
            /// <summary>
            /// LOSS_ID_NB is not auto-increment, so a new row whose id was never set reads 0, the
            /// same as a row with a stored 0.
            /// </summary>
            public long LOSS_ID_NB { get { return IsNull("LOSS_ID_NB") ? default(long) : (long)this["LOSS_ID_NB"]; } set { this["LOSS_ID_NB"] = value; } }
            /// <summary>
            /// An unset LOSS_DT reads default(DateTime), which equals DateTime.MinValue, so compare
            /// with DateTime.MinValue to find a loss that has no date.
            /// </summary>
            public DateTime LOSS_DT { get { return IsNull("LOSS_DT") ? default(DateTime) : (DateTime)this["LOSS_DT"]; } set { this["LOSS_DT"] = value; } }
            public string CLAIM_NB { get { return IsNull("CLAIM_NB") ? string.Empty : (string)this["CLAIM_NB"]; } set { this["CLAIM_NB"] = value; } }
            public string CAUSE_TX { get { return IsNull("CAUSE_TX") ? string.Empty : (string)this["CAUSE_TX"]; } set { this["CAUSE_TX"] = value; } }
            public string JOB_TYPE { get { return IsNull("JOB_TYPE") ? string.Empty : (string)this["JOB_TYPE"]; } set { this["JOB_TYPE"] = value; } }
            public string ASSIGNMENTTYPE { get { return IsNull("ASSIGNMENTTYPE") ? string.Empty : (string)this["ASSIGNMENTTYPE"]; } set { this["ASSIGNMENTTYPE"] = value; } }
            public string CLAIM_SOURCE { get { return IsNull("CLAIM_SOURCE") ? string.Empty : (string)this["CLAIM_SOURCE"]; } set { this["CLAIM_SOURCE"] = value; } }
            /// <summary>
            /// TIME_ZONE is plain text here, and nothing in this row applies it to LOSS_DT.
            /// </summary>
            public string TIME_ZONE { get { return IsNull("TIME_ZONE") ? string.Empty : (string)this["TIME_ZONE"]; } set { this["TIME_ZONE"] = value; } }
            public string CONTACT_NM { get { return IsNull("CONTACT_NM") ? string.Empty : (string)this["CONTACT_NM"]; } set { this["CONTACT_NM"] = value; } }
            public string CONTACT_EMAIL_TX { get { return IsNull("CONTACT_EMAIL_TX") ? string.Empty : (string)this["CONTACT_EMAIL_TX"]; } set { this["CONTACT_EMAIL_TX"] = value; } }
            public string INSURANCE_NM { get { return IsNull("INSURANCE_NM") ? string.Empty : (string)this["INSURANCE_NM"]; } set { this["INSURANCE_NM"] = value; } }
            public string ADDRESS_TX { get { return IsNull("ADDRESS_TX") ? string.Empty : (string)this["ADDRESS_TX"]; } set { this["ADDRESS_TX"] = value; } }
            public string ADDRESS_CITY_NM { get { return IsNull("ADDRESS_CITY_NM") ? string.Empty : (string)this["ADDRESS_CITY_NM"]; } set { this["ADDRESS_CITY_NM"] = value; } }
            public string ADDRESS_STATE_NM { get { return IsNull("ADDRESS_STATE_NM") ? string.Empty : (string)this["ADDRESS_STATE_NM"]; } set { this["ADDRESS_STATE_NM"] = value; } }
            public string ADDRESS_ZIP_CD { get { return IsNull("ADDRESS_ZIP_CD") ? string.Empty : (string)this["ADDRESS_ZIP_CD"]; } set { this["ADDRESS_ZIP_CD"] = value; } }
            public string ADDRESS_COUNTRY_NM { get { return IsNull("ADDRESS_COUNTRY_NM") ? string.Empty : (string)this["ADDRESS_COUNTRY_NM"]; } set { this["ADDRESS_COUNTRY_NM"] = value; } }
            /// <summary>
            /// Each phone number and its extension are separate string columns, so an unset
            /// extension reads string.Empty whether or not the number is set.
            /// </summary>
            public string PHONE_NB { get { return IsNull("PHONE_NB") ? string.Empty : (string)this["PHONE_NB"]; } set { this["PHONE_NB"] = value; } }
            public string PHONE_EXT { get { return IsNull("PHONE_EXT") ? string.Empty : (string)this["PHONE_EXT"]; } set { this["PHONE_EXT"] = value; } }
            public string WORK_PHONE_NB { get { return IsNull("WORK_PHONE_NB") ? string.Empty : (string)this["WORK_PHONE_NB"]; } set { this["WORK_PHONE_NB"] = value; } }
            public string WORK_PHONE_EXT { get { return IsNull("WORK_PHONE_EXT") ? string.Empty : (string)this["WORK_PHONE_EXT"]; } set { this["WORK_PHONE_EXT"] = value; } }
            public string OTHER_PHONE_NB { get { return IsNull("OTHER_PHONE_NB") ? string.Empty : (string)this["OTHER_PHONE_NB"]; } set { this["OTHER_PHONE_NB"] = value; } }
            public string OTHER_PHONE_EXT { get { return IsNull("OTHER_PHONE_EXT") ? string.Empty : (string)this["OTHER_PHONE_EXT"]; } set { this["OTHER_PHONE_EXT"] = value; } }
            /// <summary>
            /// ISDATAENCRYPTED and ENCRYPTIONLEVEL are stored as given; these accessors neither
            /// encrypt nor decrypt the contact, address or phone text.
            /// </summary>
            public bool ISDATAENCRYPTED { get { return IsNull("ISDATAENCRYPTED") ? default(bool) : (bool)this["ISDATAENCRYPTED"]; } set { this["ISDATAENCRYPTED"] = value; } }
            public string ENCRYPTIONLEVEL { get { return IsNull("ENCRYPTIONLEVEL") ? string.Empty : (string)this["ENCRYPTIONLEVEL"]; } set { this["ENCRYPTIONLEVEL"] = value; } }
            public bool MOLD_PRESENT { get { return IsNull("MOLD_PRESENT") ? default(bool) : (bool)this["MOLD_PRESENT"]; } set { this["MOLD_PRESENT"] = value; } }
            /// <summary>
            /// SETTING unboxes as int, and a null reads 0, the same as a stored 0.
            /// </summary>
            public int SETTING { get { return IsNull("SETTING") ? default(int) : (int)this["SETTING"]; } set { this["SETTING"] = value; } }
            public bool LOSS_LOCK { get { return IsNull("LOSS_LOCK") ? default(bool) : (bool)this["LOSS_LOCK"]; } set { this["LOSS_LOCK"] = value; } }
            public bool EXACTIMATE_IN { get { return IsNull("EXACTIMATE_IN") ? default(bool) : (bool)this["EXACTIMATE_IN"]; } set { this["EXACTIMATE_IN"] = value; } }
            /// <summary>
            /// Writing any property, these included, moves an Unchanged row to Modified in the
            /// DataRow's own RowState. That state is separate from the DIRTY column, which changes
            /// only when it is set.
            /// </summary>
            public bool DIRTY { get { return IsNull("DIRTY") ? default(bool) : (bool)this["DIRTY"]; } set { this["DIRTY"] = value; } }
            public bool ISSERVERUPDATEAVAILABLE { get { return IsNull("ISSERVERUPDATEAVAILABLE") ? default(bool) : (bool)this["ISSERVERUPDATEAVAILABLE"]; } set { this["ISSERVERUPDATEAVAILABLE"] = value; } }
            public long VERSION_ID_NB { get { return IsNull("VERSION_ID_NB") ? default(long) : (long)this["VERSION_ID_NB"]; } set { this["VERSION_ID_NB"] = value; } }
            public int CLS_ID_NB { get { return IsNull("CLS_ID_NB") ? default(int) : (int)this["CLS_ID_NB"]; } set { this["CLS_ID_NB"] = value; } }
            public int CAT_ID_NB { get { return IsNull("CAT_ID_NB") ? default(int) : (int)this["CAT_ID_NB"]; } set { this["CAT_ID_NB"] = value; } }
            /// <summary>
            /// The index and factor doubles read 0 when null. A loss never given a BC_FACTOR
            /// therefore reads the same as one stored as 0, and multiplying by it gives 0 in both
            /// cases.
            /// </summary>
            public double CLASS_FACTOR { get { return IsNull("CLASS_FACTOR") ? default(double) : (double)this["CLASS_FACTOR"]; } set { this["CLASS_FACTOR"] = value; } }
            public double BOD_INDEX { get { return IsNull("BOD_INDEX") ? default(double) : (double)this["BOD_INDEX"]; } set { this["BOD_INDEX"] = value; } }
            public double BOD_FACTOR { get { return IsNull("BOD_FACTOR") ? default(double) : (double)this["BOD_FACTOR"]; } set { this["BOD_FACTOR"] = value; } }
            public double BC_INDEX { get { return IsNull("BC_INDEX") ? default(double) : (double)this["BC_INDEX"]; } set { this["BC_INDEX"] = value; } }
            public double BC_FACTOR { get { return IsNull("BC_FACTOR") ? default(double) : (double)this["BC_FACTOR"]; } set { this["BC_FACTOR"] = value; } }
            public double HVAC_INDEX { get { return IsNull("HVAC_INDEX") ? default(double) : (double)this["HVAC_INDEX"]; } set { this["HVAC_INDEX"] = value; } }
            public double HVAC_FACTOR { get { return IsNull("HVAC_FACTOR") ? default(double) : (double)this["HVAC_FACTOR"]; } set { this["HVAC_FACTOR"] = value; } }
            public double TBE_INDEX { get { return IsNull("TBE_INDEX") ? default(double) : (double)this["TBE_INDEX"]; } set { this["TBE_INDEX"] = value; } }
            public double TBE_FACTOR { get { return IsNull("TBE_FACTOR") ? default(double) : (double)this["TBE_FACTOR"]; } set { this["TBE_FACTOR"] = value; } }
            public double WC_INDEX { get { return IsNull("WC_INDEX") ? default(double) : (double)this["WC_INDEX"]; } set { this["WC_INDEX"] = value; } }
            public double WEATHER_FACTOR { get { return IsNull("WEATHER_FACTOR") ? default(double) : (double)this["WEATHER_FACTOR"]; } set { this["WEATHER_FACTOR"] = value; } }
            /// <summary>
            /// DTL_DEHHU_CALC reads false when null here, but DRY_CHAMBER's column of the same name
            /// throws on null instead.
            /// </summary>
            public bool DTL_DEHHU_CALC { get { return IsNull("DTL_DEHHU_CALC") ? default(bool) : (bool)this["DTL_DEHHU_CALC"]; } set { this["DTL_DEHHU_CALC"] = value; } }
            /// <summary>
            /// VIDEO_COUNT is an int, and a null count reads 0, so an unset count looks the same as
            /// a stored zero.
            /// </summary>
            public int VIDEO_COUNT { get { return IsNull("VIDEO_COUNT") ? default(int) : (int)this["VIDEO_COUNT"]; } set { this["VIDEO_COUNT"] = value; } }
        }
        #endregion
    }
}
