using System.Data;
using ZenveTo.BaseClasses;
using ZenveTo.DataLayer;
using ContentDataTable = PredictADry.BizLogic.PredictADryDataModel.DRY_MOISTURE_CONTENTDataTable;
using ContentRow = PredictADry.BizLogic.PredictADryDataModel.DRY_MOISTURE_CONTENTRow;

namespace PredictADry.BizLogic
{
    /// <summary>
    /// A material of the moisture map (table DRY_MOISTURE_CONTENT) and the EMC it is dried to.
    /// </summary>
    public class MoistureContent : BFTableRow<ContentRow, ContentDataTable>
    {
        public override void initialize()
        {
            AddKey("CONTENT_ID_NB");
            MaintainTransactionLog = false;
            IsMaintainUpdateAndCreationUserInfo = false;
        }
    }

    /// <summary>
    /// The active materials of a franchise and primary account, by name.
    /// </summary>
    public class MoistureContents : BFTableRows<MoistureContent, ContentDataTable, ContentRow>
    {
        public MoistureContents(string franId, string primaryAccount, GenericDataFactory dbFactory) : base(dbFactory)
        {
            IDbCommand command = DBFactory.GetCommand("SELECT * FROM DRY_MOISTURE_CONTENT WHERE FRANID = @FranId AND PRI_ACCT_CD = @PrimaryAccount"
                + " AND IsNull(ACTIVE, 1) = 1 ORDER BY MAT_NM");
            DBFactory.AddParameter(command, "@FranId", DbType.String, franId ?? string.Empty);
            DBFactory.AddParameter(command, "@PrimaryAccount", DbType.String, primaryAccount ?? string.Empty);
            FillTable(command);
        }
    }
}
