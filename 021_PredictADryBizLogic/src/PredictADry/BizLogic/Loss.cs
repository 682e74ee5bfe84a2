using System.Data;
using ZenveTo.BaseClasses;
using ZenveTo.DataLayer;
using LossDataTable = PredictADry.BizLogic.PredictADryDataModel.LOSSDataTable;
using LossRow = PredictADry.BizLogic.PredictADryDataModel.LOSSRow;

namespace PredictADry.BizLogic
{
    /// <summary>
    /// A loss (a damage job, table LOSS), by its global id, which the workflow screens (ILoss) work on.
    /// </summary>
    public partial class Loss : BFTableRow<LossRow, LossDataTable>
    {
        public override void initialize()
        {
            AddKey("GUID_TX");
            MaintainTransactionLog = false;
            IsMaintainUpdateAndCreationUserInfo = false;
        }

        public Loss() { }

        /// <summary>
        /// The stored loss of this global id; a new one, saved by Save, when none is stored.
        /// </summary>
        public Loss(string globalId, GenericDataFactory dbFactory) : base(dbFactory)
        {
            IDbCommand command = DBFactory.GetCommand("SELECT * FROM LOSS WHERE GUID_TX = @GlobalId");
            DBFactory.AddParameter(command, "@GlobalId", DbType.String, globalId);
            SetRow(command);
            if (NewRow)
                Row.GUID_TX = globalId;
        }

        public string GlobalId
        {
            get { return Row.GetDataRowColumnValue("GUID_TX", string.Empty); }
        }

        public string FranId
        {
            get { return Row.GetDataRowColumnValue("FRANID", string.Empty); }
        }

        public string PrimaryAccount
        {
            get { return Row.GetDataRowColumnValue("PRI_ACCT_CD", string.Empty); }
        }

        public string LossName
        {
            get { return Row.GetDataRowColumnValue("LOSS_NM", string.Empty); }
        }
    }
}
