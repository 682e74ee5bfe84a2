/*
 * Stores a page address and, once the window has loaded, navigates the embedded browser to it, so
 * Path must be set before the Loaded event fires.
 */
namespace PAD.Wizards {
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Shapes;
    
    
    /// <summary>
    /// winCommon
    /// </summary>
    public partial class winCommon : System.Windows.Window {
        private string _path = "";
    
        public winCommon() {
            this.InitializeComponent();
        }
    
        public winCommon(string path) {
            this.InitializeComponent();
            this.Path = path;
        }
        public winCommon(string path, double maxheight, double maxwidth) {
            this.InitializeComponent();
            this.Path = path;
            // Runs after InitializeComponent, which creates wbctrl.
            wbctrl.MaxHeight = maxheight;
            wbctrl.MaxWidth = maxwidth;
        }
        public string Path {
            get {
                return _path;
            }
            set {
                _path=value;
            }
        }
        /// <summary>
        /// Window_Loaded
        /// </summary>
        private void Window_Loaded(object sender, System.Windows.RoutedEventArgs e) {
            // An empty or relative Path makes the Uri constructor throw here, so the address must
            // be absolute.
            wbctrl.Navigate(new Uri(Path,UriKind.Absolute));
        }
    }
}
