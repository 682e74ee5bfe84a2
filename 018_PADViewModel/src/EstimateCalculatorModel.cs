namespace PADViewModel
{
    /// <summary>
    /// The calculator that fills in an estimate item's calculation (WPFWindow.ICalculatorUpdate.CalculatorContext).
    /// Nothing reads a member of it yet.
    /// </summary>
    public class EstimateCalculatorModel : PropertyBase
    {
    }
}
