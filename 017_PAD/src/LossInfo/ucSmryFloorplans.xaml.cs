/*
 * Code-behind for the floor-plans summary panel; it only builds the XAML-defined layout.
 */
using System.Windows;
using System.Windows.Controls;

namespace PAD.LossInfo
{
    /// <summary>
    /// Interaction logic for ucSmryFloorplans.xaml
    /// </summary>
    public partial class ucSmryFloorplans : UserControl
    {
        public ucSmryFloorplans()
        {
            InitializeComponent();
        }
    }
}
