using System;
using System.Windows.Forms;
using ZenveTo.FloorPlanner.ObjectClasses;

namespace ZenveTo.FloorPlanner
{
    /// <summary>
    /// Edits a drying chamber: its name, colour and notes.
    /// </summary>
    public partial class frmEditDryingChambers : Form
    {
        public frmEditDryingChambers()
        {
            InitializeComponent();
        }

        private DryingChamber _currentDryingChamber;

        /// <summary>
        /// The drying chamber to edit.
        /// </summary>
        public DryingChamber CurrentDryingChamber
        {
            get { return _currentDryingChamber; }
            set
            {
                _currentDryingChamber = value;
                pgChamber.SelectedObject = new ShapeEditableProperties(value);
                Text = "Edit " + value.Text;
            }
        }

        private void btnClose_Click(object sender, EventArgs e)
        {
            Close();
        }
    }
}
