using System.Data;

namespace PredictADry.BizLogic
{
    public partial class PredictADryDataModel
    {
        #region LOSS
        public class LOSSDataTable : ModelTable<LOSSRow>
        {
            public LOSSDataTable() : base("LOSS", "GUID_TX", typeof(string), "FRANID", typeof(string), "PRI_ACCT_CD", typeof(string),
                "LOSS_NM", typeof(string), "BC_INDEX", typeof(double), "BC_FACTOR", typeof(double), "BOD_INDEX", typeof(double),
                "BOD_FACTOR", typeof(double), "HVAC_INDEX", typeof(double), "HVAC_FACTOR", typeof(double), "TBE_INDEX", typeof(double),
                "TBE_FACTOR", typeof(double), "WC_INDEX", typeof(double), "WEATHER_FACTOR", typeof(double), "CLASS_FACTOR", typeof(double),
                "DTL_DEHHU_CALC", typeof(bool)) { }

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
            public double BC_INDEX { get { return (double)this["BC_INDEX"]; } set { this["BC_INDEX"] = value; } }
            public double BC_FACTOR { get { return (double)this["BC_FACTOR"]; } set { this["BC_FACTOR"] = value; } }
            public double BOD_INDEX { get { return (double)this["BOD_INDEX"]; } set { this["BOD_INDEX"] = value; } }
            public double BOD_FACTOR { get { return (double)this["BOD_FACTOR"]; } set { this["BOD_FACTOR"] = value; } }
            public double HVAC_INDEX { get { return (double)this["HVAC_INDEX"]; } set { this["HVAC_INDEX"] = value; } }
            public double HVAC_FACTOR { get { return (double)this["HVAC_FACTOR"]; } set { this["HVAC_FACTOR"] = value; } }
            public double TBE_INDEX { get { return (double)this["TBE_INDEX"]; } set { this["TBE_INDEX"] = value; } }
            public double TBE_FACTOR { get { return (double)this["TBE_FACTOR"]; } set { this["TBE_FACTOR"] = value; } }
            public double WC_INDEX { get { return (double)this["WC_INDEX"]; } set { this["WC_INDEX"] = value; } }
            public double WEATHER_FACTOR { get { return (double)this["WEATHER_FACTOR"]; } set { this["WEATHER_FACTOR"] = value; } }
            public double CLASS_FACTOR { get { return (double)this["CLASS_FACTOR"]; } set { this["CLASS_FACTOR"] = value; } }
            public bool DTL_DEHHU_CALC { get { return (bool)this["DTL_DEHHU_CALC"]; } set { this["DTL_DEHHU_CALC"] = value; } }
        }
        #endregion
    }
}
