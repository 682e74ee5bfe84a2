using System.Data;

namespace PredictADry.BizLogic
{
    public partial class PredictADryDataModel
    {
        #region DRY_LEVEL
        public class DRY_LEVELDataTable : ModelTable<DRY_LEVELRow>
        {
            public DRY_LEVELDataTable() : base("DRY_LEVEL", "GUID_TX", typeof(string), "PARENT_ID_TX", typeof(string), "ACTIVE", typeof(bool),
                "LEVEL_NM", typeof(string), "LEVEL_DESC", typeof(string)) { }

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
        }
        #endregion
    }
}
