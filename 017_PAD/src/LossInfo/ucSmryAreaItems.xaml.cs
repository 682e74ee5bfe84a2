/*
 * Code-behind for the area-items summary panel; it only loads the XAML layout.
 */
using System.Windows.Controls;

namespace PAD.LossInfo
{
    /// <summary>
    /// Interaction logic for ucSmryAreaItems.xaml
    /// </summary>
    public partial class ucSmryAreaItems : UserControl
    {
        public ucSmryAreaItems()
        {
            InitializeComponent();
        }

    }
}
