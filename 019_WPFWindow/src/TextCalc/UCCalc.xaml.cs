/*
 * Implements a feet-and-inches measuring control whose CurrentMode chooses linear, square or cubic
 * work by collapsing the unit and operator buttons that mode does not use. Digits build a
 * feet.inches entry in txtObj, which is mirrored into TempText. Each operator press folds the
 * entry into temp, a running value in inches, square inches or cubic inches, using the operator
 * pressed before it. Every operator press raises EnableSign, which re-runs ShowControls, so a unit
 * button unlocks only after the right number of factors. Pressing a unit button converts temp and
 * shows it, and InitializeCalc resets this state.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
namespace TextCalc
{
    /// <summary>
    /// Interaction logic for ucCalc.xaml
    /// </summary>
    public partial class ucCalc : UserControl
    {
        #region Variables
        /// <summary>
        /// Running value: plain inches after additions, square inches after one multiplication,
        /// cubic inches after two.
        /// </summary>
        private double temp;
        private string sign;
        private string nextsign;
        private bool IsResultDisplayed;
        /// <summary>
        /// True right after an operator, so a second operator in a row does not apply the same
        /// entry again.
        /// </summary>
        private bool IsOperatorPressed;
        private int _enableSign = 0;
        private string _tempText = string.Empty;
        #endregion
        #region functions and procedures
        /// <summary>
        /// Two-way bindable string; the callback writes it into txtObj, and nothing here writes
        /// typed text back into the property.
        /// </summary>
        public static readonly DependencyProperty DisplayTextProperty =
           DependencyProperty.Register("DisplayText", typeof(string),
           typeof(ucCalc), new FrameworkPropertyMetadata
           {
               BindsTwoWayByDefault = true,
               PropertyChangedCallback = DisplayPropertyChanged
           }
           );
        private static void DisplayPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            ucCalc dpt = sender as ucCalc;
            dpt.txtObj.Text = e.NewValue == null ? string.Empty : e.NewValue.ToString();
        }

        public string DisplayText
        {
            get { return GetValue(DisplayTextProperty) as string; }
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
                // Applies visibility at once; SetCalculatorMode only collapses buttons, so setting
                // the mode again adds to what is already hidden.
                SetCalculatorMode(_currentmode);
            }
        }



        public int EnableSign
        {
            get { return _enableSign; }
            set
            {
                _enableSign = value;
                // Every change, including the reset to zero, re-evaluates which buttons are
                // enabled.
                ShowControls();
            }
        }

        /// <summary>
        /// Each mode collapses the other two unit buttons plus the operator it does not use: * in
        /// LinearFt, + in SquareFt and CubicFt.
        /// </summary>
        private void SetCalculatorMode(CalMode modevalue)
        {
            switch (modevalue)
            {
                case CalMode.LinearFt:
                    btnSqFt.Visibility = Visibility.Collapsed;
                    btnCbFt.Visibility = Visibility.Collapsed;
                    btnProductSign.Visibility = Visibility.Collapsed;
                    break;
                case CalMode.SquareFt:
                    btnLnFt.Visibility = Visibility.Collapsed;
                    btnCbFt.Visibility = Visibility.Collapsed;
                    btnAddSign.Visibility = Visibility.Collapsed;
                    break;
                case CalMode.CubicFt:
                    btnLnFt.Visibility = Visibility.Collapsed;
                    btnSqFt.Visibility = Visibility.Collapsed;
                    btnAddSign.Visibility = Visibility.Collapsed;
                    break;
            }
        }
        #endregion
        #region Events and controls
        public ucCalc()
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
                // Clearing this lets the next operator apply the new entry; no length limit is
                // applied to the entry.
                IsOperatorPressed = false;
                txtObj.Text = txtObj.Text + mynumber.Content.ToString();
                TempText = TempText + mynumber.Content.ToString();
            }
            catch
            {
            }
        }

        private void Operator_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Button mysign = sender as Button;
                nextsign = mysign.Content.ToString();
                EnableSign += 1;
                ShowControls();
                // Skipped when the previous press was also an operator, so pressing a unit button
                // right after * does not apply the same entry twice.
                if (!IsOperatorPressed)
                    Calculate(sign);
                // Unit buttons finish the calculation through ShowResult and are not added to
                // TempText; other operators are appended to it.
                switch (mysign.Content.ToString())
                {

                    case "Ln Ft":
                    case "Sq Ft":
                    case "Cb Ft":
                        ShowResult(nextsign);
                        break;
                    default:
                        TempText = TempText + nextsign;
                        break;

                }
                IsResultDisplayed = true;
                IsOperatorPressed = true;
                // After a unit button, sign holds its caption, which matches no case in Calculate,
                // so a later entry leaves temp unchanged.
                sign = mysign.Content.ToString();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Example in SquareFt: 10.0 * 12.0 gives 120 * 144 = 17280 square inches in temp, and Sq
        /// Ft divides by 144 to show 120. Ln Ft shows the inch total as feet.inches, so 66 becomes
        /// 5.6; the other units are rounded to 2 decimals.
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
            txtObj.Text = nextsignvalue == "Ln Ft" ? Feet.ToString() + "." + Inch.ToString() : Math.Round(temp, 2).ToString();
        }



        /// <summary>
        /// The product sign starts enabled, and only SquareFt and CubicFt turn it off. In SquareFt,
        /// Sq Ft is enabled and * disabled exactly after the first operator press; CubicFt does the
        /// same after the second, so a cube takes three factors. In LinearFt, Ln Ft is enabled from
        /// the first press and never disabled here.
        /// </summary>
        private void ShowControls()
        {
            btnProductSign.IsEnabled = true;
            switch (CurrentMode)
            {
                case CalMode.LinearFt:
                    if (EnableSign >= 1)
                        btnLnFt.IsEnabled = true;
                    break;
                case CalMode.SquareFt:
                    btnSqFt.IsEnabled = EnableSign == 1;
                    btnProductSign.IsEnabled = !(EnableSign == 1);
                    break;
                case CalMode.CubicFt:
                    btnCbFt.IsEnabled = EnableSign == 2;
                    btnProductSign.IsEnabled = !(EnableSign == 2);
                    break;
            }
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
        /// The whole part is feet and the digits after the dot are inches: 5.6 gives 66 and 5.11
        /// gives 71. An empty or unparsable entry throws before the try, so the caller must catch
        /// it.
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
            // Convert.ToInt32 rounds the remainder to the nearest whole inch, with halves going to
            // even, so 66.6 inches gives 7, while Feet floors.
            get { return Convert.ToInt32(TotalInches % 12); }
            set { TotalInches = (Feet * 12) + (value); }
        }


        private double _totalInches; // total inches converted
        public double TotalInches
        {
            get { return _totalInches; }
            set { _totalInches = value; }
        }

        /// <summary>
        /// Leaves the display alone and lets the caller decide what to show. The * case multiplies
        /// inches by inches, so temp becomes square inches after one product and cubic inches after
        /// two. Any other prevsign, or a parse failure, leaves temp unchanged.
        /// </summary>
        private void Calculate(string prevsign)
        {
            try
            {
                TotalInches = SplitDimention(txtObj.Text);
                switch (prevsign)
                {
                    case "+":
                        temp = temp + TotalInches;
                        break;
                    case "*":
                        temp = temp * TotalInches;
                        break;
                }
            }
            catch
            {
            }
        }
        /// <summary>
        /// Also empties TempText. Setting EnableSign to zero re-runs ShowControls, which in
        /// LinearFt does not disable Ln Ft again.
        /// </summary>
        private void InitializeCalc()
        {
            temp = 0;
            sign = "+";
            EnableSign = 0;
            IsResultDisplayed = false;
            IsOperatorPressed = false;
            TempText = string.Empty;
        }

        private void Clear_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                InitializeCalc();
                txtObj.Text = string.Empty;
            }
            catch { }

        }

        private void pupCalculator_Opened(object sender, EventArgs e)
        {
            InitializeCalc();
            // Marks the display as a result so the first digit replaces whatever txtObj holds,
            // such as a bound DisplayText value.
            IsResultDisplayed = true;           
        }
        /// <summary>
        /// Works on shown results too. TempText is replaced by the shortened entry rather than
        /// trimmed, and TotalInches is re-read from it; when the entry becomes empty, parsing
        /// throws and TotalInches keeps its old value.
        /// </summary>
        private void btnBackSpace_Click(object sender, RoutedEventArgs e)
        {
            string currenttext = txtObj.Text;
            try
            {
                if (currenttext.Length > 0)
                {
                    txtObj.Text = currenttext.Substring(0, currenttext.Length - 1);
                    TempText = txtObj.Text;
                  TotalInches = SplitDimention(txtObj.Text);
                }
            }
            catch { }
        }
        #endregion
    }
}
