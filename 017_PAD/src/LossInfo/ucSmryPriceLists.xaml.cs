/*
 * Code-behind for the price-lists summary panel; the constructor only builds the layout declared
 * in XAML.
 */
using System.Windows;
using System.Windows.Controls;
using PAD.DataAccessors;
using PADViewModel;

namespace PAD.LossInfo
{
    /// <summary>
    /// Interaction logic for ucSmryPriceLists.xaml
    /// </summary>
    public partial class ucSmryPriceLists : UserControl
    {
        public ucSmryPriceLists()
        {
            InitializeComponent();
        }
    }
}
