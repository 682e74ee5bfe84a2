/*
 * Declares the calculator contracts: an ICalculatorData groups IData items under a type name and
 * turns them into a numeric or formatted output, while an ICalculatorUpdate holds an
 * EstimateCalculatorModel context, line-item text and value, and dirty and checked flags.
 */
using System.Collections.Generic;
using PADViewModel;
using System.ComponentModel;

namespace WPFWindow
{
    public interface ICalculatorData
    {
        string Type { get; set; }
        IEnumerable<IData> Data { get; set; }
        bool IsVisible { get; set; }
        double GetOutput();
        string GetFormattedOutput();
        string GetHeightFromVal(string num);
    }

    public interface ICalculatorUpdate
    {
        EstimateCalculatorModel CalculatorContext { get; set; }

        void UpdateCalculatorData(string data);

        void UpdateCalculatorDataText(string datatext);

        string LineItemCalculation { get; set; }

        string LineItemCalculationValue { get; set; }

        bool IsDirty { get; set; }

        bool IsChecked { get; set; }
    }

    /// <summary>
    /// Implementers must raise PropertyChanged, since the interface inherits
    /// INotifyPropertyChanged.
    /// </summary>
    public interface IData : System.ComponentModel.INotifyPropertyChanged
    {
        string DisplayName { get; }
        bool IsSelected { get; set; }
        string GetOutput();
        /// <summary>
        /// This overload takes a type string and returns a double, unlike the string-returning
        /// overload above.
        /// </summary>
        double GetOutput(string type);
    }
}
