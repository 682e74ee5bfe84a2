/*
 * Implements a feet-and-inches calculator control. Digit buttons build an entry such as 5.6 (5 ft
 * 6 in) in txtObj, and TempText mirrors the whole typed expression into txtTempObj. Each operator
 * press applies the operator pressed before it to a running total in temp, kept in inches, and
 * shows that total back as feet.inches. Equals applies the last operator and then resets temp and
 * sign, so the next entry starts a new calculation while the result stays on screen.
 * InitializeCalc, run by opening the popup or by Clear, is what sets sign to "+" before the first
 * operator.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
namespace TextCalc
{
    /// <summary>
    /// Interaction logic for ucAreaCalculator.xaml
    /// </summary>
    public partial class ucAreaCalculator : UserControl
    {
        #region Variables
        /// <summary>
        /// Running total in inches; Calculate folds each new entry into it.
        /// </summary>
        private double temp;
        private string sign;
        private string nextsign;
        /// <summary>
        /// True while txtObj shows a computed value: the next digit clears it, and a second
        /// operator in a row is ignored.
        /// </summary>
        private bool IsResultDisplayed;
        /// <summary>
        /// Counts operator presses since the last reset; while it is zero, an operator is accepted
        /// even though a result is shown.
        /// </summary>
        private int _enableSign = 0;
        private string _tempText = string.Empty;
        #endregion
        #region functions and procedures
        /// <summary>
        /// Two-way bindable nullable double; the callback only writes the new value into txtObj,
        /// and nothing here copies typed text back into the property.
        /// </summary>
        public static readonly DependencyProperty DisplayTextProperty =
           DependencyProperty.Register("DisplayText", typeof(double?),
           typeof(ucAreaCalculator), new FrameworkPropertyMetadata
           {
               BindsTwoWayByDefault = true,
               PropertyChangedCallback = DisplayPropertyChanged
           }
           );
        private static void DisplayPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            ucAreaCalculator dpt = sender as ucAreaCalculator;
            dpt.txtObj.Text = e.NewValue == null ? string.Empty : e.NewValue.ToString();
        }

        public double? DisplayText
        {
            get { return GetValue(DisplayTextProperty) as double?; }
            set { SetValue(DisplayTextProperty, value); }
        }


        public enum CalMode
        {
            LinearFt,
            SquareFt,
            CubicFt
        }
        private CalMode _currentmode;
        public CalMode CurrentMode
        {
            get { return _currentmode; }
            set
            {
                _currentmode = value;
            }
        }



        public int EnableSign
        {
            get { return _enableSign; }
            set
            {
                _enableSign = value;
            }
        }
        #endregion
        #region Events and controls
        public ucAreaCalculator()
        {
            InitializeComponent();
        }
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Button mynumber = sender as Button;
                if (IsResultDisplayed)
                    txtObj.Text = string.Empty;
                IsResultDisplayed = false;
                string buttontext = mynumber.Content.ToString();
                string currenttext = txtObj.Text;
                // A digit is appended only while the entry has at most 7 characters, so the entry
                // never exceeds 8; TempText grows only when the digit is accepted.
                if (currenttext.Length <= 7)//Restricting to Control Character length 
                {
                    currenttext = currenttext + buttontext;
                    txtObj.Text = currenttext;
                    TempText = TempText + mynumber.Content.ToString();

                }
            }
            catch
            {
            }
        }

        private void Operator_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // After one operator sets IsResultDisplayed, further operators are ignored until a
                // digit is typed, unless EnableSign is still zero.
                if (!IsResultDisplayed || EnableSign == 0)
                {
                    Button mysign = sender as Button;
                    nextsign = mysign.Content.ToString();
                    EnableSign += 1;
                    // Applies the previous operator to the entry, not the one just pressed; the
                    // pressed one is stored in sign for the next call.
                    Calculate(sign);
                    TempText = TempText + nextsign;
                    IsResultDisplayed = true;
                    sign = mysign.Content.ToString();
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Converts the inches in temp into the chosen unit: Ln Ft turns 66 into 5.6 (5 ft 6 in),
        /// Sq Ft divides square inches by 144, and Cb Ft divides cubic inches by 1728; the result
        /// is shown rounded to 2 decimals.
        /// </summary>
        private void ShowResult(string nextsignvalue)
        {
            switch (nextsignvalue)
            {
                case "Ln Ft":
                    TotalInches = temp;
                    temp = Convert.ToDouble(Feet.ToString() + "." + Inch.ToString());
                    break;
                case "Sq Ft":
                    TotalInches = temp / 144;
                    temp = TotalInches;
                    break;
                case "Cb Ft":
                    TotalInches = temp / 1728;
                    temp = TotalInches;
                    break;
            }
            txtObj.Text = Math.Round(temp, 2).ToString();
        }



        public string TempText
        {
            get { return _tempText; }
            set
            {
                _tempText = value;
                txtTempObj.Text = value;
            }
        }

        /// <summary>
        /// Reads a feet.inches entry as inches: the whole part is feet and the digits after the dot
        /// are inches, so 5.6 gives 66 and 5.11 gives 71. An unparsable entry throws from the first
        /// line, outside the try, and the result passes through Convert.ToSingle, so it has float
        /// precision.
        /// </summary>
        private double SplitDimention(string userval)
        {
            double ft = Math.Floor(Convert.ToDouble(userval)), inch = 0;
            try
            {
                if (userval.Contains("."))
                    inch = Convert.ToDouble(userval.Substring(userval.IndexOf(".") + 1));
            }
            catch { }
            return Convert.ToSingle((ft * 12) + inch);
        }

        /// <summary>
        /// Derived from TotalInches, and the setter keeps the current inch part; for 96 inches,
        /// Feet is 8 and Inch is 0.
        /// </summary>
        public int Feet
        {
            get
            {
                return (Convert.ToInt32(Math.Floor(TotalInches / 12)));
            }
            set { TotalInches = (value * 12) + Inch; }
        }

        public int Inch
        {
            get { return Convert.ToInt32(Math.Floor(TotalInches % 12)); }
            set { TotalInches = (Feet * 12) + (value); }
        }


        private double _totalInches; // total inches converted
        public double TotalInches
        {
            get { return _totalInches; }
            set { _totalInches = value; }
        }

        /// <summary>
        /// Reads txtObj as an entry, combines it with temp under prevsign, then displays temp as
        /// feet.inches. Multiplying and dividing scale by 12 so the total stays in inches: 5.6 *
        /// 2.6 gives 66 * 30 / 12 = 165, shown as 13.9.
        /// </summary>
        private void Calculate(string prevsign)
        {
            try
            {
                TotalInches = SplitDimention(txtObj.Text);
                // A prevsign that matches no case, including a null sign before InitializeCalc has
                // run, leaves temp unchanged.
                switch (prevsign)
                {
                    case "+":
                        temp = temp + TotalInches;
                        break;
                    case "*":
                        temp = (temp * TotalInches) / 12;
                        break;
                    case "/":
                        temp = (temp / TotalInches) * 12;
                        break;
                    case "-":
                        temp = temp - TotalInches;
                        break;
                }
            }
            catch
            {
            }
            // Runs even when parsing failed, for example on an empty entry, so the display then
            // shows the unchanged total.
            TotalInches = temp;
            txtObj.Text = Feet.ToString() + "." + Inch.ToString();
        }

       

        /// <summary>
        /// Resets the running state but not the text boxes; callers clear those.
        /// </summary>
        private void InitializeCalc()
        {
            temp = 0;
            sign = "+";
            EnableSign = 0;
            IsResultDisplayed = false;
        }

        private void Clear_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                InitializeCalc();
                txtObj.Text = string.Empty;
                TempText = string.Empty;
            }
            catch { }

        }

        private void pupCalculator_Opened(object sender, EventArgs e)
        {
            InitializeCalc();
            TempText = string.Empty;
            txtObj.Text = string.Empty;
            // Marks the display as a result so the first digit replaces it, while an operator is
            // still accepted because EnableSign is zero.
            IsResultDisplayed = true;
        }



        private void btnBackSpace_Click(object sender, RoutedEventArgs e)
        {
            // Acts only on a typed entry, not on a shown result. A trailing operator character is
            // kept; otherwise the last character is removed from both boxes, and if txtTempObj is
            // already empty the Substring throws and is swallowed.
            if (!IsResultDisplayed)
            {
                string currenttext = txtObj.Text;
                try
                {
                    if (currenttext.Length > 0)
                    {
                        string extractsign = currenttext.Substring(currenttext.Length - 1, 1);
                        switch (extractsign)
                        {
                            case "+":
                            case "-":
                            case "*":
                            case "/":
                                break;
                            default:
                                txtObj.Text = currenttext.Substring(0, currenttext.Length - 1);
                                txtTempObj.Text = txtTempObj.Text.Substring(0, txtTempObj.Text.Length - 1);
                                TempText = txtTempObj.Text;
                                break;
                        }

                    }
                }
                catch { }
            }
        }

        private void btnEqual_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Calculate(sign);
            }
            catch { }
            // Resetting temp and sign after the final Calculate makes the next entry start a new
            // sum from zero, while the result stays displayed and TempText keeps the expression.
            InitializeCalc();
            IsResultDisplayed = true;
        }
        #endregion
    }
}
