/*
 * Builds a feet-and-inches expression from keypad clicks, evaluates it and shows the answer in
 * feet.inches form. Button_Click and btnBackSpace_Click edit txtTempResult at the caret.
 * btnEqual_Click turns marks like 5'6" into 5.6, and the ActualInput setter then rewrites each
 * number as decimal feet through GetValFromHeight. DataTable.Compute evaluates the rewritten text,
 * and GetHeightFromVal turns the decimal result back into feet.inches for txtResult. Closing the
 * popup or pressing C empties both boxes and the error text.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;

namespace TextCalc
{
    /// <summary>
    /// Interaction logic for ucFeetInchCalculator.xaml
    /// </summary>
    public partial class ucFeetInchCalculator : UserControl
    {

        /// <summary>
        /// Separators for splitting the expression into number tokens; the operators and
        /// parentheses themselves are left out of the split result.
        /// </summary>
        char[] operators = new char[] { '+', '-', '*', '/', '(', ')' };
        private string _actualInput = string.Empty;

        /// <summary>
        /// Holds the tokens from the latest ActualInput assignment.
        /// </summary>
        string[] tokens;
        public ucFeetInchCalculator()
        {
            InitializeComponent();
        }

        private void pupCalculator_Opened(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Clearing on every close means each reopening starts with empty boxes.
        /// </summary>
        private void pupCalculator_Closed(object sender, EventArgs e)
        {
            ClearData();
        }

        public string ActualInput
        {

            get
            {
                return _actualInput;
            }
            set
            {
                string temp = value;
                // Adjacent operators or parentheses produce empty tokens, which fail IsNumeric and
                // are skipped.
                tokens = temp.Split(operators);
                // Each numeric token is rewritten in its own place, so "5.6+2" becomes "5.5+2",
                // because 5 ft 6 in is 5.5 ft and 2 ft stays 2; a token that also occurs inside
                // another one, as 5.1 in 15.1, leaves the other untouched.
                temp = Regex.Replace(temp, @"[^+\-*/()]+", m => IsNumeric(m.Value, NumberStyles.AllowDecimalPoint) ? GetValFromHeight(m.Value) : m.Value);
                _actualInput = temp;
            }
        }

        private void btnBackSpace_Click(object sender, RoutedEventArgs e)
        {
            try
            {

                tbError.Text = "";
                if (txtTempResult.Text.Length > 0)
                {
                    {
                        // With characters before the caret, the one just before it is removed;
                        // with the caret at the start, the last character is removed instead.
                        if (txtTempResult.SelectionStart > 0)
                            txtTempResult.Text = txtTempResult.Text.Remove(txtTempResult.SelectionStart - 1, 1);//We used SelectionStart to identify the index where character has to be deleted
                        //remove one character from where the cursor is
                        else
                            txtTempResult.Text = txtTempResult.Text.Substring(0, txtTempResult.Text.Length - 1);//2. Else we have to delete a character from end
                        //remove element at end
                    }
                }
                // Replacing Text moves the caret, so it is put back at the end and focus is
                // returned for further input.
                txtTempResult.SelectionStart = txtTempResult.Text.Length;
                txtTempResult.Focus();
            }
            catch
            {

            }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                tbError.Text = "";
                Button b = sender as Button;
                // Replaces any selection with the button's one-character label, then moves the
                // caret past it and collapses the selection so the next click inserts after it.
                txtTempResult.SelectedText = b.Content.ToString();
                txtTempResult.SelectionStart = txtTempResult.SelectionStart + 1;
                txtTempResult.SelectionLength = 0;
            }
            catch
            {

            }
        }

        private void Clear_Click(object sender, RoutedEventArgs e)
        {
            ClearData();
        }

        private void ClearData()
        {
            tbError.Text = "";
            txtResult.Text = string.Empty;
            txtTempResult.Text = string.Empty;
        }

        private void btnEqual_Click(object sender, RoutedEventArgs e)
        {
            string result = string.Empty;
            try
            {
                //update error
                tbError.Text = "";
                string inputText = txtTempResult.Text;

                //Reverse translation
                // A number with only an inch mark (6") has no feet, so it gets 0 feet first (0.6).
                inputText = Regex.Replace(inputText, @"(?<![\d.'])(\d+)""", "0.$1").Replace("\"", "").Replace("'", ".");
                // Inch marks were dropped and the foot mark became a decimal point, so the setter
                // reads 5.6 as 5 ft 6 in and converts it to decimal feet before Compute does plain
                // arithmetic.
                ActualInput = inputText;
                result = (new DataTable().Compute(ActualInput, null)).ToString();
                result = GetHeightFromVal(result);




            }
            catch (Exception)
            {
                // Any failure, such as a malformed expression rejected by Compute, leaves the
                // result empty and shows the message.
                result = "";
                tbError.Text = "Please redefine the expression";
            }
            txtResult.Text = result;
            txtTempResult.SelectionStart = txtTempResult.Text.Length;
        }

        /// <summary>
        /// Digits before the point are whole feet and digits after it are a count of inches, with
        /// every 12 inches carried into a foot. For "5.14" that gives 5 ft and 14 in, carried to 6
        /// ft 2 in, which is returned as 6.1666… feet.
        /// </summary>
        public string GetValFromHeight(string num)
        {

            double val = Convert.ToDouble(num);

            double decialVal = Math.Truncate(val);
            int index = num.IndexOf('.');
            double intVal = 0; if (index >= 0 && index < num.Length - 1)
                intVal = Convert.ToDouble(num.Substring(index + 1));
            decialVal = decialVal + (int)(intVal / 12);
            intVal = intVal % 12;

            return (decialVal + (intVal / 12)).ToString();
        }

        /// <summary>
        /// The fraction of a foot times 12 is rounded to whole inches, and a round-up to 12 is
        /// carried into the feet. For "5.5" that gives 5 ft and 6 in, shown as "5.6". For 5.99,
        /// 11.88 rounds to 12, which gives "6.0".
        /// </summary>
        public string GetHeightFromVal(string num)
        {
            double total_inch = Convert.ToDouble(num);
            double height_feet = Math.Truncate(total_inch);
            double height_inch = (total_inch - height_feet);
            height_inch = (int)Math.Round(height_inch * 12, 0);
            if (Math.Abs(height_inch) == 12)
            {
                height_feet += Math.Sign(height_inch);
                height_inch = 0;
            }

            return string.Format("{0}.{1}", height_feet, height_inch);
        }
        /// <summary>
        /// Reads feet.inches the same way but returns total inches, with the inch digits rounded to
        /// two places, so "5.6" gives 5×12+6 = 66.
        /// </summary>
        public string GetTotalInchesFromHeight(string num)
        {
            double val = Convert.ToDouble(num);
            double val2 = Math.Round(val, 2);
            double decialVal = Math.Truncate(val2);
            int index = num.IndexOf('.');
            double intVal = 0; if (index >= 0)
                intVal = Math.Round(Convert.ToDouble(num.Substring(index + 1)), 2);
            return ((decialVal * 12) + intVal).ToString();
        }
        /// <summary>
        /// Parses with the current culture and allows only digits and a decimal point, so signs,
        /// spaces and empty text fail.
        /// </summary>
        public static bool IsNumeric(string input, NumberStyles numberStyle)
        {
            double temp;
            return Double.TryParse(input, numberStyle, CultureInfo.CurrentCulture, out temp);
        }

        private void btnCopy_Click(object sender, RoutedEventArgs e)
        {
            // Copies the result exactly as shown, in feet.inches form.
            Clipboard.SetText(txtResult.Text);
        }
    }
}
