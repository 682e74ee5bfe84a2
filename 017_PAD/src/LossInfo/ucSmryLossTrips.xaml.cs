/*
 * Code-behind for the trips summary panel; it only builds the XAML-defined layout.
 */
using System.Windows.Controls;

namespace PAD.LossInfo
{
    /// <summary>
    /// Interaction logic for ucSmryLossTrips.xaml
    /// </summary>
    public partial class ucSmryLossTrips : UserControl
    {
        public ucSmryLossTrips()
        {
            InitializeComponent();
        }

    }
}
