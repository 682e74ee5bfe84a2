using ZenveTo.DynamicForms;

namespace PADViewModel
{
    /// <summary>
    /// Tests a field expression against the value of the data item that sets it off.
    /// </summary>
    public class EvaluateExpression
    {
        private readonly IDataItem _dataItem;

        public EvaluateExpression(IDataItem dataItem)
        {
            _dataItem = dataItem;
        }

        public bool Evaluate(FieldExpression expression)
        {
            return expression.IsMet(_dataItem.GetValueString());
        }
    }
}
