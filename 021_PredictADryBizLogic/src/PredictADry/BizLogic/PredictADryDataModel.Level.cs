/*
 * Defines the typed table and row for levels under a parent. Each level has a name, a description
 * and a sketch in three forms: the strings SKETCH_DATA and SKETCH_XAML and the byte array
 * SKETCH_IMAGE. Getters cast directly, so a null column throws when it is read.
 */
using System.Data;

namespace PredictADry.BizLogic
{
    public partial class PredictADryDataModel
    {
        #region DRY_LEVEL
        public class DRY_LEVELDataTable : ModelTable<DRY_LEVELRow>
        {
            public DRY_LEVELDataTable() : base("DRY_LEVEL", "GUID_TX", typeof(string), "PARENT_ID_TX", typeof(string), "ACTIVE", typeof(bool),
                "LEVEL_NM", typeof(string), "LEVEL_DESC", typeof(string), "SKETCH_DATA", typeof(string), "SKETCH_XAML", typeof(string),
                "SKETCH_IMAGE", typeof(byte[])) { }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new DRY_LEVELRow(builder);
            }
        }

        public class DRY_LEVELRow : DataRow
        {
            internal DRY_LEVELRow(DataRowBuilder builder) : base(builder) { }
            public string GUID_TX { get { return (string)this["GUID_TX"]; } set { this["GUID_TX"] = value; } }
            public string PARENT_ID_TX { get { return (string)this["PARENT_ID_TX"]; } set { this["PARENT_ID_TX"] = value; } }
            public bool ACTIVE { get { return (bool)this["ACTIVE"]; } set { this["ACTIVE"] = value; } }
            public string LEVEL_NM { get { return (string)this["LEVEL_NM"]; } set { this["LEVEL_NM"] = value; } }
            public string LEVEL_DESC { get { return (string)this["LEVEL_DESC"]; } set { this["LEVEL_DESC"] = value; } }
            public string SKETCH_DATA { get { return (string)this["SKETCH_DATA"]; } set { this["SKETCH_DATA"] = value; } }
            public string SKETCH_XAML { get { return (string)this["SKETCH_XAML"]; } set { this["SKETCH_XAML"] = value; } }
            /// <summary>
            /// If no image has been stored, SKETCH_IMAGE holds DBNull and the byte[] cast throws
            /// InvalidCastException, so check IsNull("SKETCH_IMAGE") before reading it on rows that
            /// may lack a sketch.
            /// </summary>
            public byte[] SKETCH_IMAGE { get { return (byte[])this["SKETCH_IMAGE"]; } set { this["SKETCH_IMAGE"] = value; } }
        }
        #endregion
    }
}
