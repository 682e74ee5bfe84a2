using System;
using System.Data;
using ZenveTo.BaseClasses;
using ZenveTo.DataLayer;
using LineItemDataTable = PredictADry.BizLogic.PredictADryDataModel.LINE_ITEMDataTable;
using LineItemRow = PredictADry.BizLogic.PredictADryDataModel.LINE_ITEMRow;

namespace PredictADry.BizLogic
{
    /// <summary>
    /// A line item of a room (table LINE_ITEM): a category item of the estimate with its quantity or calculation,
    /// activity and notes.
    /// </summary>
    public class LineItem : BFTableRow<LineItemRow, LineItemDataTable>
    {
        public override void initialize()
        {
            AddKey("GUID_TX");
            MaintainTransactionLog = false;
            IsMaintainUpdateAndCreationUserInfo = false;
        }

        public LineItem() { }

        /// <summary>
        /// The stored line item of this id; a new, active one with a new id when the id is empty or not stored.
        /// </summary>
        public LineItem(string lineItemId, GenericDataFactory dbFactory) : base(dbFactory)
        {
            IDbCommand command = DBFactory.GetCommand("SELECT * FROM LINE_ITEM WHERE GUID_TX = @LineItemId");
            DBFactory.AddParameter(command, "@LineItemId", DbType.String, lineItemId ?? string.Empty);
            SetRow(command);
            if (NewRow)
            {
                Row.GUID_TX = string.IsNullOrEmpty(lineItemId) ? Guid.NewGuid().ToString() : lineItemId;
                Row.ACTIVE = true;
            }
        }

        public string LineItemId
        {
            get { return Row.GUID_TX; }
        }
    }
}
