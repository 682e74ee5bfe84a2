using System;
using System.Data;

namespace PredictADry.BizLogic
{
    public partial class PredictADryDataModel
    {
        #region COMMENTS
        public class COMMENTSDataTable : ModelTable<COMMENTSRow>
        {
            public COMMENTSDataTable() : base("COMMENTS", "GUID_TX", typeof(string), "PARENT_ID_TX", typeof(string),
                "PARENT_TYPE", typeof(string), "PROJECT_ID_TX", typeof(string), "COMMENT_TX", typeof(string),
                "TIMESTAMP_DT", typeof(DateTime)) { }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new COMMENTSRow(builder);
            }
        }

        public class COMMENTSRow : DataRow
        {
            internal COMMENTSRow(DataRowBuilder builder) : base(builder) { }
            public string GUID_TX { get { return IsNull("GUID_TX") ? string.Empty : (string)this["GUID_TX"]; } set { this["GUID_TX"] = value; } }
            public string PARENT_ID_TX { get { return IsNull("PARENT_ID_TX") ? string.Empty : (string)this["PARENT_ID_TX"]; } set { this["PARENT_ID_TX"] = value; } }
            public string PARENT_TYPE { get { return IsNull("PARENT_TYPE") ? string.Empty : (string)this["PARENT_TYPE"]; } set { this["PARENT_TYPE"] = value; } }
            public string PROJECT_ID_TX { get { return IsNull("PROJECT_ID_TX") ? string.Empty : (string)this["PROJECT_ID_TX"]; } set { this["PROJECT_ID_TX"] = value; } }
            public string COMMENT_TX { get { return IsNull("COMMENT_TX") ? string.Empty : (string)this["COMMENT_TX"]; } set { this["COMMENT_TX"] = value; } }
            public DateTime TIMESTAMP_DT { get { return IsNull("TIMESTAMP_DT") ? default(DateTime) : (DateTime)this["TIMESTAMP_DT"]; } set { this["TIMESTAMP_DT"] = value; } }
        }
        #endregion
    }
}
