/*
 * Loads the moisture meters stored for one franchise and primary account into a collection of
 * MoistureMeter rows, limited to meters whose ACTIVE flag is 1 when activeOnly is true.
 */
using System.Data;
using ZenveTo.BaseClasses;
using ZenveTo.DataLayer;
using MeterDataTable = PredictADry.BizLogic.PredictADryDataModel.DRY_MOISTURE_METERDataTable;
using MeterRow = PredictADry.BizLogic.PredictADryDataModel.DRY_MOISTURE_METERRow;

namespace PredictADry.BizLogic
{
    /// <summary>
    /// The moisture meters of a franchise and primary account (table DRY_MOISTURE_METER), the active ones only when asked.
    /// </summary>
    public class MoistureMeters : BFTableRows<MoistureMeter, MeterDataTable, MeterRow>
    {
        public MoistureMeters(string franId, string primaryAccount, bool activeOnly, GenericDataFactory dbFactory) : base(dbFactory)
        {
            // With activeOnly false, every meter of the franchise and account is read, inactive
            // ones included; with it true, a meter whose ACTIVE is null is left out, because the
            // filter compares ACTIVE to 1 directly.
            IDbCommand command = DBFactory.GetCommand("SELECT * FROM DRY_MOISTURE_METER WHERE FRANID = @FranId AND PRI_ACCT_CD = @PrimaryAccount"
                + (activeOnly ? " AND ACTIVE = 1" : string.Empty));
            DBFactory.AddParameter(command, "@FranId", DbType.String, franId);
            DBFactory.AddParameter(command, "@PrimaryAccount", DbType.String, primaryAccount);
            FillTable(command);
        }
    }
}
