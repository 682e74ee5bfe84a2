/*
 * Hosts a given area-helper control in a captioned dialog sized to it, then on load merges any
 * returned shared style dictionary and takes its background brush from it.
 */
using PAD.DataAccessors;
using PAD.Wizards;
using System.Windows;

namespace PAD
{
    /// <summary>
    /// Interaction logic for HelperWindow.xaml
    /// </summary>
    public partial class HelperWindow : Window
    {
        public HelperWindow()
        {
            InitializeComponent();
        }

        public HelperWindow(string title, ucAreaHelper uc)
        {
            InitializeComponent();
            this.Title = title;
            this.Content = uc;
            // The size follows the control plus the padding set below, and with resizing off the
            // user cannot change it.
            SizeToContent = SizeToContent.WidthAndHeight;
            this.Padding = new System.Windows.Thickness(10);
            ResizeMode = ResizeMode.NoResize;
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
            Topmost = true;
        }


        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            var dict = Utils.GetStyleResource();
            if (dict != null)
                Resources.MergedDictionaries.Add(dict);
            // A missing key or a value that is not a Brush gives null here, which clears the
            // background.
            this.Background = this.Resources["BackgroundBrush"] as System.Windows.Media.Brush;

        }
    }
}
