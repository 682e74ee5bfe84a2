/*
 * Hosts a caller-supplied UserControl on a canvas inside a dimmed overlay, framed by a heading, a
 * description, red error text and two right-docked buttons. Setting windowname sizes the whole
 * frame to the content and adds it. Each text property caches its value and pushes it straight
 * into its TextBlock or button. When the control becomes visible the content canvas fades in, and
 * clicking the X corner button raises OnClose, leaving hiding or removal to the subscriber.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;

namespace WPFWindow
{
    /// <summary>
    /// Interaction logic for ucWindow.xaml
    /// </summary>
    public partial class ucWindow : UserControl
    {
        /// <summary>
        /// Handlers receive the clicked X button as sender, not this ucWindow.
        /// </summary>
        public delegate void CloseEvent(object sender);
        public event CloseEvent OnClose;
        /// <summary>
        /// Cursor position relative to the hosted content, captured on mouse down anywhere over the
        /// grid.
        /// </summary>
        private double _x, _y;
        /// <summary>
        /// Hosted content, null until windowname is set.
        /// </summary>
        UserControl win = null;

        /// <summary>
        /// Backing fields; the getters return these cached values rather than reading the
        /// TextBlocks or buttons back.
        /// </summary>
        string _lblTitle = null;
        string _lblDesc = null;
        string _lblerrMsg = null;
        string _btn1txt = null;
        string _btn2txt = null;

        double _workspaceHeight;
        double _workspaceWidth;

        /// <summary>
        /// The external content window which needs to be hosted in the Popup window. The external user controls needs to be passed for this.
        /// </summary>
        public UserControl windowname
        {
            get
            {
                return win;
            }

            set
            {
                // The value must not be null, because win.Height is read next. A WPF element can
                // have only one parent, so content already placed elsewhere makes Children.Add
                // throw.
                win = value;
                // The whole control, including overlay and frame, takes the content's own Height
                // and Width.
                this.Height = win.Height;
                this.Width = win.Width;
                cnvContainer.Children.Add(win);
            }
        }

        /// <summary>
        /// The title on the popup window which needs to be called once the control is hosted
        /// </summary>
        public string WindowTitle
        {
            get
            {
                return _lblTitle;
            }

            // These setters work any time after construction, since InitializeComponent has
            // already created the named elements.
            set
            {
                _lblTitle = value;
                lbl_heading.Text = _lblTitle;
            }
        }

        /// <summary>
        /// The description on the popup window which needs to be called once the control is hosted
        /// </summary>
        public string WindowDescription
        {
            get
            {
                return _lblDesc;
            }

            set
            {
                _lblDesc = value;
                lbl_details.Text = _lblDesc;
            }
        }

        /// <summary>
        /// The error message on the popup window which needs to be called once the control is hosted
        /// </summary>
        public string WindowErrorMessage
        {
            get
            {
                return _lblerrMsg;
            }

            set
            {
                _lblerrMsg = value;
                lbl_errmsg.Text = _lblerrMsg;
            }
        }

        /// <summary>
        /// The Text of button 1 which needs to be provided to popup window for display.
        /// </summary>
        public string WindowBtn1Message
        {
            get
            {
                return _btn1txt;
            }

            set
            {
                _btn1txt = value;
                btn1.Content = _btn1txt;
            }
        }

        /// <summary>
        /// The Text for button2 which needs to be provided to popup window for display.
        /// </summary>
        public string WindowBtn2Message
        {
            get
            {
                return _btn2txt;
            }

            set
            {
                _btn2txt = value;
                btn2.Content = _btn2txt;
            }
        }

        /// <summary>
        /// Providing the separate height for the content window.
        /// </summary>
        public double WindowWorkspaceHeight
        {
            get
            {
                return _workspaceHeight;
            }

            set
            {
                // Sizes only the inner border around the canvas, not the whole control.
                _workspaceHeight = value;
                bg2.Height = _workspaceHeight;
            }
        }

        /// <summary>
        /// Providing the separate width for the content window.
        /// </summary>
        public double WindowWorkspaceWidth
        {
            get
            {
                return _workspaceWidth;
            }

            set
            {
                _workspaceWidth = value;
                bg2.Width = _workspaceWidth;
                // Labels stay 10 narrower than the workspace; for example, 400 makes bg2 400 wide
                // and wraps the description and error text at 390.
                lbl_details.Width = _workspaceWidth - 10;                   
                lbl_errmsg.Width = _workspaceWidth - 10;
            }
        }
        public ucWindow()
        {
            InitializeComponent();
        }

        void FadeIn()
        {
            // Only the content canvas is animated; overlay, frame and labels appear at full
            // opacity at once.
            DoubleAnimation fade = new DoubleAnimation();
            fade.From = 0;
            fade.To = 1;
            fade.Duration = new Duration(System.TimeSpan.FromSeconds(0.5));
            // BeginAnimation replaces any running Opacity animation, so each show restarts the
            // fade at 0.
            cnvContainer.BeginAnimation(OpacityProperty, fade);
        }
                
        private void Rectangle_MouseDown(object sender, MouseButtonEventArgs e)
        {
            
                _x = Mouse.GetPosition(win).X;
                _y = Mouse.GetPosition(win).Y;
           

            
        }


        private void Rectangle_MouseMove(object sender, MouseEventArgs e)
        {
        }

        private void UserControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // NewValue is a boxed bool; only becoming visible starts the fade, and hiding does
            // nothing.
            if (System.Convert.ToBoolean(e.NewValue))
                FadeIn();
        }

        /// <summary>
        /// A derived class can override this to intercept closing; the sender is passed through
        /// unchanged.
        /// </summary>
        protected virtual void OnCloseClick(object sender)
        {
            if (OnClose != null)
                OnClose(sender);
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Wired in markup to the X corner button; the control never hides itself, so closing
            // depends on an OnClose subscriber.
            OnCloseClick(sender);
        }
    }
}
