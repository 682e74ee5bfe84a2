/*
 * The programs' own message box. It shows a message, an optional list of instructions and an
 * optional note box (with a caption and a list of note macros), and a row of buttons chosen by
 * WindowPopupBoxButton or by ButtonTexts. ShowDialog returns true for OK or Yes and false
 * otherwise; Result holds the button pressed and Notes what was typed into the note box.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;

namespace WPFWindow
{
    /// <summary>
    /// Interaction logic for wndMessageBox.xaml
    /// </summary>
    public partial class wndMessageBox : Window
    {
        #region Variables
        private Dictionary<string, MessageBoxResult> _buttonTexts = new Dictionary<string, MessageBoxResult>();
        #endregion

        #region Properties
        /// <summary>
        /// A message box to show. Each read gives a new one, because a window cannot be shown
        /// again once it has been closed: callers set the properties and read the results on the
        /// one they got.
        /// </summary>
        public static wndMessageBox Instance
        {
            get { return new wndMessageBox(); }
        }

        /// <summary>
        /// The text of the note box: set before showing to fill it, read afterwards for what the
        /// user typed.
        /// </summary>
        public string Notes
        {
            get { return txtNotes.Text; }
            set { txtNotes.Text = value; }
        }

        /// <summary>
        /// Lines listed under the message; the list is hidden when this is null or empty.
        /// </summary>
        public ObservableCollection<InstructionObject> Instructions { get; set; }

        /// <summary>
        /// Button captions with the result each one gives. When any are added they replace the
        /// buttons that WindowPopupBoxButton would give.
        /// </summary>
        public Dictionary<string, MessageBoxResult> ButtonTexts
        {
            get { return _buttonTexts; }
        }

        /// <summary>
        /// The result of the button that closed the box; None when it was closed otherwise.
        /// </summary>
        public MessageBoxResult Result { get; private set; }

        /// <summary>
        /// Note macros by name; choosing one adds its text to the note box.
        /// </summary>
        public Dictionary<string, string> NoteMacros { get; set; }

        /// <summary>
        /// When true, OK and Yes are refused until a note has been typed.
        /// </summary>
        public bool IsNoteMandatory { get; set; }

        /// <summary>
        /// A caption shown above the note box.
        /// </summary>
        public string InputCaption { get; set; }
        #endregion

        #region Constructor
        public wndMessageBox()
        {
            InitializeComponent();
        }
        #endregion

        #region Show
        public bool? ShowDialog(string message)
        {
            return ShowDialog(null, message, WindowPopupBoxButton.OK, MessageBoxImage.Information, DialogStyle.BASIC, false);
        }

        public bool? ShowDialog(DependencyObject owner, string message)
        {
            return ShowDialog(owner, message, WindowPopupBoxButton.OK, MessageBoxImage.Information, DialogStyle.BASIC, false);
        }

        public bool? ShowDialog(string message, WindowPopupBoxButton buttons, MessageBoxImage image)
        {
            return ShowDialog(null, message, buttons, image, DialogStyle.BASIC, false);
        }

        public bool? ShowDialog(string message, WindowPopupBoxButton buttons, MessageBoxImage image, DialogStyle style)
        {
            return ShowDialog(null, message, buttons, image, style, false);
        }

        /// <summary>
        /// As the other forms; showNotes adds the note box whatever the style.
        /// </summary>
        public bool? ShowDialog(string message, WindowPopupBoxButton buttons, MessageBoxImage image, DialogStyle style, bool showNotes)
        {
            return ShowDialog(null, message, buttons, image, style, showNotes);
        }

        public bool? ShowDialog(DependencyObject owner, string message, WindowPopupBoxButton buttons, MessageBoxImage image)
        {
            return ShowDialog(owner, message, buttons, image, DialogStyle.BASIC, false);
        }

        public bool? ShowDialog(DependencyObject owner, string message, WindowPopupBoxButton buttons, MessageBoxImage image, DialogStyle style)
        {
            return ShowDialog(owner, message, buttons, image, style, false);
        }

        public void ShowMessage(string message)
        {
            ShowDialog(null, message, WindowPopupBoxButton.OK, MessageBoxImage.Information, DialogStyle.BASIC, false);
        }

        public void ShowMessage(DependencyObject owner, string message)
        {
            ShowDialog(owner, message, WindowPopupBoxButton.OK, MessageBoxImage.Information, DialogStyle.BASIC, false);
        }

        public void ShowError(string message)
        {
            ShowDialog(null, message, WindowPopupBoxButton.OK, MessageBoxImage.Error, DialogStyle.BASIC, false);
        }

        public void ShowError(DependencyObject owner, string message)
        {
            ShowDialog(owner, message, WindowPopupBoxButton.OK, MessageBoxImage.Error, DialogStyle.BASIC, false);
        }

        public bool? ShowConfirm(string message)
        {
            return ShowDialog(null, message, WindowPopupBoxButton.YesNo, MessageBoxImage.Question, DialogStyle.BASIC, false);
        }

        public bool? ShowConfirm(DependencyObject owner, string message)
        {
            return ShowDialog(owner, message, WindowPopupBoxButton.YesNo, MessageBoxImage.Question, DialogStyle.BASIC, false);
        }

        /// <summary>
        /// Lays the box out and shows it modally over the window that holds owner (a window or
        /// a control in one), or in the middle of the screen when there is none. The note box
        /// shows when showNotes is true, when IsNoteMandatory, InputCaption or NoteMacros is set,
        /// and for the styles that ask for a note (Reason, Custom, ENHANCEDTEXT...).
        /// </summary>
        private bool? ShowDialog(DependencyObject owner, string message, WindowPopupBoxButton buttons, MessageBoxImage image, DialogStyle style, bool showNotes)
        {
            Window ownerWindow = owner == null ? null : Window.GetWindow(owner);
            if (ownerWindow != null && ownerWindow != this && ownerWindow.IsVisible)
                Owner = ownerWindow;
            else
                WindowStartupLocation = WindowStartupLocation.CenterScreen;

            Title = style == DialogStyle.DialogWithOutTitleMessage ? string.Empty : GetTitle(image);
            txtMessage.Text = message;

            if (Instructions != null && Instructions.Count > 0)
            {
                lstInstructions.ItemsSource = Instructions;
                lstInstructions.Visibility = Visibility.Visible;
            }

            if (showNotes || IsNoteMandatory || InputCaption != null || NoteMacros != null
                || style == DialogStyle.Reason || style == DialogStyle.Custom
                || style == DialogStyle.ENHANCEDTEXT || style == DialogStyle.ENHANCEDTEXTWITHINSTRUCTIONS)
            {
                pnlNotes.Visibility = Visibility.Visible;
                if (InputCaption != null)
                {
                    txtInputCaption.Text = InputCaption;
                    txtInputCaption.Visibility = Visibility.Visible;
                }
                if (NoteMacros != null && NoteMacros.Count > 0)
                {
                    cmbNoteMacros.ItemsSource = NoteMacros;
                    cmbNoteMacros.Visibility = Visibility.Visible;
                }
            }

            AddButtons(buttons);
            Result = MessageBoxResult.None;
            return ShowDialog();
        }
        #endregion

        #region Functions
        private static string GetTitle(MessageBoxImage image)
        {
            switch (image)
            {
                case MessageBoxImage.Error:
                    return "Error";
                case MessageBoxImage.Question:
                    return "Confirm";
                case MessageBoxImage.Warning:
                    return "Warning";
                case MessageBoxImage.Information:
                    return "Information";
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Puts up the buttons of ButtonTexts, or else the standard ones for the given set.
        /// </summary>
        private void AddButtons(WindowPopupBoxButton buttons)
        {
            Dictionary<string, MessageBoxResult> texts = _buttonTexts;
            if (texts.Count == 0)
            {
                texts = new Dictionary<string, MessageBoxResult>();
                switch (buttons)
                {
                    case WindowPopupBoxButton.OKCancel:
                        texts.Add("OK", MessageBoxResult.OK);
                        texts.Add("Cancel", MessageBoxResult.Cancel);
                        break;
                    case WindowPopupBoxButton.YesNo:
                        texts.Add("Yes", MessageBoxResult.Yes);
                        texts.Add("No", MessageBoxResult.No);
                        break;
                    case WindowPopupBoxButton.YesNoCancel:
                        texts.Add("Yes", MessageBoxResult.Yes);
                        texts.Add("No", MessageBoxResult.No);
                        texts.Add("Cancel", MessageBoxResult.Cancel);
                        break;
                    case WindowPopupBoxButton.Close:
                        texts.Add("Close", MessageBoxResult.Cancel);
                        break;
                    default:
                        texts.Add("OK", MessageBoxResult.OK);
                        break;
                }
            }

            pnlButtons.Children.Clear();
            foreach (KeyValuePair<string, MessageBoxResult> text in texts)
            {
                Button button = new Button();
                button.Content = text.Key;
                button.Tag = text.Value;
                button.MinWidth = 75;
                button.Margin = new Thickness(5, 0, 0, 0);
                button.IsDefault = pnlButtons.Children.Count == 0;
                button.Click += Button_Click;
                pnlButtons.Children.Add(button);
            }
        }
        #endregion

        #region Events
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            MessageBoxResult result = (MessageBoxResult)((Button)sender).Tag;
            bool accepted = result == MessageBoxResult.OK || result == MessageBoxResult.Yes;
            if (accepted && IsNoteMandatory && string.IsNullOrWhiteSpace(txtNotes.Text))
            {
                txtNotes.Focus();
                return;
            }

            Result = result;
            DialogResult = accepted;
        }

        private void cmbNoteMacros_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (cmbNoteMacros.SelectedItem == null)
                return;

            KeyValuePair<string, string> macro = (KeyValuePair<string, string>)cmbNoteMacros.SelectedItem;
            txtNotes.Text = string.IsNullOrEmpty(txtNotes.Text) ? macro.Value : txtNotes.Text + " " + macro.Value;
            cmbNoteMacros.SelectedItem = null;
        }
        #endregion
    }
}
