/*
 * Code-behind for a busy indicator whose gray open arc is defined entirely in markup.
 */
using System.Windows.Controls;

namespace WPFWindow
{
    /// <summary>
    /// Interaction logic for ucWaitControl.xaml
    /// </summary>
    public partial class ucWaitControl : UserControl
    {
        public ucWaitControl()
        {
            InitializeComponent();
        }
    }
}
