/*
 * Code-behind whose only work is loading the control's empty XAML layout when constructed.
 */
using System.Windows;
using System.Windows.Controls;

namespace PAD.Wizards
{
    /// <summary>
    /// Interaction logic for ucLogDetails.xaml
    /// </summary>
    public partial class ucLogDetails : UserControl
    {
        public ucLogDetails()
        {
            // Loads the markup from ucLogDetails.xaml; any later constructor code must follow this
            // call.
            InitializeComponent();
        }
    }
}
