/*
 * Links chambers to rooms: each row pairs one CHAMBER_ID_NB with one AREA_ID_NB, so a chamber with
 * three rooms has three rows. Neither id is made auto-increment, and both getters cast directly,
 * so reading a row with either id unset throws InvalidCastException.
 */
using System;
using System.Data;

namespace PredictADry.BizLogic
{
    public partial class PredictADryDataModel
    {
        #region DRY_CHAMBER_AREA
        /// <summary>
        /// The rooms (DRY_AREA) of each drying chamber.
        /// </summary>
        public class DRY_CHAMBER_AREADataTable : ModelTable<DRY_CHAMBER_AREARow>
        {
            public DRY_CHAMBER_AREADataTable() : base("DRY_CHAMBER_AREA", "CHAMBER_ID_NB", typeof(long), "AREA_ID_NB", typeof(long)) { }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new DRY_CHAMBER_AREARow(builder);
            }
        }

        public class DRY_CHAMBER_AREARow : DataRow
        {
            internal DRY_CHAMBER_AREARow(DataRowBuilder builder) : base(builder) { }
            public long CHAMBER_ID_NB { get { return (long)this["CHAMBER_ID_NB"]; } set { this["CHAMBER_ID_NB"] = value; } }
            public long AREA_ID_NB { get { return (long)this["AREA_ID_NB"]; } set { this["AREA_ID_NB"] = value; } }
        }
        #endregion
    }
}
