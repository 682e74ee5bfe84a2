/*
 * Code-behind for the notes summary panel; the constructor only builds the XAML layout, and there
 * is no other logic.
 */
using System.Windows;
using System.Windows.Controls;
using PAD.DataAccessors;
using PADViewModel;

namespace PAD.LossInfo
{
    /// <summary>
    /// Interaction logic for ucSmryNotes.xaml
    /// </summary>
    public partial class ucSmryNotes : UserControl
    {
        public ucSmryNotes()
        {
            InitializeComponent();
        }
    }
}
