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
        public string LineItemCalculation { get; set; }

        public string LineItemCalculationValue { get; set; }
    }

    /// <summary>
    /// A line item saved on a room of the loss.
    /// </summary>
    public class CustomPriceSavedItem : CustomPriceLineItem
    {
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
