using System.Data;
using PredictADry.BizLogic;

namespace PADViewModel
{
    /// <summary>
    /// An item of the estimate screen whose quantity comes from a calculation (e.g. "12*10"): the calculation it
    /// has (LineItemCalculation) and the one being edited (LineItemCalculationValue).
    /// </summary>
    public interface IEstimatable
    {
        string LineItemCalculation { get; }

        string LineItemCalculationValue { get; set; }
    }

    /// <summary>
    /// An item of a price list to be put on a room.
    /// </summary>
    public class CustomPriceLineItem : PropertyBase, IEstimatable
    {
        /// <summary>
        /// The item of the row (CAT_CD, ITEM_CD, ACTIVITY), with its unit price (UNIT_PRICE) and calculation
        /// (CALC_TX) where the row has them.
        /// </summary>
        public CustomPriceLineItem(DataRow row)
        {
            CategoryCode = row["CAT_CD"].ToString();
            ItemCode = row["ITEM_CD"].ToString();
            Activity = row["ACTIVITY"].ToString();
            UnitPrice = Number(row, "UNIT_PRICE");
            if (row.Table.Columns.Contains("CALC_TX"))
                LineItemCalculation = row["CALC_TX"] as string;
        }

        public string CategoryCode { get; private set; }

        public string ItemCode { get; private set; }

        public string Activity { get; private set; }

        public double? UnitPrice { get; private set; }

        public string LineItemCalculation { get; set; }

        public string LineItemCalculationValue { get; set; }

        protected static double? Number(DataRow row, string column)
        {
            if (!row.Table.Columns.Contains(column) || row[column] == System.DBNull.Value)
                return null;
            return System.Convert.ToDouble(row[column]);
        }

        public override string ToString()
        {
            string item = string.Format("{0} {1} {2}", CategoryCode, ItemCode, Activity).Trim();
            return UnitPrice.HasValue ? string.Format("{0} @ {1:N2}", item, UnitPrice) : item;
        }
    }

    /// <summary>
    /// A line item saved on a room of the loss; in the estimate, with its room (AREA_NM), quantity (QTY) and
    /// amount (AMOUNT).
    /// </summary>
    public class CustomPriceSavedItem : CustomPriceLineItem
    {
        public CustomPriceSavedItem(DataRow row) : base(row)
        {
            if (row.Table.Columns.Contains("AREA_NM"))
                AreaName = row["AREA_NM"].ToString();
            Quantity = Number(row, "QTY");
            Amount = Number(row, "AMOUNT");
        }

        public string AreaName { get; private set; }

        public double? Quantity { get; private set; }

        public double? Amount { get; private set; }

        public override string ToString()
        {
            return Amount.HasValue ? string.Format("{0}: {1} x {2} = {3:N2}", AreaName, base.ToString(), Quantity, Amount) : base.ToString();
        }
    }

    /// <summary>
    /// An adjustment that may be applied to the loss (IsChecked when it is), with its rate in percent.
    /// </summary>
    public class AdjustmentItem : PropertyBase
    {
        private bool _isChecked;

        public AdjustmentItem(DataRow adjustment)
        {
            AdjustmentId = System.Convert.ToInt64(adjustment["ADJ_ID"]);
            Name = adjustment["ADJ_NM"].ToString();
            IsTax = LossAdjustmentUtil.IsTax(adjustment);
            Rate = adjustment["RATE"] == System.DBNull.Value ? 0 : System.Convert.ToDouble(adjustment["RATE"]);
        }

        public long AdjustmentId { get; private set; }

        public string Name { get; private set; }

        public bool IsTax { get; private set; }

        public double Rate { get; set; }

        public bool IsChecked
        {
            get { return _isChecked; }
            set
            {
                _isChecked = value;
                OnPropertyChanged("IsChecked");
            }
        }

        public override string ToString()
        {
            return string.Format("{0} ({1}%)", Name, Rate);
        }
    }

    /// <summary>
    /// A pricing reference of the loss and the work-authorization form to sign for it.
    /// </summary>
    public class CustomReference
    {
        public string WorkAuthId { get; set; }
    }
}
