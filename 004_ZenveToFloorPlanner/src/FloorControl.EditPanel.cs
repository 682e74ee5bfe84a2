/*
 * Handles the editing side of the floor control: recording undo entries, replaying deletes,
 * splits, added walls and point moves when undoing, and showing an edit button and a draggable
 * property-grid panel for the selected object. It also checks rooms for overlaps and runs the room
 * context-menu items: dimensions, edit, copy, delete, lock, angles, moisture and equipment
 * manager. A selection change runs ShowOrHideEditButton, which picks an editor wrapper and shows
 * or hides pbEdit beside DragControl; clicking pbEdit then calls ShowEditPanel, which opens either
 * the room menu or pnlEdit. Selection and recommendation lists live in FloorPlanManager, which the
 * wrapper properties here read and write. Most methods catch and log exceptions instead of passing
 * them to the caller.
 */
using ZenveTo.FloorPlanner.DataUtil;
using ZenveTo.FloorPlanner.ObjectClasses;
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using ZenveTo.RuleEngine.RecommendationRule;

namespace ZenveTo.FloorPlanner
{
    public partial class FloorControl : UserControl, IParentControl, IFloorPlannerControl
    {
        #region AddToUndoList

        /// <summary>
        /// Pushes the objects onto the undo engine together with the control's current ZoomFactor
        /// and the kind of change, so the undo entry keeps the zoom level that was in effect at the
        /// time.
        /// </summary>
        public void AddToUndoList(List<FloorObject> floorObjects, UnDoTypes undoType)
        {
            UndoEngine.Push(this.ZoomFactor, undoType, floorObjects);
        }

        /// <summary>
        /// Pushes an entry that carries only a zoom factor and no objects, for undoing zoom
        /// changes.
        /// </summary>
        public void AddToUndoList(float zoomFactor)
        {
            UndoEngine.Push(zoomFactor);
        }

        /// <summary>
        /// Records a single removed object under the Deleted undo type.
        /// </summary>
        void AddDeletedObjectIntoUndoList(FloorObject floorObject)
        {
            AddToUndoList(floorObject, UnDoTypes.Deleted);
        }

        void AddDeletedObjectIntoUndoList(List<FloorObject> floorObjects)
        {
            AddToUndoList(floorObjects, UnDoTypes.Deleted);
        }

        #endregion

        #region Create/Delete

        /// <summary>
        /// Puts a deleted object back by dispatching on ObjectType to the matching Add method,
        /// always passing true as the second argument. Selection is cleared first; if that throws,
        /// the error is logged and the restore still goes ahead. Doors, windows and removed-wall
        /// markers are re-added only when they still have a ParentObject. Otherwise they are
        /// skipped without a message. Types with no case, such as PartitionWall or Equipment, are
        /// left untouched.
        /// </summary>
        internal void CreateDeletedFloorObject(FloorObject obj)
        {
            try
            {
                FloorObject parentObject;
                try
                {
                    obj.Selected = false;
                }
                catch (Exception ex)
                {
                    ex.LogThis();
                }
                switch (obj.ObjectType)
                {
                    case FloorObjectType.IrregularShape:
                        AddIrregularShape(((IrregularShape)obj), true);
                        break;
                    case FloorObjectType.Stairway:
                        AddStairway(((Stairway)obj), true);
                        break;
                    case FloorObjectType.Text:
                        AddText(((BFText)obj), true);
                        break;
                    case FloorObjectType.Line:
                        AddLine(((BFLine)obj), true);
                        break;
                    case FloorObjectType.Image:
                        AddImage(((ImageSource)obj), true);
                        break;
                    case FloorObjectType.Door:
                    // Door and Window share one branch because both are handled as AreaObjects
                    // attached to a parent.
                    case FloorObjectType.Window:
                        AreaObjects doorWindow = ((AreaObjects)obj);
                        parentObject = doorWindow.ParentObject;
                        if (parentObject != null)
                            AddDoorOrWindow(parentObject, doorWindow, true);
                        break;
                    case FloorObjectType.RemoveWall:
                        RemoveWall removeWall = ((RemoveWall)obj);
                        parentObject = removeWall.ParentObject;
                        if (parentObject != null)
                            AddRemoveWall(parentObject, removeWall, true);
                        break;
                }
            }
            catch (Exception e)
            {
                e.LogThis();
            }
        }

        /// <summary>
        /// Reverses a creation. The Contains check means an object that is no longer in
        /// FloorObjects is not deleted a second time.
        /// </summary>
        internal void DeleteCreatedFloorObject(FloorObject obj)
        {
            try
            {
                if (FloorObjects.Contains(obj))
                    obj.Delete();
            }
            catch (Exception e)
            {
                e.LogThis();
            }
        }

        /// <summary>
        /// Pairs the lists by index: floorObjects[i] is reset from copiedObjects[i], and the same
        /// walls list is used for every pair. If copiedObjects is shorter, the out-of-range access
        /// is caught and logged, and the remaining pairs are not processed.
        /// </summary>
        internal void ResetSplittedObjects(List<FloorObject> floorObjects, List<FloorObject> copiedObjects, List<Wall> walls)
        {
            try
            {
                for (int i = 0; i < floorObjects.Count; i++)
                    ResetSplittedObjects(floorObjects[i], copiedObjects[i], walls);
            }
            catch (Exception e)
            {
                e.LogThis();
            }
        }

        /// <summary>
        /// Rebuilds an object's walls after a split. Any current wall not in the kept list is
        /// deleted through FloorPlanManager. The wall list is then refilled in the order of walls,
        /// each wall taking its points from copiedObject's wall at the same position. Example:
        /// three kept walls get WallIndex 0, 1 and 2 and points from copiedObject.Walls[0..2].
        /// </summary>
        internal void ResetSplittedObjects(FloorObject obj, FloorObject copiedObject, List<Wall> walls)
        {
            try
            {
                foreach (var item in obj.Walls)
                    if (!walls.Contains(item))
                        FloorPlanManager.DeleteWall(item.UniqueId, false);
                // Clearing happens only after the deletion loop, because that loop enumerates
                // obj.Walls.
                obj.Walls.Clear();

                for (int i = 0; i < walls.Count; i++)
                {
                    // A failure on one wall, such as copiedObject having fewer walls, is logged
                    // and leaves that wall out, while the loop goes on with the rest.
                    try
                    {
                        var wall = walls[i];
                        wall.ResetWallPoints(copiedObject.Walls[i]);
                        wall.WallIndex = i;
                        obj.Walls.Add(wall);
                    }
                    catch (Exception e)
                    {
                        e.LogThis();
                    }
                }
                // Lets the object recompute its state now that its wall set has been replaced.
                obj.UpdateAfterWallsDeleted();
            }
            catch (Exception e)
            {
                e.LogThis();
            }
        }

        /// <summary>
        /// Undoes added walls on the first object of the list only. Each wall is removed from that
        /// object's list and disposed. An empty floorObjects list throws on the first access, which
        /// is logged, and nothing else happens.
        /// </summary>
        internal void RemoveAddedWall(List<FloorObject> floorObjects, List<Wall> walls)
        {
            try
            {
                FloorObject floorObject = floorObjects[0];

                foreach (var item in walls)
                {
                    try
                    {
                        floorObject.Walls.Remove(item);
                        item.Dispose();
                    }
                    catch (Exception e)
                    {
                        e.LogThis();
                    }
                }

                // Renumbers the remaining walls so their indices stay contiguous after removals
                // from the middle.
                floorObject.SetWallIndices();
            }
            catch (Exception e)
            {
                e.LogThis();
            }
        }

        /// <summary>
        /// Moves each changed point back to its earlier coordinates, pairing changedPoints[i] with
        /// previousPoints[i]. Nothing happens when floorObjects is empty. If previousPoints is
        /// shorter, each missing index is caught and logged on its own, so the earlier points are
        /// still restored.
        /// </summary>
        private void UndoPositionChanges(List<FloorObject> floorObjects, List<BFPoint> changedPoints, List<PointF> previousPoints)
        {
            try
            {
                if (floorObjects.Count > 0)
                {
                    FloorObject floorObject = floorObjects[0];
                    for (int i = 0; i < changedPoints.Count; i++)
                    {
                        try
                        {
                            BFPoint currentPoint = changedPoints[i];
                            PointF previousPoint = previousPoints[i];
                            currentPoint.X = previousPoint.X;
                            currentPoint.Y = previousPoint.Y;
                        }
                        catch (Exception e)
                        {
                            e.LogThis();
                        }
                    }
                }
            }
            catch (Exception e)
            {
                e.LogThis();
            }
        }

        #endregion

        #region PanelEditOperations

        /// <summary>
        /// Mouse position inside the header at the moment of mouse-down. It is the anchor for
        /// dragging the edit panel.
        /// </summary>
        Point PanelEditInitialClickPoint
        {
            get
            {
                return _panelEditInitialClickPoint;
            }
            set
            {
                _panelEditInitialClickPoint = value;
            }
        }        

        /// <summary>
        /// Coordinates are relative to the header, so later moves can be measured as an offset from
        /// this anchor.
        /// </summary>
        private void pnlEditHeader_MouseDown(object sender, MouseEventArgs e)
        {
            try
            {
                PanelEditInitialClickPoint = new Point(e.X, e.Y);
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }

        /// <summary>
        /// Drags the edit panel while the left button is held. The header moves with the panel, so
        /// the pointer's offset from the anchor is exactly how far to move. Example: anchor (10,5)
        /// and a move event at (14,3) shift the panel by +4 and -2. The left and top edges are
        /// clamped at 0; the right and bottom are not limited.
        /// </summary>
        private void pnlEditHeader_MouseMove(object sender, MouseEventArgs e)
        {
            try
            {
                if (e.Button == MouseButtons.Left)
                {
                    Point diff = new Point((e.X - PanelEditInitialClickPoint.X), (e.Y - PanelEditInitialClickPoint.Y));
                    pnlEdit.Left += diff.X;
                    pnlEdit.Top += diff.Y;

                    if (pnlEdit.Left < 0)
                        pnlEdit.Left = 0;
                    if (pnlEdit.Top < 0)
                        pnlEdit.Top = 0;
                }
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }
        #endregion

        #region ShowOrHide Functions

        /// <summary>
        /// Rebuilds the edit UI for the current selection. It hides the button and clears the grid,
        /// then wraps the selected object in a type-specific editable-properties object for pgEdit
        /// and sets the header text. A locked object gets no editor, so the button stays hidden.
        /// </summary>
        public void ShowOrHideEditButton()
        {
            try
            {
                HideEditButton();
                pgEdit.SelectedObject = null;
                FloorObject selectedObject = FloorPlanManager.SelectedObject;
                if (selectedObject != null)
                {
                    if (!selectedObject.Locked)
                    {
                        switch (selectedObject.ObjectType)
                        {
                            case FloorObjectType.Text:
                            case FloorObjectType.Line:
                                pgEdit.SelectedObject = selectedObject;
                                lblEditHeader.Text = selectedObject.MenuText;
                                break;
                            case FloorObjectType.Door:
                            case FloorObjectType.Window:
                                // Door and Window both cast to Door. IsWindow, not ObjectType,
                                // decides which wrapper and header text are used.
                                if (((Door)selectedObject).IsWindow)
                                {
                                    pgEdit.SelectedObject = new WindowEditableProperties(((Door)selectedObject));
                                    lblEditHeader.Text = "Window";
                                }
                                else
                                {
                                    pgEdit.SelectedObject = new DoorEditableProperties(((Door)selectedObject));
                                    lblEditHeader.Text = selectedObject.MenuText;
                                }
                                break;
                            case FloorObjectType.RemoveWall:
                                pgEdit.SelectedObject = new MissingWallEditableProperties(((RemoveWall)selectedObject));
                                lblEditHeader.Text = selectedObject.MenuText;
                                break;
                            case FloorObjectType.Stairway:
                                pgEdit.SelectedObject = new StairEditableProperties(((Stairway)selectedObject));
                                lblEditHeader.Text = selectedObject.MenuText;
                                break;
                            case FloorObjectType.IrregularShape:
                                IrregularShape irregularShape = ((IrregularShape)selectedObject);
                                lblEditHeader.Text = irregularShape.MenuText;
                                pgEdit.SelectedObject = new ShapeEditableProperties(irregularShape);
                                // When one wall of the shape is selected, the wall editor replaces
                                // the shape editor and the header shows that wall.
                                if (irregularShape.SelectedWall != null)
                                {
                                    lblEditHeader.Text = irregularShape.SelectedWall.ToString();
                                    pgEdit.SelectedObject = new WallEditableProperties(irregularShape.SelectedWall);
                                }
                                break;
                            case FloorObjectType.PartitionWall:
                                PartitionWall partitionWall = ((PartitionWall)selectedObject);
                                lblEditHeader.Text = "Partition Wall";
                                pgEdit.SelectedObject = new PartitionWallEditableProperties(partitionWall);
                                break;
                            case FloorObjectType.Equipment:
                                Equipment equipment = ((Equipment)selectedObject);
                                // Upper-casing the type makes the match case-insensitive. Types
                                // with no case, including every Other item, fall to default.
                                switch (equipment.EquipmentType.ToUpper())
                                {
                                    case "AIRMOVER":
                                        pgEdit.SelectedObject = new AirMoverEditableProperties(((AirMover)equipment));
                                        lblEditHeader.Text = equipment.EquipmentType.ToString();
                                        break;
                                    case "DEHUMIDIFIER":
                                        pgEdit.SelectedObject = new DehumidifierProperties(((Dehumidifier)equipment));
                                        lblEditHeader.Text = equipment.EquipmentType.ToString();
                                        break;
                                    case "RESCUEMAT":
                                        pgEdit.SelectedObject = new EquipmentEditableProperties(equipment);
                                        lblEditHeader.Text = equipment.EquipmentType.ToString();
                                        break;
                                    default:
                                        if (equipment is Other)
                                        {
                                            // The control's DbFactory is copied to
                                            // FloorPlannerManager.Factory before the Other editor
                                            // is built.
                                            FloorPlannerManager.Factory = this.DbFactory;
                                            Other other = (Other)equipment;
                                            pgEdit.SelectedObject = new OtherEditableProperties(other);
                                            lblEditHeader.Text = equipment.ObjectType.ToString();
                                        }
                                        else
                                        {
                                            pgEdit.SelectedObject = new EquipmentEditableProperties(equipment);
                                            lblEditHeader.Text = equipment.ObjectType.ToString();
                                        }

                                        break;
                                }
                                break;
                        }
                    }
                    // Only objects that received an editor reach here. The button appears only
                    // while DragControl is visible, and the header gets the "Edit " prefix.
                    if (pgEdit.SelectedObject != null)
                    {
                        if (DragControl.Visible)
                            ShowEditButton();
                        else
                            HideEditButton();

                        lblEditHeader.Text = "Edit " + lblEditHeader.Text;

                        // Stopped equipment shows the edit button even when DragControl is hidden.
                        if (selectedObject.ObjectType == FloorObjectType.Equipment)
                            if (((Equipment)selectedObject).Stopped)
                                ShowEditButton();
                    }
                }
            }
            catch (Exception e)
            {
                e.LogThis();
            }
            finally
            {
                // The panel is always closed after a selection change, so it reopens only through
                // the button.
                HideEditPanel();
            }
        }

        /// <summary>
        /// Places the button at DragControl's bottom-right corner. For objects with walls, room
        /// menus are shown at that point, and the button stays visible only when ShowRoomMenus
        /// returns false. Objects without walls hide all controls instead. With no selection, the
        /// null access is caught and logged.
        /// </summary>
        public void ShowEditButton()
        {
            try
            {
                pbEdit.Left = DragControl.Left + DragControl.Width;
                pbEdit.Top = DragControl.Top + DragControl.Height;

                if (FloorPlanManager.SelectedObject.Walls.Count > 0)
                {
                    pbEdit.Visible = !ShowRoomMenus(new Point(pbEdit.Left, pbEdit.Top));
                }
                else
                {
                    this.HideAllControls();
                }
            }
            catch (Exception e)
            {
                e.LogThis();
            }
        }

        /// <summary>
        /// Hides the button and the room menu together, so neither is left showing for a stale
        /// selection.
        /// </summary>
        public void HideEditButton()
        {
            try
            {
                this.pbEdit.Visible = false;
                this.HideRoomMenu();
            }
            catch (Exception e)
            {
                e.LogThis();
            }
        }

        /// <summary>
        /// Stairways and irregular shapes open the room menu, with its Hide item unchecked, instead
        /// of the panel. Other objects open pnlEdit at pbEdit's last position; hiding the button
        /// first does not change that position.
        /// </summary>
        public void ShowEditPanel()
        {
            try
            {
                this.HideEditButton();
                bool showMenu = false;
                var room = FloorPlanManager.SelectedObject;
                if (room != null)
                {
                    switch (room.ObjectType)
                    {
                        case FloorObjectType.Stairway:
                        case FloorObjectType.IrregularShape:
                            tsRoomMenu_Hide.Checked = false;
                            showMenu = true;
                            ShowRoomMenus();
                            break;
                    }
                }
                if (!showMenu)
                {
                    this.pnlEdit.Left = this.pbEdit.Left;
                    this.pnlEdit.Top = this.pbEdit.Top;
                    this.pnlEdit.Visible = true;
                }
            }
            catch (Exception e)
            {
                e.LogThis();
            }
        }

        /// <summary>
        /// Only toggles visibility; the grid's selected object is kept.
        /// </summary>
        public void HideEditPanel()
        {
            try
            {
                this.pnlEdit.Visible = false;
            }
            catch (Exception e)
            {
                e.LogThis();
            }
        }

        private void lblCloseEditPanel_Click(object sender, EventArgs e)
        {
            this.HideEditPanel();
        }

        private void pbEdit_Click(object sender, EventArgs e)
        {
            this.ShowEditPanel();
        }
        #endregion

        #region Copy Options

        /// <summary>
        /// When the pointer enters the control, its screen position is converted to client
        /// coordinates and passed to FloorPlanManager.DragCopiedObjects.
        /// </summary>
        protected override void OnMouseEnter(EventArgs e)
        {
            try
            {
                base.OnMouseEnter(e);
                var point = this.PointToClient(new Point(Control.MousePosition.X, Control.MousePosition.Y));
                FloorPlanManager.DragCopiedObjects(point);
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }

        #endregion

        #region Selected Object

        /// <summary>
        /// Passing null clears the selection, as DeleteFloorObject does.
        /// </summary>
        public void AddToSelectedObject(FloorObject floorObject)
        {
            FloorPlanManager.SelectedObject = floorObject;
        }

        #endregion

        #region Validate Floor Objects

        /// <summary>
        /// Runs three checks in order and stops at the first failure: overlap with other rooms,
        /// then overlap with drying chambers, then child points. The child check is skipped in
        /// paste mode or when there are no children, and it shows no message. When the object is
        /// invalid and undoIfNotValid is set, the last undo step is reverted.
        /// </summary>
        public bool ValidateObject(FloorObject floorObject, bool undoIfNotValid)
        {
            bool retValue = FloorPlanManager.ValidateObject(floorObject);

            if (!retValue)
                MessageBox.Show("Rooms cannot overlap each other.", "Floorplanner Message");
            else
            {
                retValue = FloorPlanManager.ValidateDryingChamber(floorObject);
                if (!retValue)
                    MessageBox.Show("Rooms and Drying Chambers cannot overlap", "Floorplanner Message");
                else if (!FloorPlanManager.IsInPasteMode && floorObject.ChildObjects.Count > 0 && !floorObject.ValidateChildPoints())
                    retValue = false;
            }
            // The non-short-circuit & gives the same result as && here, because both operands are
            // plain bools.
            if (!retValue & undoIfNotValid)
                UndoEngine.Undo();
            return retValue;
        }

        /// <summary>
        /// Checks only stairways and irregular shapes, never undoing, and returns false at the
        /// first invalid one. If an exception is logged partway, the method still returns true.
        /// </summary>
        public bool ValidateObjects(List<FloorObject> floorObjects)
        {
            try
            {
                foreach (var item in floorObjects)
                {
                    switch (item.ObjectType)
                    {
                        case FloorObjectType.Stairway:
                        case FloorObjectType.IrregularShape:
                            if (!ValidateObject(item, false))
                                return false;
                            break;
                    }
                }
            }
            catch (Exception e)
            {
                e.LogThis();
            }
            return true;
        }

        #endregion

        /// <summary>
        /// The recommendation properties forward to FloorPlanManager, so the lists are shared with
        /// it instead of being stored on the control.
        /// </summary>
        private List<Recommendation> DehuRecommedation
        {
            get { return FloorPlanManager.DehuRecommedation; }
            set { FloorPlanManager.DehuRecommedation = value; }
        }
        private List<Recommendation> DehuAvailableRecommedation
        {
            get
            {
                return FloorPlanManager.DehuAvailableRecommedation;
            }
            set
            {
                FloorPlanManager.DehuAvailableRecommedation = value;
            }
        }
        private List<Recommendation> ServerDehuRecommedation
        {
            get
            {
                return FloorPlanManager.ServerDehuRecommedation;
            }
            set
            {
                FloorPlanManager.ServerDehuRecommedation = value;
            }
        }
        private List<Recommendation> AirScrubberRecommedation
        {
            get
            {
                return FloorPlanManager.AirScrubberRecommedation;
            }
            set
            {
                FloorPlanManager.AirScrubberRecommedation = value;
            }
        }
        /// <summary>
        /// Backed by _dehu rather than an auto-property.
        /// </summary>
        public DataTable DehumidifierList
        {
            get
            {
                return _dehu;
            }
            set
            {
                _dehu = value;
            }
        }
        public List<Equipment> AllEquipmentList { get; set; }

        public List<Equipment> AllScannedEquipmentList { get; set; }
        
        public IEnumerable<string> AllEquipmentTypes { get; set; }

        public string DehuMessage { get; set; }

        public string ServerMessage { get; set; }

        public DataTable AirScrubberList { get; set; }

        public string AirScrubberMessage { get; set; }

        public bool IsRecommendationListValid { get; set; }

        public bool IsDesiccantRecommendation { get; set; }

        public bool IsSimpleRecommendation
        {
            get { return _IsSimpleRecommendation; }
            set { _IsSimpleRecommendation = value; }
        }

        public bool? IsSLASimpleRecommendation
        {
            get
            {
                return _isSLASimpleRecommendation;
            }
            set
            {
                _isSLASimpleRecommendation = value;
            }
        }

        #region Tool Strip Menu Events

        /// <summary>
        /// Opens frmEditRoom for a room through ShowWindow with false as the flag, unlike
        /// ShowEditRoomPopUp, which uses ShowDialog. Afterwards it clears the wall selection, and
        /// if any wall dimension changed it validates the room with undo on failure. Returns true
        /// for rooms and false for any other type or on a logged exception; the control is always
        /// redrawn.
        /// </summary>
        private bool ShowEditDimensionPopUp(FloorObject floorObject)
        {
            try
            {
                switch (floorObject.ObjectType)
                {
                    case FloorObjectType.Stairway:
                    case FloorObjectType.IrregularShape:
                        HideRoomMenu();
                        var frmEditRoom = new frmEditRoom();
                        frmEditRoom.CurrentFloorObject = (RoomObject)floorObject;
                        frmEditRoom.OnWallDimensionFocused += OnWallDimensionFocused;
                        frmEditRoom.ShowWindow(this , false);
                        frmEditRoom.CurrentFloorObject.ResetWallSelection();
                        if (frmEditRoom.IsWallDimensionChanged)
                            ValidateObject(floorObject, true);
                        frmEditRoom.Dispose();
                        return true;
                }
            }
            catch (Exception e)
            {
                e.LogThis();
            }
            finally
            {
                this.Refresh();
            }
            return false;
        }

        /// <summary>
        /// The room menu is hidden again only when the popup actually handled a room.
        /// </summary>
        private void tsRoomMenu_Edit_Dimension_Click(object sender, EventArgs e)
        {
            if (ShowEditDimensionPopUp(GetSelectedRoom()))
                HideRoomMenu();
        }

        /// <summary>
        /// Same flow as ShowEditDimensionPopUp, but the form opens modally with this control as
        /// owner.
        /// </summary>
        private bool ShowEditRoomPopUp(FloorObject floorObject)
        {
            try
            {
                switch (floorObject.ObjectType)
                {
                    case FloorObjectType.Stairway:
                    case FloorObjectType.IrregularShape:
                        HideRoomMenu();
                        var frmEditRoom = new frmEditRoom();
                        frmEditRoom.CurrentFloorObject = (RoomObject)floorObject;
                        frmEditRoom.OnWallDimensionFocused += OnWallDimensionFocused;
                        frmEditRoom.ShowDialog(this);
                        frmEditRoom.CurrentFloorObject.ResetWallSelection();
                        if (frmEditRoom.IsWallDimensionChanged)
                            ValidateObject(floorObject, true);
                        frmEditRoom.Dispose();
                        return true;
                }
            }
            catch (Exception e)
            {
                e.LogThis();
            }
            finally
            {
                this.Refresh();
            }
            return false;
        }

        /// <summary>
        /// Redraws the canvas each time the form focuses a wall dimension.
        /// </summary>
        private void OnWallDimensionFocused(object sender, EventArgs e)
        {
            this.Refresh();
        }
        
        /// <summary>
        /// Raises OnOtherMenuItemClicked only when it has subscribers. The room menu is hidden
        /// first, and the event carries the room and the chosen menu type.
        /// </summary>
        private void CallOnOtherMenuItemClicked(object sender, FloorObject floorObject, MoistureMenuType menuType)
        {
            try
            {
                if (OnOtherMenuItemClicked != null)
                {
                    HideRoomMenu();
                    var args = new MoistureMenuEventArgs<FloorObject>(floorObject, menuType);
                    OnOtherMenuItemClicked(sender, args);
                }
            }
            catch (Exception e)
            {
                e.LogThis();
            }
        }

        /// <summary>
        /// Deletes with all four flags set to true, then hides the controls and clears the
        /// selection. Shows a wait cursor during the work and restores it in finally. Returns false
        /// only when an exception was logged.
        /// </summary>
        private bool DeleteFloorObject(FloorObject floorObject)
        {
            try
            {
                Cursor.Current = Cursors.WaitCursor;
                DeleteFloorObject(floorObject, true, true, true, true);
                HideAllControls();
                AddToSelectedObject(null);
                return true;
            }
            catch (Exception e)
            {
                e.LogThis();
            }
            finally
            {
                Cursor.Current = Cursors.Default;
                Refresh();
            }
            return false;
        }

        /// <summary>
        /// Returns the selection only when it is a stairway or irregular shape. Any other object,
        /// or no selection, gives null, which the room-menu handlers treat as "do nothing".
        /// </summary>
        private FloorObject GetSelectedRoom()
        {
            try
            {
                FloorObject drag = FloorPlanManager.SelectedObject;

                if (drag != null)
                {
                    switch (drag.ObjectType)
                    {
                        case FloorObjectType.Stairway:
                        case FloorObjectType.IrregularShape:
                            return drag;
                    }
                }
            }
            catch (Exception e)
            {
                e.LogThis();
            }
            return null;
        }

        /// <summary>
        /// The clicked item's Tag is passed on as the equipment type string; a null Tag throws, and
        /// the error is logged.
        /// </summary>
        private void tsRoom_Equipment_Click(object sender, EventArgs e)
        {
            try
            {
                HideRoomMenu();
                ToolStripMenuItem rcMenu = (ToolStripMenuItem)sender;
                ParentControl.InvokeEquipmentClickEvent(rcMenu.Tag.ToString());
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }

        private void toolStripLabel1_Click(object sender, EventArgs e)
        {
            try
            {
                HideRoomMenu();
                ParentControl.InvokePulloutEquipment();
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }

        /// <summary>
        /// A Tag of "MM" selects MM and any other string selects WB. A null Tag throws on Equals
        /// and is logged. The event is raised only when a room is selected.
        /// </summary>
        private void tsRoomMenu_Click(object sender, EventArgs e)
        {
            try
            {
                var room = GetSelectedRoom();
                var menu = sender as ToolStripButton;
                var tag = menu.Tag as string;
                MoistureMenuType menuType = tag.Equals("MM") ? MoistureMenuType.MM : MoistureMenuType.WB;
                if (room != null)
                    CallOnOtherMenuItemClicked(sender, room, menuType);
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
            finally
            {
                HideRoomMenu();
            }
        }

        private void tsRoomMenu_Edit_Click(object sender, EventArgs e)
        {
            if (ShowEditRoomPopUp(GetSelectedRoom()))
                HideRoomMenu();
        }

        /// <summary>
        /// The copy request goes to the parent control; the menu closes in finally even when no
        /// room is selected.
        /// </summary>
        private void tsRoomMenu_Copy_Click(object sender, EventArgs e)
        {
            try
            {
                var drag = GetSelectedRoom();
                if (drag != null) ParentControl.OnCopyClicked(drag);
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
            finally
            {
                HideRoomMenu();
            }
        }

        private void tsRoomMenu_Delete_Click(object sender, EventArgs e)
        {
            try
            {
                var drag = GetSelectedRoom();
                if (drag != null)
                    DeleteFloorObject(drag);
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
            finally
            {
                HideRoomMenu();
            }
        }

        /// <summary>
        /// Toggles the lock. Locking also hides every control, because a locked object gets no
        /// editor in ShowOrHideEditButton.
        /// </summary>
        private void tsRoomMenu_Lock_Click(object sender, EventArgs e)
        {
            try
            {
                var drag = GetSelectedRoom();
                if (drag != null)
                {
                    //  false = unlocked
                    //  true =  locked
                    if (!drag.Locked)
                    {
                        HideAllControls();
                        drag.Locked = true;
                    }
                    else
                        drag.Locked = false;

                    Refresh();
                }
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
            finally
            {
                HideRoomMenu();
            }
        }

        /// <summary>
        /// Flips the angle display and redraws so the change shows at once.
        /// </summary>
        private void tsRoomMenu_ShowAngles_Click(object sender, EventArgs e)
        {
            try
            {
                var drag = GetSelectedRoom();
                if (drag != null)
                {
                    drag.DisplayAngles = !drag.DisplayAngles;
                    Refresh();
                }
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
            finally
            {
                HideRoomMenu();
            }
        }

        internal void HideAssetMenus()
        {
            this.tsctripScanEquipment.Visible = false;
        }

        /// <summary>
        /// Hides both moisture-map items and their separator together so no stray separator is
        /// left.
        /// </summary>
        public void HideMoistureMenus()
        {
            tsRoomMenu_MM.Visible = tsRoomMenu_MM_Delete.Visible = toolStripSeparator3.Visible = false;
        }

        /// <summary>
        /// The item's Tag, converted to int, selects the manager operation. The dialog receives the
        /// room's equipment, a lookup delegate, subtypes and the scanned list. On OK with a
        /// non-null list, AllEquipmentList is rebuilt from the items actually added, and the
        /// dialog's Type after closing decides between add and delete.
        /// </summary>
        private void tsRoomMenu_EquipmentManagement(object sender, EventArgs e)
        {
            try
            {
                FloorObject drag = GetSelectedRoom();
                if (drag != null)
                {
                    ToolStripItem menu = sender as ToolStripItem;
                    int eqpOp = Convert.ToInt32(menu.Tag);
                    EquipmentManagerOperation equipChoice = (EquipmentManagerOperation)eqpOp;
                    frmEquipmentManager frmEquipmentManager = new frmEquipmentManager(equipChoice, this.AllEquipmentTypes);
                    frmEquipmentManager.Equipments = GetEquipments(drag);
                    frmEquipmentManager.GetEquipment = GetEquipment;
                    frmEquipmentManager.SelectedEquipSubTypes = this.SelectedEquipSubTypes;
                    frmEquipmentManager.AllScannedEquipmentList = this.AllScannedEquipmentList;
                    frmEquipmentManager.CurrentFloorObject = drag;
                    HideRoomMenu();
                    DialogResult dialogResult = frmEquipmentManager.ShowDialog();
                    List<Equipment> equipments = frmEquipmentManager.GetEquipments();
                    if (dialogResult == DialogResult.OK && equipments != null)
                    {
                        bool hasDehu = false;
                        bool add = true;
                        AllEquipmentList = new List<Equipment>();
                        foreach (Equipment equipment in equipments)
                        {
                            switch (frmEquipmentManager.Type)
                            {
                                case EquipmentManagerOperation.ADD:
                                    // Only the first dehumidifier in the list is tried. Once one
                                    // has been seen, later ones are skipped even if the first
                                    // failed. Example: [Dehu A, AirMover B, Dehu C]: A is tried, B
                                    // is tried, C is skipped.
                                    if (equipment.EquipmentType.ToUpper().Equals("DEHUMIDIFIER"))
                                    {
                                        if (!hasDehu && AddFloorEquipment(drag, equipment))
                                        {
                                            hasDehu = true;
                                            add = true;
                                        }
                                        else
                                        {
                                            hasDehu = true;
                                            add = false;
                                        }
                                    }
                                    else
                                    {
                                        add = AddFloorEquipment(drag, equipment);
                                    }
                                    // Only successful additions are copied into the dialog's
                                    // AllEquipments and into AllEquipmentList.
                                    if (add)
                                    {
                                        frmEquipmentManager.AllEquipments.Add(equipment);
                                        AllEquipmentList.Add(equipment);
                                    }
                                    break;
                                case EquipmentManagerOperation.DELETE:
                                    DeleteFloorEquipment(drag, equipment);
                                    break;
                            }
                        }
                        // The parent is redrawn once after all items are processed, not per item.
                        ParentControl.Refresh();
                    }
                    frmEquipmentManager.Dispose();
                }
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }

        #endregion
    }
}
