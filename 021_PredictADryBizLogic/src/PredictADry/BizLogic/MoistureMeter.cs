using System.Data;
using ZenveTo.BaseClasses;
using ZenveTo.DataLayer;
using MeterDataTable = PredictADry.BizLogic.PredictADryDataModel.DRY_MOISTURE_METERDataTable;
using MeterRow = PredictADry.BizLogic.PredictADryDataModel.DRY_MOISTURE_METERRow;

namespace PredictADry.BizLogic
{
    /// <summary>
    /// A moisture meter (table DRY_MOISTURE_METER): its name and the range in which its readings are valid.
    /// </summary>
    public class MoistureMeter : BFTableRow<MeterRow, MeterDataTable>
    {
        public override void initialize()
        {
            AddKey("METER_ID_TX");
            MaintainTransactionLog = false;
            IsMaintainUpdateAndCreationUserInfo = false;
        }

        public MoistureMeter() { }

        /// <summary>
        /// The stored meter of this id; an empty one (no id) when none is stored.
        /// </summary>
        public MoistureMeter(string id, GenericDataFactory dbFactory) : base(dbFactory)
        {
            IDbCommand command = DBFactory.GetCommand("SELECT * FROM DRY_MOISTURE_METER WHERE METER_ID_TX = @Id");
            DBFactory.AddParameter(command, "@Id", DbType.String, id ?? string.Empty);
            SetRow(command);
        }

        public string MeterID
        {
            get { return Row.GetDataRowColumnValue("METER_ID_TX", string.Empty); }
        }

        public string MeterName
        {
            get { return Row.GetDataRowColumnValue("METER_NM", string.Empty); }
            set { Row.METER_NM = value; }
        }

        public double LowRange
        {
            get { return Row.GetDataRowColumnValue("LOW_RANGE", 0d); }
        }

        public double HighRange
        {
            get { return Row.GetDataRowColumnValue("HIGH_RANGE", 0d); }
        }
    }
}
