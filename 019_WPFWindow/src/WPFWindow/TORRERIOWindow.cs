/*
 * The ucWindow frame (heading, description, error text, two buttons and the X that raises
 * OnClose) for use as an element in other XAML. Elements written inside it are hosted on the
 * frame's content canvas. It is built in code around a ucWindow rather than from XAML of its
 * own, because WPF does not allow named elements inside a control that has its own compiled
 * XAML (MC3093), and the windows that use it name their elements.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace WPFWindow
{
    /// <summary>
    /// A ucWindow frame whose content is written inside it in XAML.
    /// </summary>
    [ContentProperty("WindowContent")]
    public class TORRERIOWindow : UserControl
    {
        #region Variables
        private readonly ucWindow _frame = new ucWindow();
        private FrameworkElement _windowname;
        private UIElement _content;
        #endregion

        #region Events
        /// <summary>
        /// Raised when the frame's X button is clicked; the sender is the button.
        /// </summary>
        public event ucWindow.CloseEvent OnClose;
        #endregion

        #region Constructor
        public TORRERIOWindow()
        {
            Content = _frame;
            _frame.OnClose += sender =>
            {
                if (OnClose != null)
                    OnClose(sender);
            };
        }
        #endregion

        #region Properties
        /// <summary>
        /// The elements written inside this control in XAML, hosted on the frame's canvas.
        /// </summary>
        public UIElement WindowContent
        {
            get { return _content; }
            set
            {
                if (_content != null)
                    _frame.cnvContainer.Children.Remove(_content);
                _content = value;
                if (_content != null)
                    _frame.cnvContainer.Children.Add(_content);
            }
        }

        /// <summary>
        /// The window or control that the frame serves. A user control is hosted in the frame
        /// (see ucWindow.windowname); a window that holds this frame as its content passes itself,
        /// and nothing more is added.
        /// </summary>
        public FrameworkElement windowname
        {
            get { return _windowname; }
            set
            {
                _windowname = value;
                if (value is UserControl)
                    _frame.windowname = (UserControl)value;
            }
        }

        public string WindowTitle
        {
            get { return _frame.WindowTitle; }
            set { _frame.WindowTitle = value; }
        }

        public string WindowDescription
        {
            get { return _frame.WindowDescription; }
            set { _frame.WindowDescription = value; }
        }

        public string WindowErrorMessage
        {
            get { return _frame.WindowErrorMessage; }
            set { _frame.WindowErrorMessage = value; }
        }

        public string WindowBtn1Message
        {
            get { return _frame.WindowBtn1Message; }
            set { _frame.WindowBtn1Message = value; }
        }

        public string WindowBtn2Message
        {
            get { return _frame.WindowBtn2Message; }
            set { _frame.WindowBtn2Message = value; }
        }

        public double WindowWorkspaceHeight
        {
            get { return _frame.WindowWorkspaceHeight; }
            set { _frame.WindowWorkspaceHeight = value; }
        }

        public double WindowWorkspaceWidth
        {
            get { return _frame.WindowWorkspaceWidth; }
            set { _frame.WindowWorkspaceWidth = value; }
        }
        #endregion
    }
}
