/*
 * Code-behind for the loss-pricing summary panel; it only builds the layout defined in XAML.
 */
using System.Windows;
using System.Windows.Controls;
using PADViewModel;

namespace PAD.LossInfo
{
    /// <summary>
    /// Interaction logic for ucSmryLossPricing.xaml
    /// </summary>
    public partial class ucSmryLossPricing : UserControl
    {
        public ucSmryLossPricing()
        {
            InitializeComponent();
        }
    }
}
