/*
 * Handles the floor planner's popup-menu commands and the mouse-driven creation of floor objects.
 * Menu items carry the chosen command in Value and the target object in Tag, and OnMenuItemClick
 * dispatches on that Value to delete, rotate, straighten, split, lock or copy. Add methods build a
 * text, line, image, partition wall or irregular shape at a click point, register it in both
 * FloorObjects and the matching FloorPlanManager list, and then call Creating. An irregular shape
 * is drawn one point at a time into CurrentIrregularShape; the shape may auto-complete, and
 * CompleteIrregularShape validates it, closes it, registers it and records undo.
 */
#region Using Directives

using System;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Drawing;

using ZenveTo.Controls;
using ZenveTo.FloorPlanner.ObjectClasses;
using ZenveTo.FloorPlanner.DataUtil;

#endregion Using Directives

namespace ZenveTo.FloorPlanner
{
    public partial class FloorControl : UserControl, IParentControl, IFloorPlannerControl
    {
        #region Popup Buton Events

        /// <summary>
        /// Handler for door-type menu items: Tag is the door and Value is the new type. Refresh
        /// runs in finally, so the canvas is redrawn even when the cast or the change throws.
        /// </summary>
        private void ChangeDoorType(object sender, EventArgs e)
        {
            try
            {
                BFMenuItem<DoorType, Door> menuItem = (BFMenuItem<DoorType, Door>)sender;
                menuItem.Tag.ChangeDoorType(menuItem.Value);
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
            finally
            {
                Refresh();
            }
        }

        /// <summary>
        /// Removes the selected wall of an open irregular shape. Returns true only if a wall was
        /// removed, so callers can fall back to deleting the whole object. Closed shapes and shapes
        /// with no selected wall are left alone and give false.
        /// </summary>
        internal bool DeleteIrregularShapeWall(FloorObject obj)
        {
            try
            {
                if (obj != null && obj.ObjectType == FloorObjectType.IrregularShape)
                {
                    IrregularShape irregularShape = (IrregularShape)obj;
                    if (irregularShape.SelectedWall != null && !irregularShape.Closed)
                    {
                        irregularShape.RemoveSelectedWall();
                        HideAllControls();
                        Refresh();
                        return true;
                    }
                }
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
            return false;
        }

        internal bool DeleteIrregularShapeWall()
        {
            // Uses the manager's current selection as the target.
            return DeleteIrregularShapeWall(FloorPlanManager.SelectedObject);
        }

        /// <summary>
        /// Single dispatcher for the object popup menu. Value holds the command constant and Tag
        /// the floor object it applies to. Every branch ends in the finally block, which redraws
        /// and restores the default cursor, including the early return after a wall delete.
        /// </summary>
        private void OnMenuItemClick(object sender, EventArgs e)
        {
            try
            {
                BFMenuItem<string, FloorObject> menuItem = (BFMenuItem<string, FloorObject>)sender;

                switch (menuItem.Value)
                {
                    // Delete first tries to remove only the selected wall of an open shape. The
                    // whole object is deleted only when that fails.
                    case CON_MNU_DELETE:
                        if (DeleteIrregularShapeWall(menuItem.Tag))
                            return;
                        DeleteFloorObject(menuItem.Tag);
                        break;
                    case CON_MNU_EDIT:
                        ShowEditPopUp(menuItem.Tag, false);
                        break;
                    case CON_MNU_ROTATE90:
                    case CON_MNU_ROTATE180:
                    case CON_MNU_ROTATE270:
                        // The command value itself is parsed as the angle, so the rotate constants
                        // must hold numeric text.
                        menuItem.Tag.Rotate(Convert.ToInt32(menuItem.Value));
                        menuItem.Tag.SetControls();
                        break;
                    case CON_MNU_COPY:
                        ParentControl.OnCopyClicked(menuItem.Tag);
                        break;
                    case CON_STRAIGHT_LINE_LEFT:
                    case CON_STRAIGHT_LINE_RIGHT:
                        // The undo entry is added before the wall moves, so undo restores the
                        // pre-straightening geometry. LEFT straightens toward the external start
                        // point and RIGHT toward the external end point.
                        switch (menuItem.Tag.ObjectType)
                        {
                            case FloorObjectType.IrregularShape:
                                IrregularShape shape = (IrregularShape)menuItem.Tag;
                                if (shape.SelectedWall != null)
                                {
                                    AddToUndoList(shape, UnDoTypes.MOVING);

                                    if (menuItem.Value.Equals(CON_STRAIGHT_LINE_LEFT))
                                        shape.SelectedWall.MakeStraightToExternalStartPoint();
                                    else
                                        shape.SelectedWall.MakeStraightToExternalEndPoint();

                                    shape.SetControls();
                                    shape.AdjustChildToParent();
                                    shape.AfterEdit(true);
                                }
                                break;
                            case FloorObjectType.PartitionWall:

                                // A partition wall is straightened through its first wall only. An
                                // empty Walls list does nothing.
                                PartitionWall wall = (PartitionWall)menuItem.Tag;
                                if (wall.Walls.Count > 0)
                                {
                                    AddToUndoList(wall, UnDoTypes.MOVING);
                                    Wall temp = wall.Walls[0];

                                    if (menuItem.Value.Equals(CON_STRAIGHT_LINE_LEFT))
                                        temp.MakeStraightToExternalStartPoint();
                                    else
                                        temp.MakeStraightToExternalEndPoint();

                                    wall.SetControls();
                                    wall.AfterEdit(true);
                                }
                                break;
                        }
                        break;
                    case CON_MNU_DELETE_MOISTURE_MAPPING:
                        // No is the default button, so pressing Enter keeps the data. On Yes, the
                        // moisture mapping data is deactivated by the object's UniqueId.
                        if (MessageBox.Show(
                                "Do you want to delete all moisture mapping related informations of "
                                + menuItem.Tag.MenuText + "?",
                                FloorPlannerConstants.MessageBoxCaption,
                                MessageBoxButtons.YesNo,
                                MessageBoxIcon.Question,
                                MessageBoxDefaultButton.Button2
                            ) == DialogResult.Yes)
                        {
                            FloorPlanManager.DataUtil.DeActivateMoistureMappingData(menuItem.Tag.UniqueId);
                        }
                        break;
                    // Removing the shape and adding it again moves it to the end of
                    // IrregularShapes. Code that walks that list in order, such as
                    // AddPartitionWall's hit test, then reaches this shape after the others. The
                    // cast throws for other object types, and that exception is caught and logged
                    // locally.
                    case CON_MNU_SEND_TO_BACK:
                        try
                        {
                            IrregularShape temp = (IrregularShape)menuItem.Tag;
                            FloorPlanManager.IrregularShapes.Remove(temp);
                            FloorPlanManager.IrregularShapes.Add(temp);
                            HideAllControls();
                            AddToSelectedObject(null);
                        }
                        catch (Exception ex)
                        {
                            ex.LogThis();
                        }

                        break;
                    // Locking first hides the object's controls. Unlocking does not show them
                    // again.
                    case CON_MNU_LOCK:
                        HideAllControls();
                        menuItem.Tag.Locked = true;
                        break;
                    case CON_MNU_UNLOCK:
                        menuItem.Tag.Locked = false;
                        break;
                    // Splitting needs a closed shape with a selected wall, which is the opposite
                    // of wall deletion, which needs an open shape. Undo is recorded before the
                    // split.
                    case CON_MNU_SPLITWALL:
                        try
                        {
                            switch (menuItem.Tag.ObjectType)
                            {
                                case FloorObjectType.IrregularShape:
                                    IrregularShape shape = (IrregularShape)menuItem.Tag;
                                    if (shape.Closed && shape.SelectedWall != null)
                                    {
                                        AddToUndoList(shape, UnDoTypes.SPLIT);
                                        shape.SplitWall(shape.SelectedWall);
                                    }
                                    break;
                            }
                        }
                        catch (Exception ex)
                        {
                            ex.LogThis();
                        }
                        finally
                        {
                            HideAllControls();
                        }
                        break;
                    // Toggles the pointer only on line objects. Other types are ignored.
                    case CON_MNU_POINTER:
                        switch (menuItem.Tag.ObjectType)
                        {
                            case FloorObjectType.Line:
                                BFLine line = (BFLine)menuItem.Tag;
                                line.ShowPointer = !line.ShowPointer;
                                line.AfterEdit(false);
                                break;
                        }
                        break;
                    case CON_MNU_SHOWANGLES:
                        menuItem.Tag.DisplayAngles = !menuItem.Tag.DisplayAngles;
                        break;
                    // Passes false so that, when a single wall is selected, it is straightened
                    // toward its start point.
                    case CON_STRAIGHT_ALL_WALLS:
                        StarightWalls(menuItem.Tag, false);
                        break;
                    case CON_MNU_STOP:
                        switch (menuItem.Tag.ObjectType)
                        {
                            case FloorObjectType.Equipment:
                                Equipment equip = (Equipment)menuItem.Tag;
                                // Stores the stop time as text in the current culture's default
                                // DateTime format.
                                equip.StoppedAt = DateTime.Now.ToString();
                                break;
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
            finally
            {
                Refresh();
                Cursor.Current = Cursors.Default;
            }
        }

        /// <summary>
        /// The whole delete runs only when OnDeletingAll has a subscriber, and a handler can veto
        /// it by setting Cancel. If the dummy object has children, those children are deleted.
        /// Otherwise a CON_FLOOR menu value clears the entire floor.
        /// </summary>
        private void DeleteAllObjects(object sender, EventArgs e)
        {
            try
            {
                if (OnDeletingAll != null)
                {
                    var fpE =
                        new FloorPlannerEventArgs<List<FloorObject>>(FloorPlanManager.DummyObject.ChildObjects);
                    OnDeletingAll(this, fpE);
                    if (!fpE.Cancel &&
                        FloorPlanManager.DummyObject != null &&
                        FloorPlanManager.DummyObject.ChildObjects.Count > 0)
                        DeleteFloorObjects(FloorPlanManager.DummyObject.ChildObjects, true, true, true);
                    else if (!fpE.Cancel)
                    {
                        // The wait cursor is reset in finally whether or not RemoveAll succeeds.
                        Cursor.Current = Cursors.WaitCursor;
                        BFMenuItem<string, object> menuItem = (BFMenuItem<string, object>)sender;
                        switch (menuItem.Value)
                        {
                            case CON_FLOOR:
                                RemoveAll(true);
                                break;
                        }
                        Refresh();
                    }
                }
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
            finally
            {
                Cursor.Current = Cursors.Default;
            }
        }

        /// <summary>
        /// CON_FLOOR copies every object on the floor, and CON_DUMMYOBJECT copies only the dummy
        /// object's children. Copy-paste state is refreshed afterwards with no specific object.
        /// </summary>
        private void CopyAllObjects(object sender, EventArgs e)
        {
            try
            {
                BFMenuItem<string, object> menuItem = (BFMenuItem<string, object>)sender;
                switch (menuItem.Value)
                {
                    case CON_FLOOR:
                        FloorPlanManager.Copy(FloorObjects);
                        break;
                    case CON_DUMMYOBJECT:
                        FloorPlanManager.Copy(FloorPlanManager.DummyObject.ChildObjects);
                        break;
                }
                ParentControl.EnabledDisabledCopyPaste(null);
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }

        private void Paste(object sender, EventArgs e)
        {
            try
            {
                // Pasting is delegated to the parent control.
                ParentControl.OnPasteClicked();
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }

        #endregion Popup Buton Events

        #region Edit Popup

        /// <summary>
        /// Raises OnBeforePopupOpen so subscribers can cancel, then opens the editor that matches
        /// the object type. AfterClosing runs in every case, even when the popup was cancelled or
        /// threw. The result is false on every path.
        /// </summary>
        private bool ShowEditPopUp(FloorObject floorObject, bool isCreating)
        {
            try
            {
                FloorPlannerEventArgs<FloorObject> fpE = new FloorPlannerEventArgs<FloorObject>(floorObject);
                if (OnBeforePopupOpen != null)
                    OnBeforePopupOpen(floorObject, fpE);

                if (!fpE.Cancel)
                {
                    switch (floorObject.ObjectType)
                    {
                        case FloorObjectType.Equipment:
                            Equipment equipment = (Equipment)floorObject;
                            // Equipment types are compared case-insensitively through ToUpper. A
                            // dehumidifier is saved only when its popup returns true, and any
                            // other equipment falls back to the generic property window.
                            switch (equipment.EquipmentType.ToUpper())
                            {
                                case "DEHUMIDIFIER":
                                    if (ShowDehumidifirePopUp(equipment))
                                        equipment.Save(true);
                                    break;
                                default:
                                    ParentControl.ShowPropertyWindow(floorObject);
                                    break;
                            }
                            break;
                        case FloorObjectType.Room:
                        // Rooms and irregular shapes share the same edit popup.
                        case FloorObjectType.IrregularShape:
                            ShowEditRoomPopUp(floorObject);
                            break;
                        case FloorObjectType.DryingChamber:
                            ShowDryingChamberPopUp(floorObject);
                            break;
                        default:
                            ParentControl.ShowPropertyWindow(floorObject);
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }

            AfterClosing(floorObject, true);

            return false;
        }

        #endregion Edit Popup

        #region Events

        protected override void OnDoubleClick(EventArgs e)
        {
            try
            {
                // Double-clicking opens the editor for the current selection, except for partition
                // walls.
                if (FloorPlanManager.SelectedObject != null &&
                    FloorPlanManager.SelectedObject.ObjectType != FloorObjectType.PartitionWall)
                    ShowEditPopUp(FloorPlanManager.SelectedObject, false);
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }

        /// <summary>
        /// A partition wall is only placed while the wall tool is active. It goes into the first
        /// irregular shape in list order that contains the click, and a click outside every shape
        /// returns false.
        /// </summary>
        private bool AddPartitionWall(Point p)
        {
            try
            {
                switch (SelectedIndex)
                {
                    case FloorPlannerConstants.ToolBarImageIndexes.SelectedWall:
                        foreach (IrregularShape shape in FloorPlanManager.IrregularShapes)
                            if (shape.IsPointInsideTheArea(p))
                                return AddPartitionWall(shape, p);
                        break;
                }
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }

            return false;
        }

        /// <summary>
        /// Builds a new partition wall inside parentObject with its index taken from the per-parent
        /// counter. The wall starts at the click point and runs horizontally to the right. Any
        /// exception gives false without being logged.
        /// </summary>
        private bool AddPartitionWall(FloorObject parentObject, Point p)
        {
            try
            {
                PartitionWall obj = new PartitionWall(parentObject, ZoomFactor)
                {
                    Index = FloorPlanManager.DataUtil.GetPartitionWallCounter(parentObject.UniqueId)
                };
                PointF firstPoint = new PointF(p.X, p.Y);
                // The wall length is a dimension of 4 converted to pixels at the current zoom, so
                // the second point shares the first point's Y.
                var dimension = new FloorObjectDimension(ZoomFactor)
                {
                    Dimension = 4
                };
                PointF secondPoint = new PointF(firstPoint.X + dimension.Pixel, firstPoint.Y);
                obj.CreateWalls(firstPoint.X, firstPoint.Y, secondPoint.X, secondPoint.Y);

                // The wall is registered with its parent, the control's object list and the
                // manager's partition-wall list, so all three stay in step.
                parentObject.AddObject(obj);

                FloorObjects.Add(obj);
                FloorPlanManager.PartitionWalls.Add(obj);

                obj.ParentControl = this;
                ParentControl.ChangeToolBarImages(SelectedIndex);

                Creating(obj, true);

                Refresh();

                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Only acts while the text tool is selected. If the manager holds a pending text object,
        /// that object is placed instead of a new "add text" object. The pending reference is
        /// cleared either way.
        /// </summary>
        private bool AddText(Point p)
        {
            try
            {
                if (SelectedIndex == FloorPlannerConstants.ToolBarImageIndexes.SelectedText)
                {
                    BFText text = new BFText(p.X, p.Y, "add text", ZoomFactor);

                    if (FloorPlanManager.CurrentSelectedObject != null &&
                        FloorPlanManager.CurrentSelectedObject.ObjectType == FloorObjectType.Text)
                        text = (BFText)FloorPlanManager.CurrentSelectedObject;

                    FloorPlanManager.CurrentSelectedObject = null;
                    text.Closed = true;

                    // Passes false so Creating is called only once, by the line below with true.
                    AddText(text, false);

                    ParentControl.ChangeToolBarImages(SelectedIndex);

                    AddToSelectedObject(text);

                    Creating(text, true);

                    Refresh();

                    return true;
                }

                return false;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Attaches the text to this control and registers it in both lists. createThenAdd also
        /// raises Creating, with false.
        /// </summary>
        public void AddText(BFText text, bool createThenAdd)
        {
            try
            {
                text.ParentControl = this;
                FloorPlanManager.Texts.Add(text);
                FloorObjects.Add(text);
                if (createThenAdd)
                    Creating(text, false);
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }

        private bool AddImage(Point p)
        {
            try
            {
                // Creates an image at the click point with no bitmap set. tstripWaterSource_Click
                // uses this at a selected object's center.
                ImageSource image = new ImageSource(p.X, p.Y, ZoomFactor);
                AddImage(image, false);
                Creating(image, true);

                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Registers an image with a given bitmap as an open object. Unlike AddImage(Point), it
        /// does not call Creating.
        /// </summary>
        private bool AddImage(Image img, Point p)
        {
            ImageSource image = new ImageSource(p.X, p.Y, ZoomFactor)
            {
                BackgroundImage = img,
                Closed = false
            };

            AddImage(image, false);

            return true;
        }

        /// <summary>
        /// Attaches the image and registers it in both the manager's image list and FloorObjects.
        /// </summary>
        private void AddImage(ImageSource image, bool createThenAdd)
        {
            try
            {
                image.ParentControl = this;
                FloorPlanManager.Images.Add(image);
                FloorObjects.Add(image);
                if (createThenAdd)
                    Creating(image, false);
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }

        /// <summary>
        /// Only acts while the line tool is selected. The default line runs horizontally from the
        /// click point, 12 dimension units long converted to pixels at the current zoom. A pending
        /// line object replaces that default.
        /// </summary>
        private bool AddLine(Point p)
        {
            try
            {
                if (SelectedIndex == FloorPlannerConstants.ToolBarImageIndexes.SelectedLine)
                {
                    var dimension = new FloorObjectDimension(12, ZoomFactor);
                    BFLine line = new BFLine(p.X, p.Y, p.X + dimension.Pixel, p.Y, ZoomFactor);

                    if (FloorPlanManager.CurrentSelectedObject != null &&
                        FloorPlanManager.CurrentSelectedObject.ObjectType == FloorObjectType.Line)
                        line = (BFLine)FloorPlanManager.CurrentSelectedObject;

                    FloorPlanManager.CurrentSelectedObject = null;
                    line.Closed = true;

                    AddLine(line, false);
                    ParentControl.ChangeToolBarImages(SelectedIndex);
                    Creating(line, true);
                    // After creation the new line becomes the selection and OnSelected is raised,
                    // so it is ready to edit right away.
                    FloorPlanManager.SelectLine(line);
                    OnSelected();

                    Refresh();

                    return true;
                }

                return false;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Registers the line in FloorObjects and the manager's line list. With createThenAdd it
        /// also calls Creating(line, false).
        /// </summary>
        private void AddLine(BFLine line, bool createThenAdd)
        {
            try
            {
                line.ParentControl = this;
                FloorObjects.Add(line);
                FloorPlanManager.Lines.Add(line);

                if (createThenAdd)
                    Creating(line, false);
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }

        /// <summary>
        /// Used by the irregular-shape tool. A click with a selected wall selects the shape instead
        /// of adding a point. Without a current shape nothing is added, yet the method still
        /// returns true, so any click with this tool counts as handled.
        /// </summary>
        private bool AddIrregularShapeWalls(Point p)
        {
            try
            {
                if (SelectedIndex == FloorPlannerConstants.ToolBarImageIndexes.SelectedIrregularShape)
                {
                    var shape = CurrentIrregularShape;
                    if (shape != null)
                    {
                        if (shape.SelectedWall == null)
                        {
                            var prevWallCount = shape.Walls.Count;
                            AddShapePoint(shape, p);

                            // NEW_WALL undo is recorded only if the click added exactly one wall
                            // and left the shape open. If auto-complete closed the shape, undo was
                            // already recorded as a creation.
                            if (shape.Closed == false && shape.Walls.Count.Equals(prevWallCount + 1))
                            {
                                AddToUndoList(shape, UnDoTypes.NEW_WALL);
                            }
                        }
                        else
                            AddToSelectedObject(shape);
                    }

                    Refresh();

                    return true;
                }

                return false;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Adds one vertex to the shape. SetNearestWallPoint may move the point through ref and
        /// returns a wall, which is stored as the first or last wall's intersecting wall.
        /// Auto-complete is tried only for later points that hit such a wall.
        /// </summary>
        private void AddShapePoint(IrregularShape shape, PointF p)
        {
            var wallCount = shape.Walls.Count;
            var isFirst = wallCount.Equals(0);
            PointF newPoint = new PointF(p.X, p.Y);
            Wall wall = SetNearestWallPoint(ref newPoint);
            shape.AddWallPoint(newPoint);

            if (isFirst)
                shape.FirstWall.IntersectingWall = wall;
            else if (!shape.Closed && wall != null && shape.Walls.Count > 0)
            {
                shape.LastWall.IntersectingWall = wall;
                AutoCompleteShape(shape);
            }
        }

        /// <summary>
        /// Tries to close the shape automatically against surrounding shapes and stairways. Each
        /// dialog is shown only when every condition before it holds, because &amp;&amp;
        /// short-circuits. Returns true only when the shape was completed.
        /// </summary>
        private bool AutoCompleteShape(IrregularShape shape)
        {
            AutoCompleteUtil util = null;
            try
            {
                var prevWallCount = shape.Walls.Count;
                var isAutoCompleted = false;
                util =
                    new AutoCompleteUtil(shape, FloorPlanManager.IrregularShapes, FloorPlanManager.Stairways);
                if (util.CanAutoComplete)
                {
                    // Direct path: no points inside, matching intersecting walls, more than one
                    // wall, the first wall outside the area, and the user agrees. The shape is
                    // then closed without any generated points.
                    if (util.PointsInside.Count.Equals(0) && util.IsIntersectingWallsAreEquals &&
                        prevWallCount > 1 && util.IsFirstWallPointsOutsideTheArea &&
                        MessageBox.Show("This will auto-complete the shape. Do you want to continue?",
                            FloorPlannerConstants.MessageBoxCaption, MessageBoxButtons.YesNo) == DialogResult.Yes)
                        isAutoCompleted = true;

                    if (!isAutoCompleted)
                    {
                        // A single wall whose two ends meet the same wall is never auto-completed.
                        if (prevWallCount.Equals(1) && util.IsIntersectingWallsAreEquals)
                            return false;

                        if (util.CreateAutoCompletePoints() &&
                            util.PointsList.Count > 0 &&
                            MessageBox.Show("This will auto-complete the shape. Do you want to continue?",
                                FloorPlannerConstants.MessageBoxCaption, MessageBoxButtons.YesNo) == DialogResult.Yes)
                        {
                            isAutoCompleted = true;
                            // prevWallCount is reset here so the alignment loop below covers the
                            // generated walls. GrahamPoint.IsCrossCheck stays on while they are
                            // added and is cleared in finally.
                            prevWallCount = shape.Walls.Count;
                            GrahamPoint.IsCrossCheck = true;
                            foreach (BFPoint point in util.PointsList)
                                shape.AddWall(point.DrawingPoint);
                        }
                    }

                    if (isAutoCompleted)
                    {
                        CompleteIrregularShape(true);

                        #region Align New Walls

                        try
                        {
                            // Aligns only walls added after prevWallCount. For example, with 3
                            // walls before completion, walls from index 3 to the end are aligned
                            // and earlier walls keep their positions.
                            for (; prevWallCount < shape.Walls.Count; prevWallCount++)
                            {
                                Wall wall = shape.Walls[prevWallCount];
                                shape.AlignWithOtherObjects(wall, false);
                            }

                            shape.RemoveInvalidWalls();
                        }
                        catch (Exception ex)
                        {
                            ex.LogThis();
                        }

                        #endregion Align New Walls

                        // The shape's undo references are cleared before a single CREATION entry
                        // is recorded for the finished shape.
                        UndoEngine.ClearReferences(shape);
                        AddToUndoList(shape, UnDoTypes.CREATION);
                        return true;
                    }
                }

            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
            finally
            {
                // The utility is disposed and the cross-check flag reset even when completion
                // throws or returns early.
                if (util != null)
                    util.Dispose();
                GrahamPoint.IsCrossCheck = false;
            }

            return false;
        }

        /// <summary>
        /// Attaches the shape to this control, registers it in both lists and gives it the database
        /// factory. With createThenAdd it also calls Creating(shape, false).
        /// </summary>
        public void AddIrregularShape(IrregularShape shape, bool createThenAdd)
        {
            try
            {
                shape.ParentControl = this;
                FloorPlanManager.IrregularShapes.Add(shape);
                FloorObjects.Add(shape);
                shape.DBFactory = DbFactory;

                if (createThenAdd)
                    Creating(shape, false);
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }

        /// <summary>
        /// Starts drawing a new open shape unless one is already in progress. The shape is not yet
        /// added to any list.
        /// </summary>
        internal void AddIrregularShape()
        {
            try
            {
                var shape = CurrentIrregularShape;
                if (shape == null)
                {
                    var obj = new IrregularShape(ZoomFactor)
                    {
                        Closed = false,
                        ParentControl = this
                    };

                    CurrentIrregularShape = obj;
                }
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }

        /// <summary>
        /// Ends drawing of the current open shape. CurrentIrregularShape is cleared first, so
        /// drawing mode ends even if completion or validation fails.
        /// </summary>
        public void CompleteIrregularShape(bool isAddLastWall)
        {
            try
            {
                bool isComplete = true;
                var shape = CurrentIrregularShape;
                if (shape != null && shape.Closed.Equals(false))
                {
                    CurrentIrregularShape = null;
                    UndoEngine.ClearReferences(shape);

                    if (shape.CompleteShape(isAddLastWall))
                    {
                        // A valid shape is closed, registered, aligned, recorded for undo and
                        // announced through OnCreating. An invalid one stays unregistered and is
                        // kept as CurrentSelectedObject.
                        if (ValidateObject(shape, false))
                        {
                            shape.Closed = true;
                            AddIrregularShape(shape, true);
                            shape.AlignWithOtherObjects();
                            AddToUndoList(shape, UnDoTypes.CREATION);
                            if (OnCreating != null)
                                OnCreating(this, new FloorPlannerEventArgs<FloorObject>(shape));
                        }
                        else
                        {
                            isComplete = false;
                            FloorPlanManager.CurrentSelectedObject = shape;
                        }
                    }
                }

                // The toolbar and menu reset runs even when there was no open shape. After a
                // failed validation the toolbar is switched to image index 2.
                ResetToolBar(1);
                ParentControl.DisplayMenu(true);
                if (!isComplete)
                    ParentControl.ChangeToolBarImages(2);

                ParentControl.ResetUndoButton();
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
            finally
            {
                // Hides controls and redraws whether completion succeeded or threw.
                HideAllControls();
                Refresh();
            }
        }

        /// <summary>
        /// Calls ChangeToolBarImages only when the given index is the selected one. Other
        /// selections are left unchanged.
        /// </summary>
        private void ResetToolBar(int toolBarIndex)
        {
            try
            {
                if (SelectedIndex == toolBarIndex)
                    ParentControl.ChangeToolBarImages(SelectedIndex);
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }

        #endregion Events
    }
}
