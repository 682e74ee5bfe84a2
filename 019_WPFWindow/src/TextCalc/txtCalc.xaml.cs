/*
 * A text box for numbers with a calculator that drops down from the button beside it. Message is
 * the box's text: it follows every keystroke and raises MessageChanged. The keypad builds an
 * expression (seeded with the current value), "=" evaluates it with DataTable.Compute and puts
 * the result into the box. txtChangeEvent tells the page that the user has finished a change:
 * when the box loses focus or Enter is pressed after typing, and when a result is put in.
 */
using System;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace TextCalc
{
    /// <summary>
    /// Interaction logic for txtCalc.xaml
    /// </summary>
    public partial class txtCalc : UserControl
    {
        #region Variables
        /// <summary>
        /// Set while the box's text is being written from Message, so that the change is not
        /// taken for the user's.
        /// </summary>
        private bool _isUpdating;

        /// <summary>
        /// The user has changed the text since txtChangeEvent was last raised.
        /// </summary>
        private bool _isChangedByUser;
        #endregion

        #region Events
        public delegate void TextChangeEventHandler(string textContent);

        /// <summary>
        /// Raised with the box's text when the user has finished changing it.
        /// </summary>
        public event TextChangeEventHandler txtChangeEvent;

        /// <summary>
        /// Raised whenever Message changes, from the user or from code.
        /// </summary>
        public event DependencyPropertyChangedEventHandler MessageChanged;

        /// <summary>
        /// The inner box's TextChanged, with this control as sender.
        /// </summary>
        public event TextChangedEventHandler TextChanged;

        public event EventHandler CalculatorOpened;
        public event EventHandler CalculatorClosed;
        #endregion

        #region Properties
        public static readonly DependencyProperty MessageProperty =
            DependencyProperty.Register("Message", typeof(string), typeof(txtCalc),
            new FrameworkPropertyMetadata(string.Empty, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, MessagePropertyChanged));

        private static void MessagePropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            txtCalc calc = sender as txtCalc;
            string text = e.NewValue == null ? string.Empty : e.NewValue.ToString();
            if (calc.txtMessage.Text != text)
            {
                calc._isUpdating = true;
                calc.txtMessage.Text = text;
                calc._isUpdating = false;
            }
            if (calc.MessageChanged != null)
                calc.MessageChanged(calc, e);
        }

        /// <summary>
        /// The value in the box, as text.
        /// </summary>
        public string Message
        {
            get { return GetValue(MessageProperty) as string ?? string.Empty; }
            set { SetValue(MessageProperty, value); }
        }

        /// <summary>
        /// Where the calculator opens, relative to the box.
        /// </summary>
        public PlacementMode PlacePosition
        {
            get { return pupCalculator.Placement; }
            set { pupCalculator.Placement = value; }
        }

        /// <summary>
        /// When true the box takes digits only and calculated results are rounded to whole
        /// numbers.
        /// </summary>
        public bool IsIntergerOnly { get; set; }

        /// <summary>
        /// How the calculator hands its result back.
        /// </summary>
        public CalculatorType Type { get; set; }

        /// <summary>
        /// The most characters that can be typed into the box.
        /// </summary>
        public int MaxLength
        {
            get { return txtMessage.MaxLength; }
            set { txtMessage.MaxLength = value; }
        }
        #endregion

        #region Constructor
        public txtCalc()
        {
            InitializeComponent();
        }
        #endregion

        #region Functions
        /// <summary>
        /// Puts the keyboard focus into the box.
        /// </summary>
        public new bool Focus()
        {
            return txtMessage.Focus();
        }

        private void RaiseTextChange()
        {
            _isChangedByUser = false;
            if (txtChangeEvent != null)
                txtChangeEvent(Message);
        }
        #endregion

        #region Box events
        private void txtMessage_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (!_isUpdating)
            {
                _isChangedByUser = true;
                SetCurrentValue(MessageProperty, txtMessage.Text);
            }
            if (TextChanged != null)
                TextChanged(this, e);
        }

        private void txtMessage_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            if (IsIntergerOnly && !e.Text.All(char.IsDigit))
                e.Handled = true;
        }

        private void txtMessage_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter && _isChangedByUser)
                RaiseTextChange();
        }

        private void txtMessage_LostFocus(object sender, RoutedEventArgs e)
        {
            if (_isChangedByUser)
                RaiseTextChange();
        }
        #endregion

        #region Calculator events
        private void pupCalculator_Opened(object sender, EventArgs e)
        {
            tbError.Text = string.Empty;
            txtExpression.Text = Message;
            if (CalculatorOpened != null)
                CalculatorOpened(this, EventArgs.Empty);
        }

        private void pupCalculator_Closed(object sender, EventArgs e)
        {
            if (CalculatorClosed != null)
                CalculatorClosed(this, EventArgs.Empty);
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            tbError.Text = string.Empty;
            txtExpression.Text += ((Button)sender).Content.ToString();
        }

        private void Clear_Click(object sender, RoutedEventArgs e)
        {
            tbError.Text = string.Empty;
            txtExpression.Text = string.Empty;
        }

        private void btnBackSpace_Click(object sender, RoutedEventArgs e)
        {
            tbError.Text = string.Empty;
            if (txtExpression.Text.Length > 0)
                txtExpression.Text = txtExpression.Text.Substring(0, txtExpression.Text.Length - 1);
        }

        /// <summary>
        /// Evaluates the expression; the result goes into the box and the calculator closes.
        /// An expression that cannot be evaluated leaves the box as it is and shows a message.
        /// </summary>
        private void btnEqual_Click(object sender, RoutedEventArgs e)
        {
            double result;
            try
            {
                result = Convert.ToDouble(new DataTable().Compute(txtExpression.Text, null), CultureInfo.InvariantCulture);
            }
            catch (Exception)
            {
                tbError.Text = "Please redefine the expression";
                return;
            }
            if (double.IsInfinity(result) || double.IsNaN(result))
            {
                tbError.Text = "Please redefine the expression";
                return;
            }

            if (IsIntergerOnly)
                result = Math.Round(result);
            txtExpression.Text = result.ToString();
            if (Type == CalculatorType.INSERTANDCALCULATE)
            {
                SetCurrentValue(MessageProperty, result.ToString());
                RaiseTextChange();
            }
            btnCalculator.IsChecked = false;
        }
        #endregion
    }
}
