using System;
using System.Data;
using ZenveTo.DataLayer;

namespace PredictADry.BizLogic
{
    public partial class PredictADryDataModel
    {
        #region COMMENTS
        public class COMMENTSDataTable : ModelTable<COMMENTSRow>
        {
            public COMMENTSDataTable() : base("COMMENTS", "GUID_TX", typeof(string), "ParentId", typeof(string), "ParentType", typeof(string),
                "ProjectId", typeof(string), "COMMENT_TX", typeof(string), "CATEGORY_CD", typeof(string), "CATEGORY_NM", typeof(string),
                "VISIBILITY_CD", typeof(string), "SENDTOXACT", typeof(bool), "CREATED_BY", typeof(string), "TimeStamp", typeof(DateTime),
                "UPLOADED", typeof(bool)) { }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new COMMENTSRow(builder);
            }
        }

        public class COMMENTSRow : DataRow
        {
            internal COMMENTSRow(DataRowBuilder builder) : base(builder) { }
            public string GUID_TX { get { return (string)this["GUID_TX"]; } set { this["GUID_TX"] = value; } }
            public string ParentId { get { return this.GetDataRowColumnValue("ParentId", string.Empty); } set { this["ParentId"] = value; } }
            public string ParentType { get { return this.GetDataRowColumnValue("ParentType", string.Empty); } set { this["ParentType"] = value; } }
            public string ProjectId { get { return this.GetDataRowColumnValue("ProjectId", string.Empty); } set { this["ProjectId"] = value; } }
            public string COMMENT_TX { get { return this.GetDataRowColumnValue("COMMENT_TX", string.Empty); } set { this["COMMENT_TX"] = value; } }
            public string CATEGORY_CD { get { return this.GetDataRowColumnValue("CATEGORY_CD", string.Empty); } set { this["CATEGORY_CD"] = value; } }
            public string CATEGORY_NM { get { return this.GetDataRowColumnValue("CATEGORY_NM", string.Empty); } set { this["CATEGORY_NM"] = value; } }
            public string VISIBILITY_CD { get { return this.GetDataRowColumnValue("VISIBILITY_CD", string.Empty); } set { this["VISIBILITY_CD"] = value; } }
            public bool SENDTOXACT { get { return this.GetDataRowColumnValue("SENDTOXACT", false); } set { this["SENDTOXACT"] = value; } }
            public string CREATED_BY { get { return this.GetDataRowColumnValue("CREATED_BY", string.Empty); } set { this["CREATED_BY"] = value; } }
            public DateTime TimeStamp { get { return this.GetDataRowColumnValue("TimeStamp", DateTime.MinValue); } set { this["TimeStamp"] = value; } }
            public bool UPLOADED { get { return this.GetDataRowColumnValue("UPLOADED", false); } set { this["UPLOADED"] = value; } }
        }
        #endregion
    }
}
