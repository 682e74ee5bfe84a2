/*
 * The messages that the background timers reported in this run, the newest first. App opens it
 * with the shared BackgroundServiceModel as its DataContext (RecentMessages).
 */
using System.Windows;

namespace PAD.Services
{
    /// <summary>
    /// Interaction logic for wndRecentMessages.xaml
    /// </summary>
    public partial class wndRecentMessages : Window
    {
        public wndRecentMessages()
        {
            InitializeComponent();
            ResourceDictionary res = PAD.DataAccessors.Utils.GetStyleResource();
            if (res != null)
            {
                this.Resources.MergedDictionaries.Add(res);
            }
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
