using System;
using System.Windows.Forms;
using ZenveTo.FloorPlanner.ObjectClasses;

namespace ZenveTo.FloorPlanner
{
    /// <summary>
    /// Edits a room or a stairway: its properties and the dimensions of each wall. Focusing a wall
    /// selects it on the floor (OnWallDimensionFocused), so the floor can show it.
    /// </summary>
    public partial class frmEditRoom : Form
    {
        #region Ctor

        public frmEditRoom()
        {
            InitializeComponent();
        }

        #endregion

        #region Properties

        private RoomObject _currentFloorObject;

        /// <summary>
        /// The room or stairway to edit.
        /// </summary>
        public RoomObject CurrentFloorObject
        {
            get { return _currentFloorObject; }
            set
            {
                _currentFloorObject = value;
                IrregularShape shape = value as IrregularShape;
                Stairway stairway = value as Stairway;
                if (shape != null)
                    pgRoom.SelectedObject = new ShapeEditableProperties(shape);
                else if (stairway != null)
                    pgRoom.SelectedObject = new StairEditableProperties(stairway);
                lblRoom.Text = value.MenuText;

                lstWalls.Items.Clear();
                foreach (Wall wall in value.Walls)
                    lstWalls.Items.Add(wall);
            }
        }

        /// <summary>
        /// True once a wall dimension was changed; the floor then validates the room again.
        /// </summary>
        public bool IsWallDimensionChanged { get; private set; }

        #endregion

        #region Events

        public event EventHandler OnWallDimensionFocused;

        #endregion

        #region Methods

        /// <summary>
        /// Shows the dialog; without the room's properties (false) only the wall dimensions are edited.
        /// </summary>
        public DialogResult ShowWindow(IWin32Window owner, bool showRoomProperties)
        {
            pgRoom.Visible = showRoomProperties;
            return ShowDialog(owner);
        }

        private void lstWalls_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                Wall wall = lstWalls.SelectedItem as Wall;
                pgWall.SelectedObject = wall == null ? null : new WallEditableProperties(wall);
                IrregularShape shape = CurrentFloorObject as IrregularShape;
                if (shape != null)
                    shape.SelectedWall = wall;
                if (OnWallDimensionFocused != null)
                    OnWallDimensionFocused(this, EventArgs.Empty);
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }

        private void pgWall_PropertyValueChanged(object s, PropertyValueChangedEventArgs e)
        {
            IsWallDimensionChanged = true;
            lstWalls.Items[lstWalls.SelectedIndex] = lstWalls.SelectedItem;
            if (OnWallDimensionFocused != null)
                OnWallDimensionFocused(this, EventArgs.Empty);
        }

        private void btnClose_Click(object sender, EventArgs e)
        {
            Close();
        }

        #endregion
    }
}
