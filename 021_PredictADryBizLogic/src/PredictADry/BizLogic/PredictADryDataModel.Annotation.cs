/*
 * Typed table and row for ANNOTATION, seven columns that tie a text note and an X/Y point to a
 * loss and a level. The getters cast directly, so any column holding DBNull throws
 * InvalidCastException when read.
 */
using System.Data;

namespace PredictADry.BizLogic
{
    public partial class PredictADryDataModel
    {
        #region ANNOTATION
        public class ANNOTATIONDataTable : ModelTable<ANNOTATIONRow>
        {
            /// <summary>
            /// The point coordinates are declared double, which is the type the AnnotationPointX
            /// and AnnotationPointY getters unbox to.
            /// </summary>
            public ANNOTATIONDataTable() : base("ANNOTATION", "GUID_TX", typeof(string), "LOSS_ID_TX", typeof(string), "LEVEL_ID_TX", typeof(string),
                "AnnotationPointX", typeof(double), "AnnotationPointY", typeof(double), "ANNOTATION_TX", typeof(string), "ACTIVE", typeof(bool)) { }

            /// <summary>
            /// Makes every row this table builds an ANNOTATIONRow.
            /// </summary>
            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new ANNOTATIONRow(builder);
            }
        }

        public class ANNOTATIONRow : DataRow
        {
            internal ANNOTATIONRow(DataRowBuilder builder) : base(builder) { }
            public string GUID_TX { get { return (string)this["GUID_TX"]; } set { this["GUID_TX"] = value; } }
            public string LOSS_ID_TX { get { return (string)this["LOSS_ID_TX"]; } set { this["LOSS_ID_TX"] = value; } }
            public string LEVEL_ID_TX { get { return (string)this["LEVEL_ID_TX"]; } set { this["LEVEL_ID_TX"] = value; } }
            /// <summary>
            /// Unboxing needs the exact stored type; the column is typed double, so the value the
            /// table holds is a double and this cast succeeds unless the column is DBNull.
            /// </summary>
            public double AnnotationPointX { get { return (double)this["AnnotationPointX"]; } set { this["AnnotationPointX"] = value; } }
            public double AnnotationPointY { get { return (double)this["AnnotationPointY"]; } set { this["AnnotationPointY"] = value; } }
            public string ANNOTATION_TX { get { return (string)this["ANNOTATION_TX"]; } set { this["ANNOTATION_TX"] = value; } }
            /// <summary>
            /// An unset ACTIVE reads as DBNull and throws rather than reading as false.
            /// </summary>
            public bool ACTIVE { get { return (bool)this["ACTIVE"]; } set { this["ACTIVE"] = value; } }
        }
        #endregion
    }
}
