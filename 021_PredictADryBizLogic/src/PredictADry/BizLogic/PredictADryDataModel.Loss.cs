using System.Data;

namespace PredictADry.BizLogic
{
    public partial class PredictADryDataModel
    {
        #region LOSS
        public class LOSSDataTable : ModelTable<LOSSRow>
        {
            public LOSSDataTable() : base("LOSS", "GUID_TX", typeof(string), "FRANID", typeof(string), "PRI_ACCT_CD", typeof(string),
                "LOSS_NM", typeof(string)) { }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new LOSSRow(builder);
            }
        }

        public class LOSSRow : DataRow
        {
            internal LOSSRow(DataRowBuilder builder) : base(builder) { }
            public string GUID_TX { get { return (string)this["GUID_TX"]; } set { this["GUID_TX"] = value; } }
            public string FRANID { get { return (string)this["FRANID"]; } set { this["FRANID"] = value; } }
            public string PRI_ACCT_CD { get { return (string)this["PRI_ACCT_CD"]; } set { this["PRI_ACCT_CD"] = value; } }
            public string LOSS_NM { get { return (string)this["LOSS_NM"]; } set { this["LOSS_NM"] = value; } }
        }
        #endregion
    }
}
