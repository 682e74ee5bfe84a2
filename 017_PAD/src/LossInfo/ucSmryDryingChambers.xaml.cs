/*
 * Code-behind for the drying-chambers summary panel; it only builds the XAML-defined layout.
 */
using System.Windows;
using System.Windows.Controls;

namespace PAD.LossInfo
{
    /// <summary>
    /// Interaction logic for ucSmryDryingChambers.xaml
    /// </summary>
    public partial class ucSmryDryingChambers : UserControl
    {
        public ucSmryDryingChambers()
        {
            InitializeComponent();
        }
    }
}
