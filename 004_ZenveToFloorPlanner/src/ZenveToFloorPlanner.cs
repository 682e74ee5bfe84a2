using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using ZenveTo.FloorPlanner.DataUtil;
using ZenveTo.FloorPlanner.ObjectClasses;
using FP = ZenveTo.FloorPlanner.DataUtil.FloorPlannerConstants;

namespace ZenveTo.FloorPlanner
{
    /// <summary>
    /// The floor planner as a program hosts it: the toolbar (drawing tools, equipment, drying chamber,
    /// saved shapes, undo, copy/paste, zoom, more space) above the floor (<see cref="FloorObj"/>) in a
    /// scrolling panel. The floor finds this control through its parents and calls back into it.
    /// </summary>
    public partial class ZenveToFloorPlanner : UserControl
    {
        #region Private Members

        private const int CON_NO_TOOL = -1;

        /// <summary>
        /// The toolbar image index of each tool, unselected to selected (FloorPlannerConstants.ToolBarImageIndexes).
        /// </summary>
        private static readonly Dictionary<int, int> _toolIndexes = new Dictionary<int, int>
        {
            { FP.ToolBarImageIndexes.IrregularShape, FP.ToolBarImageIndexes.SelectedIrregularShape },
            { FP.ToolBarImageIndexes.Room, FP.ToolBarImageIndexes.SelectedRoom },
            { FP.ToolBarImageIndexes.Stairway, FP.ToolBarImageIndexes.SelectedStairway },
            { FP.ToolBarImageIndexes.Offset, FP.ToolBarImageIndexes.SelectedOffset },
            { FP.ToolBarImageIndexes.Door, FP.ToolBarImageIndexes.SelectedDoor },
            { FP.ToolBarImageIndexes.Window, FP.ToolBarImageIndexes.SelectedWindow },
            { FP.ToolBarImageIndexes.RemoveWall, FP.ToolBarImageIndexes.SelectedRemoveWall },
            { FP.ToolBarImageIndexes.Wall, FP.ToolBarImageIndexes.SelectedWall },
            { FP.ToolBarImageIndexes.Line, FP.ToolBarImageIndexes.SelectedLine },
            { FP.ToolBarImageIndexes.Text, FP.ToolBarImageIndexes.SelectedText },
            { FP.ToolBarImageIndexes.AirMoverAxial, FP.ToolBarImageIndexes.SelectedAirMoverAxial },
            { FP.ToolBarImageIndexes.Dehumidifier, FP.ToolBarImageIndexes.SelectedDehumidifier },
            { FP.ToolBarImageIndexes.Desiccant, FP.ToolBarImageIndexes.SelectedDesiccant },
            { FP.ToolBarImageIndexes.RescueMat, FP.ToolBarImageIndexes.SelectedRescueMat },
            { FP.ToolBarImageIndexes.AirScrubber, FP.ToolBarImageIndexes.SelectedAirScrubber },
            { FP.ToolBarImageIndexes.Other, FP.ToolBarImageIndexes.SelectedOther }
        };

        private static readonly int[] _zoomLevels = { 50, 75, 100, 150, 200 };

        private FloorObject _copyObject;

        #endregion

        #region Ctor

        public ZenveToFloorPlanner()
        {
            InitializeComponent();

            floorControl.OnDeletingAll += floorControl_OnDeletingAll;
            floorControl.MouseUp += floorControl_MouseUp;
            tsmiSpaceLeft.Click += floorControl.MakeRoomFromLeft;
            tsmiSpaceTop.Click += floorControl.MakeRoomFromTop;
            tsmiSpaceRight.Click += floorControl.MakeRoomFromRight;
            tsmiSpaceBottom.Click += floorControl.MakeRoomFromBottom;

            foreach (int zoom in _zoomLevels)
            {
                ToolStripMenuItem item = new ToolStripMenuItem(zoom + "%");
                item.Tag = zoom;
                item.Click += tsmiZoom_Click;
                tsddZoom.DropDownItems.Add(item);
            }
            ResetZoomMenus();
        }

        /// <summary>
        /// The floor deletes objects only when the host agrees: the user confirms here.
        /// </summary>
        private void floorControl_OnDeletingAll(object sender, FloorPlannerEventArgs<List<FloorObject>> e)
        {
            e.Cancel = MessageBox.Show("Do you want to delete the selected object(s)?", FP.MessageBoxCaption,
                MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes;
        }

        /// <summary>
        /// A right click on the empty floor opens the floor's menu (copy all, paste, delete all, lock, unlock);
        /// on an object the floor opens that object's menu itself when it is selected.
        /// </summary>
        private void floorControl_MouseUp(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right && floorControl.FloorPlanManager.SelectedObject == null)
                floorControl.cm_Popup(sender, e);
        }

        #endregion

        #region Properties

        /// <summary>
        /// The floor: the host program sets its database and lists on it and loads a level with Create.
        /// </summary>
        public FloorControl FloorObj
        {
            get { return floorControl; }
        }

        /// <summary>
        /// The types of "other" equipment that the equipment menu offers (see AddOtherImages).
        /// </summary>
        public List<string> OtherTypes { get; set; }

        /// <summary>
        /// Set when equipment is to be pulled out of the selected room; cleared by a click on the empty floor.
        /// </summary>
        public bool IsPulloutEquipmentSelected { get; set; }

        #endregion

        #region Toolbar

        private void tsbTool_Click(object sender, EventArgs e)
        {
            try
            {
                ToolStripItem item = (ToolStripItem)sender;
                int selectedIndex = Convert.ToInt32(item.Tag);
                FloorObj.FloorPlanManager.SelectedText = item.Text;

                if (FloorObj.SelectedIndex != selectedIndex)
                    SelectTool(selectedIndex);
                else if (selectedIndex == FP.ToolBarImageIndexes.SelectedIrregularShape)
                    FloorObj.CompleteIrregularShape(true);
                else
                    SelectTool(CON_NO_TOOL);
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }

        /// <summary>
        /// Switches a tool on (the floor's SelectedIndex and the template that follows the mouse) and
        /// the others off; CON_NO_TOOL switches all off.
        /// </summary>
        private void SelectTool(int selectedIndex)
        {
            FloorPlannerManager manager = FloorObj.FloorPlanManager;
            FloorObj.SelectedIndex = selectedIndex;
            FloorObj.HideAllControls();

            switch (selectedIndex)
            {
                case FP.ToolBarImageIndexes.SelectedIrregularShape:
                    manager.CurrentSelectedObject = null;
                    FloorObj.AddIrregularShape();
                    DisplayMenu(false);
                    break;
                case FP.ToolBarImageIndexes.SelectedRoom:
                    if (!(manager.CurrentSelectedObject is IrregularShape))
                        manager.SetCurrentSelectedObject(FloorObjectType.IrregularShape, selectedIndex);
                    break;
                case FP.ToolBarImageIndexes.SelectedStairway:
                    manager.SetCurrentSelectedObject(FloorObjectType.Stairway, selectedIndex);
                    break;
                case FP.ToolBarImageIndexes.SelectedLine:
                    manager.SetCurrentSelectedObject(FloorObjectType.Line, selectedIndex);
                    break;
                case FP.ToolBarImageIndexes.SelectedText:
                    manager.SetCurrentSelectedObject(FloorObjectType.Text, selectedIndex);
                    break;
                case FP.ToolBarImageIndexes.SelectedAirMoverAxial:
                case FP.ToolBarImageIndexes.SelectedDehumidifier:
                case FP.ToolBarImageIndexes.SelectedDesiccant:
                case FP.ToolBarImageIndexes.SelectedRescueMat:
                case FP.ToolBarImageIndexes.SelectedAirScrubber:
                case FP.ToolBarImageIndexes.SelectedOther:
                    manager.OtherTypesTable = FloorObj.OtherTypesTable;
                    manager.SetCurrentSelectedObject(FloorObjectType.Equipment, selectedIndex);
                    break;
                default:
                    manager.CurrentSelectedObject = null;
                    break;
            }

            foreach (ToolStripItem item in ToolItems())
            {
                ToolStripButton button = item as ToolStripButton;
                if (button != null)
                    button.Checked = Convert.ToInt32(button.Tag) == selectedIndex;
            }
            FloorObj.Refresh();
        }

        private IEnumerable<ToolStripItem> ToolItems()
        {
            foreach (ToolStripItem item in tsFloorPlanner.Items)
                if (item.Tag is int)
                    yield return item;
            foreach (ToolStripItem item in tsddEquipment.DropDownItems)
                yield return item;
        }

        /// <summary>
        /// Called by the floor with a toolbar image index: an unselected tool's index switches that tool on,
        /// a selected tool's index (a tool that was used) switches the tools off.
        /// </summary>
        public void ChangeToolBarImages(int index)
        {
            try
            {
                int selectedIndex;
                if (_toolIndexes.TryGetValue(index, out selectedIndex))
                    SelectTool(selectedIndex);
                else
                    SelectTool(CON_NO_TOOL);
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }

        /// <summary>
        /// While walls are drawn (false) only the walls tool, which completes the room, stays enabled.
        /// </summary>
        public void DisplayMenu(bool display)
        {
            foreach (ToolStripItem item in tsFloorPlanner.Items)
                if (item != tsbWalls)
                    item.Enabled = display;
            if (display)
            {
                ResetUndoButton();
                EnabledDisabledCopyPaste(null);
            }
        }

        /// <summary>
        /// Hides the room menu's moisture-mapping entries, which this host does not serve.
        /// </summary>
        public void HideMenus()
        {
            FloorObj.HideMoistureMenus();
        }

        /// <summary>
        /// The room menu's equipment entries: the equipment tool of that type, to be placed by a click in the room.
        /// </summary>
        public void InvokeEquipmentClickEvent(string equipmentType)
        {
            switch (equipmentType.ToUpper())
            {
                case FP.CON_AIRMOVER:
                    SelectTool(FP.ToolBarImageIndexes.SelectedAirMoverAxial);
                    break;
                case FP.CON_DEHU:
                    SelectTool(FP.ToolBarImageIndexes.SelectedDehumidifier);
                    break;
                case FP.CON_RESCUEMAT:
                    SelectTool(FP.ToolBarImageIndexes.SelectedRescueMat);
                    break;
                case FP.CON_AIRSCRUBBER:
                    SelectTool(FP.ToolBarImageIndexes.SelectedAirScrubber);
                    break;
            }
        }

        public void InvokePulloutEquipment()
        {
            IsPulloutEquipmentSelected = true;
        }

        /// <summary>
        /// Adds one equipment entry per type of OtherTypes.
        /// </summary>
        public void AddOtherImages()
        {
            if (OtherTypes == null)
                return;
            foreach (string otherType in OtherTypes)
                AddEquipmentItem(otherType, FP.ToolBarImageIndexes.SelectedOther);
        }

        public void AddAirscrubberType()
        {
            AddEquipmentItem("Air Scrubber", FP.ToolBarImageIndexes.SelectedAirScrubber);
        }

        private void AddEquipmentItem(string text, int selectedIndex)
        {
            ToolStripMenuItem item = new ToolStripMenuItem(text);
            item.Tag = selectedIndex;
            item.Click += tsbTool_Click;
            tsddEquipment.DropDownItems.Add(item);
        }

        private void tsbDryingChamber_Click(object sender, EventArgs e)
        {
            try
            {
                FloorPlannerManager manager = FloorObj.FloorPlanManager;
                if (tsbDryingChamber.Checked)
                {
                    SelectTool(CON_NO_TOOL);
                    manager.DryingChamberUtils.ResetAll();
                    manager.ShowDryingChambers = true;
                    manager.IsInDryingChamberMode = true;
                }
                else
                    FloorObj.CompleteDryingChamber();
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }

        #endregion

        #region Undo, Copy and Paste

        private void tsbUndo_Click(object sender, EventArgs e)
        {
            try
            {
                FloorObj.UndoEngine.Undo();
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }

        public void ResetUndoButton()
        {
            tsbUndo.Enabled = FloorObj.UndoEngine.Count > 0;
        }

        /// <summary>
        /// Copy is enabled for a box selection (the dummy object), Paste once something was copied.
        /// </summary>
        public void EnabledDisabledCopyPaste(FloorObject floorObject)
        {
            _copyObject = floorObject;
            tsbCopy.Enabled = floorObject != null;
            tsbPaste.Enabled = FloorPlannerCommonUtil.CopiedObjects.Count > 0;
        }

        private void tsbCopy_Click(object sender, EventArgs e)
        {
            if (_copyObject != null)
                OnCopyClicked(_copyObject);
        }

        private void tsbPaste_Click(object sender, EventArgs e)
        {
            OnPasteClicked();
        }

        /// <summary>
        /// Copies an object, or the objects of a box selection, for pasting.
        /// </summary>
        public void OnCopyClicked(FloorObject floorObject)
        {
            try
            {
                Dummy dummy = floorObject as Dummy;
                if (dummy != null)
                    FloorObj.FloorPlanManager.Copy(dummy.ChildObjects);
                else
                    FloorObj.FloorPlanManager.Copy(floorObject);
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
            finally
            {
                EnabledDisabledCopyPaste(null);
            }
        }

        /// <summary>
        /// Paste mode: the copies follow the mouse until a click on the floor pastes them.
        /// </summary>
        public void OnPasteClicked()
        {
            try
            {
                if (FloorPlannerCommonUtil.CopiedObjects.Count == 0)
                    return;
                SelectTool(CON_NO_TOOL);
                FloorObj.FloorPlanManager.IsInPasteMode = true;
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }

        #endregion

        #region Zoom

        private void tsmiZoom_Click(object sender, EventArgs e)
        {
            try
            {
                FloorObj.AddToUndoList(FloorObj.ZoomFactor);
                FloorObj.ZoomFactor = Convert.ToSingle(((ToolStripItem)sender).Tag);
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }

        /// <summary>
        /// Checks the zoom entry of the floor's zoom factor.
        /// </summary>
        public void ResetZoomMenus()
        {
            foreach (ToolStripMenuItem item in tsddZoom.DropDownItems)
                item.Checked = Convert.ToSingle(item.Tag) == FloorObj.ZoomFactor;
        }

        #endregion

        #region Shapes

        /// <summary>
        /// Fills the shapes menu with the saved shapes ("My shapes"), each with its thumbnail.
        /// </summary>
        public void PopulateShapes()
        {
            try
            {
                for (int i = tsddShapes.DropDownItems.Count - 1; i >= 0; i--)
                    if (tsddShapes.DropDownItems[i] != tsmiMyShapes)
                        tsddShapes.DropDownItems.RemoveAt(i);

                if (FloorObj.DbFactory == null)
                    return;

                foreach (ShapeRow shape in new ShapeTable(FloorPlannerCommonUtil.MyShapesListId, FloorObj.DbFactory))
                {
                    FloorPlannerManager manager = new FloorPlannerManager();
                    manager.DBFactory = FloorObj.DbFactory;
                    if (!manager.CreateShapeBitmap(shape.Id, 60, 60))
                        continue;

                    ToolStripMenuItem item = new ToolStripMenuItem(shape.Name, manager.Bitmap);
                    item.ImageScaling = ToolStripItemImageScaling.None;
                    item.Name = "tsDpdShapes" + shape.Id;
                    item.Tag = shape.Id;
                    item.Click += tsmiShape_Click;
                    tsddShapes.DropDownItems.Insert(tsddShapes.DropDownItems.Count - 1, item);
                }
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }

        /// <summary>
        /// A saved shape becomes the template of the room tool.
        /// </summary>
        private void tsmiShape_Click(object sender, EventArgs e)
        {
            try
            {
                FloorPlannerManager manager = FloorObj.FloorPlanManager;
                FloorObject shape = manager.DataUtil.CreateFloorObject(((ToolStripItem)sender).Tag.ToString(), FloorObj.ZoomFactor);
                if (shape == null)
                    return;
                manager.CurrentSelectedObject = shape.Copy(null);
                manager.SetCurrentSelectedObjectDefaultProperties();
                SelectTool(FP.ToolBarImageIndexes.SelectedRoom);
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }

        private void tsmiMyShapes_Click(object sender, EventArgs e)
        {
            using (frmManageShapes form = new frmManageShapes())
            {
                form.DbFactory = FloorObj.DbFactory;
                form.ShowDialog(this);
                if (form.ItemChanged)
                    PopulateShapes();
            }
        }

        /// <summary>
        /// Removes a shape's entry from the shapes menu.
        /// </summary>
        public void RemoveDefinedShapeMenu(DataRow drObject)
        {
            ToolStripItem item = tsddShapes.DropDownItems["tsDpdShapes" + Convert.ToString(drObject["UniqueId"])];
            if (item != null)
                tsddShapes.DropDownItems.Remove(item);
        }

        #endregion

        #region Property Window

        /// <summary>
        /// Edits an object in a property window.
        /// </summary>
        public void ShowPropertyWindow(FloorObject floorObject)
        {
            using (Form form = new Form())
            {
                PropertyGrid grid = new PropertyGrid();
                grid.Dock = DockStyle.Fill;
                grid.ToolbarVisible = false;
                grid.SelectedObject = floorObject;
                form.Text = "Edit " + floorObject.MenuText;
                form.StartPosition = FormStartPosition.CenterParent;
                form.Size = new Size(300, 400);
                form.Controls.Add(grid);
                form.ShowDialog(this);
            }
        }

        #endregion
    }
}
