using System.Data;
using ZenveTo.BaseClasses;
using ZenveTo.DataLayer;
using FranchisePriceListDataTable = PredictADry.BizLogic.PredictADryDataModel.FRANCHISE_PRICE_LISTDataTable;
using FranchisePriceListRow = PredictADry.BizLogic.PredictADryDataModel.FRANCHISE_PRICE_LISTRow;
using PriceListClassDataTable = PredictADry.BizLogic.PredictADryDataModel.PRICE_LIST_CLASSDataTable;
using PriceListClassRow = PredictADry.BizLogic.PredictADryDataModel.PRICE_LIST_CLASSRow;

namespace PredictADry.BizLogic
{
    /// <summary>
    /// A downloaded price list (PRICE_LIST) as the pricing screen offers it: its id (FRAN_PRL_ID_NB), name (PRL_NM) and zip code.
    /// </summary>
    public class FranchisePriceList : BFTableRow<FranchisePriceListRow, FranchisePriceListDataTable>
    {
        public override void initialize()
        {
            AddKey("FRAN_PRL_ID_NB");
            MaintainTransactionLog = false;
            IsMaintainUpdateAndCreationUserInfo = false;
        }
    }

    /// <summary>
    /// The price lists of a franchise and primary account (those of the zip codes and the franchise's own), by name.
    /// </summary>
    public class FranchisePriceLists : BFTableRows<FranchisePriceList, FranchisePriceListDataTable, FranchisePriceListRow>
    {
        public FranchisePriceLists(string primaryAccount, string franId, GenericDataFactory dbFactory) : base(dbFactory)
        {
            IDbCommand command = DBFactory.GetCommand("SELECT PRICE_LIST_ID AS FRAN_PRL_ID_NB, PRICE_LIST_NM AS PRL_NM, ZIP_CD FROM PRICE_LIST " +
                "WHERE FRANID = @FranId AND IsNull(PRI_ACCT_CD, @PrimaryAccount) = @PrimaryAccount ORDER BY PRICE_LIST_NM");
            DBFactory.AddParameter(command, "@FranId", DbType.String, franId ?? string.Empty);
            DBFactory.AddParameter(command, "@PrimaryAccount", DbType.String, primaryAccount ?? string.Empty);
            FillTable(command);
        }

        protected FranchisePriceLists(GenericDataFactory dbFactory) : base(dbFactory) { }
    }

    /// <summary>
    /// The zip codes that a price list is for (its Table's ZIP_CD); none for a franchise's own list.
    /// </summary>
    public class PriceListZipCodes : FranchisePriceLists
    {
        public PriceListZipCodes(long priceListId, GenericDataFactory dbFactory) : base(dbFactory)
        {
            IDbCommand command = DBFactory.GetCommand("SELECT PRICE_LIST_ID AS FRAN_PRL_ID_NB, PRICE_LIST_NM AS PRL_NM, ZIP_CD FROM PRICE_LIST " +
                "WHERE PRICE_LIST_ID = @PriceListId AND IsNull(ZIP_CD, '') <> ''");
            DBFactory.AddParameter(command, "@PriceListId", DbType.Int64, priceListId);
            FillTable(command);
        }
    }

    /// <summary>
    /// A price of a price list for the rooms of a water category (CAT_ID) and drying class (CLS_ID), per affected
    /// square foot; category 0 is the list's minimum charge for a room.
    /// </summary>
    public class PriceList : BFTableRow<PriceListClassRow, PriceListClassDataTable>
    {
        public override void initialize()
        {
            AddKey("PRICE_LIST_ID");
            AddKey("CAT_ID");
            AddKey("CLS_ID");
            MaintainTransactionLog = false;
            IsMaintainUpdateAndCreationUserInfo = false;
        }
    }

    /// <summary>
    /// The category and class prices of a price list (PRICE_LIST_CLASS), the minimum charge first.
    /// </summary>
    public class PriceLists : BFTableRows<PriceList, PriceListClassDataTable, PriceListClassRow>
    {
        public PriceLists(long priceListId, GenericDataFactory dbFactory) : base(dbFactory)
        {
            IDbCommand command = DBFactory.GetCommand("SELECT * FROM PRICE_LIST_CLASS WHERE PRICE_LIST_ID = @PriceListId ORDER BY CAT_ID, CLS_ID");
            DBFactory.AddParameter(command, "@PriceListId", DbType.Int64, priceListId);
            FillTable(command);
        }
    }
}
