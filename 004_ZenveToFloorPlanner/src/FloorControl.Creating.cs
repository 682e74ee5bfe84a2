using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using ZenveTo.Common.Utils;
using ZenveTo.FloorPlanner.DataUtil;
using ZenveTo.FloorPlanner.ObjectClasses;
using FP = ZenveTo.FloorPlanner.DataUtil.FloorPlannerConstants;

namespace ZenveTo.FloorPlanner
{
    /// <summary>
    /// The members that the other parts of FloorControl call: adding the objects of the toolbar's tools,
    /// saving what is created, pasting, undo and the loading of a level.
    /// </summary>
    public partial class FloorControl
    {
        #region Loading

        /// <summary>
        /// Loads the objects of a level (its id is the floor id of the objects) and draws them.
        /// </summary>
        public void Create(string levelId)
        {
            try
            {
                IsFloorLoading = true;
                HideAllControls();
                CurrentIrregularShape = null;
                FloorPlanManager.Create(levelId);
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
            finally
            {
                IsFloorLoading = false;
                Refresh();
            }
        }

        /// <summary>
        /// Marks the floor as changed, so that the next paint draws the objects again.
        /// </summary>
        public override void Refresh()
        {
            IsChanged = true;
            base.Refresh();
        }

        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing)
                {
                    DisposeEvents();
                    if (components != null)
                        components.Dispose();
                    if (_floorPlanManager != null)
                        _floorPlanManager.Dispose();
                }
                IsDisposed = true;
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
            base.Dispose(disposing);
        }

        #endregion

        #region Controls

        /// <summary>
        /// Hides the drag and resize handles, the edit button, the edit panel and the room menu.
        /// </summary>
        public void HideAllControls()
        {
            try
            {
                DragControl.Visible = false;
                ResizeLeft.Visible = false;
                ResizeTop.Visible = false;
                ResizeRight.Visible = false;
                ResizeBottom.Visible = false;
                HideEditButton();
                HideEditPanel();
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }

        /// <summary>
        /// Shows the object in the edit panel's header; with no object the panel is emptied and hidden.
        /// </summary>
        private void ShowObjectProperty(FloorObject floorObject)
        {
            try
            {
                if (floorObject == null)
                {
                    pgEdit.SelectedObject = null;
                    HideEditButton();
                    HideEditPanel();
                }
                else
                    lblEditHeader.Text = floorObject.MenuText;
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }

        #endregion

        #region Creating

        /// <summary>
        /// Stores a new (or restored) object on the current floor. With isCallEvent the host is asked
        /// first (OnBeforeCreating, which may cancel) and told afterwards (OnCreating).
        /// </summary>
        public void Creating(FloorObject floorObject, bool isCallEvent)
        {
            try
            {
                FloorPlannerEventArgs<FloorObject> e = new FloorPlannerEventArgs<FloorObject>(floorObject);
                if (isCallEvent && OnBeforeCreating != null)
                    OnBeforeCreating(this, e);

                if (e.Cancel)
                {
                    FloorPlanManager.Remove(floorObject, false);
                    return;
                }

                floorObject.DBFactory = DbFactory;
                FloorPlanManager.SaveObject(floorObject, true);

                if (isCallEvent && OnCreating != null)
                    OnCreating(this, e);
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }

        /// <summary>
        /// A room saved on the floor (renamed, resized, walls changed): tells the host what was edited (OnEditing).
        /// </summary>
        void IParentControl.OnSaved(FloorObject floorObject)
        {
            if (floorObject.ObjectType == FloorObjectType.IrregularShape && floorObject.Active && OnEditing != null)
                OnEditing(this, new FloorPlannerEventArgs<FloorObject>(floorObject));
        }

        /// <summary>
        /// A room that came onto the floor without the room tools (pasted, or back by undo): tells the host (OnCreating).
        /// </summary>
        private void RoomCreated(FloorObject floorObject)
        {
            if (floorObject.ObjectType == FloorObjectType.IrregularShape && OnCreating != null)
                OnCreating(this, new FloorPlannerEventArgs<FloorObject>(floorObject));
        }

        /// <summary>
        /// After an edit dialog: tells the host and saves what the dialog changed (a room saved tells the host through OnSaved).
        /// </summary>
        private void AfterClosing(FloorObject floorObject, bool isCallEvent)
        {
            try
            {
                HideAllControls();
                if (isCallEvent && OnAfterPopupClose != null)
                    OnAfterPopupClose(floorObject, new FloorPlannerEventArgs<FloorObject>(floorObject));
                floorObject.SaveDirty(true);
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
        /// A rectangular room (or a saved shape) from the template of the room tool, placed where it was clicked.
        /// </summary>
        private bool AddRoom(Point p)
        {
            try
            {
                IrregularShape shape = FloorPlanManager.CurrentSelectedObject as IrregularShape;
                if (SelectedIndex != FP.ToolBarImageIndexes.SelectedRoom || shape == null)
                    return false;

                FloorPlanManager.DragCurrentSelectedObject(p);
                shape.Closed = true;
                if (!ValidateObject(shape, false))
                {
                    shape.Closed = false;
                    return true;
                }

                FloorPlanManager.CurrentSelectedObject = null;
                DryingChamber chamber = shape as DryingChamber;
                if (chamber != null)
                    AddDryingChamber(chamber, false);
                else
                    AddIrregularShape(shape, false);
                Creating(shape, true);
                AddToUndoList(shape, UnDoTypes.CREATION);
                ParentControl.ChangeToolBarImages(SelectedIndex);
                Refresh();
                return true;
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
            return false;
        }

        /// <summary>
        /// A stairway from the template of the stair tool, placed where it was clicked.
        /// </summary>
        private bool AddStairway(Point p)
        {
            try
            {
                Stairway stairway = FloorPlanManager.CurrentSelectedObject as Stairway;
                if (SelectedIndex != FP.ToolBarImageIndexes.SelectedStairway || stairway == null)
                    return false;

                FloorPlanManager.DragCurrentSelectedObject(p);
                stairway.Closed = true;
                if (!ValidateObject(stairway, false))
                {
                    stairway.Closed = false;
                    return true;
                }

                FloorPlanManager.CurrentSelectedObject = null;
                AddStairway(stairway, false);
                Creating(stairway, true);
                AddToUndoList(stairway, UnDoTypes.CREATION);
                ParentControl.ChangeToolBarImages(SelectedIndex);
                Refresh();
                return true;
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
            return false;
        }

        public void AddStairway(Stairway stairway, bool createThenAdd)
        {
            try
            {
                stairway.ParentControl = this;
                FloorPlanManager.Stairways.Add(stairway);
                FloorObjects.Add(stairway);
                stairway.DBFactory = DbFactory;
                if (createThenAdd)
                    Creating(stairway, false);
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }

        /// <summary>
        /// The wall of a room that passes through a point, or null.
        /// </summary>
        private Wall GetWallAt(PointF p)
        {
            foreach (IrregularShape shape in FloorPlanManager.IrregularShapes)
                foreach (Wall wall in shape.Walls)
                    if (wall.Select(p))
                        return wall;
            return null;
        }

        /// <summary>
        /// Moves a point onto the nearest wall of another room when it lies on one, and returns that wall.
        /// </summary>
        private Wall SetNearestWallPoint(ref PointF p)
        {
            Wall wall = GetWallAt(p);
            if (wall != null)
                p = wall.GetPoint(p);
            return wall;
        }

        /// <summary>
        /// A door (door tool) or a window (window tool) on the room wall that was clicked, 3 feet wide.
        /// </summary>
        private bool AddDoorOrWindow(Point p)
        {
            try
            {
                bool isWindow = SelectedIndex == FP.ToolBarImageIndexes.SelectedWindow;
                if (!isWindow && SelectedIndex != FP.ToolBarImageIndexes.SelectedDoor)
                    return false;

                Wall wall = GetWallAt(p);
                if (wall == null)
                    return false;

                Door door = new Door(wall.WallIndex, ZoomFactor);
                door.IsWindow = isWindow;
                wall.ParentObject.AddObject(door);
                PointF start = wall.GetPoint(p);
                door.CreateWalls(start.X, start.Y, 3f, 3f);
                door.AdjustToParent();
                door.Closed = true;
                AddDoorOrWindow(wall.ParentObject, door, false);
                Creating(door, true);
                AddToUndoList(door, UnDoTypes.CREATION);
                ParentControl.ChangeToolBarImages(SelectedIndex);
                Refresh();
                return true;
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
            return false;
        }

        public void AddDoorOrWindow(FloorObject parentObject, AreaObjects doorWindow, bool createThenAdd)
        {
            try
            {
                if (!parentObject.ChildObjects.Contains(doorWindow))
                    parentObject.AddObject(doorWindow);
                doorWindow.ParentControl = this;
                FloorPlanManager.Doors.Add((Door)doorWindow);
                FloorObjects.Add(doorWindow);
                if (createThenAdd)
                    Creating(doorWindow, false);
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }

        /// <summary>
        /// An opening (missing wall) of 3 feet in the room wall that was clicked.
        /// </summary>
        private bool AddRemoveWall(Point p)
        {
            try
            {
                if (SelectedIndex != FP.ToolBarImageIndexes.SelectedRemoveWall)
                    return false;

                Wall wall = GetWallAt(p);
                if (wall == null)
                    return false;

                RemoveWall removeWall = new RemoveWall(wall.WallIndex, ZoomFactor);
                wall.ParentObject.AddObject(removeWall);
                PointF start = wall.GetPoint(p);
                PointF end = wall.GetPoint(new PointF(start.X + new FloorObjectDimension(3f, ZoomFactor).Pixel, start.Y + new FloorObjectDimension(3f, ZoomFactor).Pixel));
                removeWall.CreateWalls(start.X, start.Y, end.X, end.Y);
                removeWall.Closed = true;
                AddRemoveWall(wall.ParentObject, removeWall, false);
                Creating(removeWall, true);
                AddToUndoList(removeWall, UnDoTypes.CREATION);
                ParentControl.ChangeToolBarImages(SelectedIndex);
                Refresh();
                return true;
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
            return false;
        }

        public void AddRemoveWall(FloorObject parentObject, RemoveWall removeWall, bool createThenAdd)
        {
            try
            {
                if (!parentObject.ChildObjects.Contains(removeWall))
                    parentObject.AddObject(removeWall);
                removeWall.ParentControl = this;
                FloorPlanManager.MissingWalls.Add(removeWall);
                FloorObjects.Add(removeWall);
                if (createThenAdd)
                    Creating(removeWall, false);
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }

        /// <summary>
        /// The offset tool: a click on a room wall selects the wall, and the room shows its offset (square bracket) handle on it.
        /// </summary>
        private bool AddOffset(Point p)
        {
            if (SelectedIndex != FP.ToolBarImageIndexes.SelectedOffset || GetWallAt(p) == null)
                return false;
            if (FloorPlanManager.SelectObject(p))
                OnSelected();
            ParentControl.ChangeToolBarImages(SelectedIndex);
            return true;
        }

        /// <summary>
        /// Equipment from the template of an equipment tool, placed in the room that was clicked.
        /// </summary>
        private bool AddEquipment(Point p)
        {
            try
            {
                Equipment equipment = FloorPlanManager.CurrentSelectedObject as Equipment;
                if (equipment == null)
                    return false;

                foreach (IrregularShape shape in FloorPlanManager.IrregularShapes)
                {
                    if (shape.IsPointInsideTheArea(p))
                    {
                        FloorPlanManager.CurrentSelectedObject = null;
                        bool added = AddEquipment(equipment, shape, p);
                        ParentControl.ChangeToolBarImages(SelectedIndex);
                        return added;
                    }
                }
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
            return false;
        }

        /// <summary>
        /// Puts equipment into a room at a point (the room's centre when the point is outside it) and stores it.
        /// </summary>
        private bool AddEquipment(Equipment equipment, FloorObject parentObject, Point p)
        {
            try
            {
                PointF location = p;
                IrregularShape shape = parentObject as IrregularShape;
                if (shape != null && !shape.IsPointInsideTheArea(p))
                    location = parentObject.CenterPoint;

                equipment.ZoomFactor = ZoomFactor;
                if (equipment.Walls.Count == 0)
                    equipment.CreateWalls(location.X, location.Y, 12f, 12f);
                else
                {
                    equipment.CalculateMinAndMaxPoints(false);
                    equipment.Drag(new PointF(location.X - equipment.MinimumPoint.X, location.Y - equipment.MinimumPoint.Y), true);
                }

                equipment.Closed = true;
                equipment.StartedAt = PADResources.GetDefaultDateTime().ToString();
                equipment.ParentControl = this;
                parentObject.AddEquipment(equipment);
                FloorObjects.Add(equipment);
                FloorPlanManager.AddEquipment(equipment);
                Creating(equipment, true);
                Refresh();
                return true;
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
            return false;
        }

        /// <summary>
        /// Edits a dehumidifier in the host's property window; true when it is to be saved.
        /// </summary>
        private bool ShowDehumidifirePopUp(Equipment equipment)
        {
            ParentControl.ShowPropertyWindow(equipment);
            return true;
        }

        /// <summary>
        /// Sets the thickness (inches) of every wall of the selected room.
        /// </summary>
        private void ChangeWallThickness(int thickness)
        {
            IrregularShape room = GetSelectedRoom() as IrregularShape;
            if (room == null)
                return;
            AddToUndoList(room, UnDoTypes.Edit);
            room.SetWallThickness(thickness);
            room.AfterEdit(true);
        }

        #endregion

        #region Paste

        /// <summary>
        /// Pastes the copied objects where they were dragged to (paste mode), as new objects of this floor.
        /// </summary>
        public void Paste()
        {
            try
            {
                List<FloorObject> pasted = new List<FloorObject>();
                foreach (FloorObject copied in FloorPlannerCommonUtil.CopiedObjects)
                {
                    FloorObject floorObject = copied.Copy(null);
                    if (floorObject != null)
                        pasted.Add(floorObject);
                }

                if (!ValidateObjects(pasted))
                    return;

                foreach (FloorObject floorObject in pasted)
                {
                    floorObject.Closed = true;
                    if (floorObject is DryingChamber)
                        AddDryingChamber((DryingChamber)floorObject, true);
                    else if (floorObject is IrregularShape)
                        AddIrregularShape((IrregularShape)floorObject, true);
                    else if (floorObject is Stairway)
                        AddStairway((Stairway)floorObject, true);
                    else if (floorObject is BFText)
                        AddText((BFText)floorObject, true);
                    else if (floorObject is BFLine)
                        AddLine((BFLine)floorObject, true);
                    else if (floorObject is ImageSource)
                        AddImage((ImageSource)floorObject, true);
                    foreach (Door door in floorObject.ChildObjects.OfType<Door>().ToList())
                        AddDoorOrWindow(floorObject, door, false);
                    RoomCreated(floorObject);
                }

                AddToUndoList(pasted, UnDoTypes.CREATION);
                FloorPlanManager.IsInPasteMode = false;
                ParentControl.EnabledDisabledCopyPaste(null);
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

        #endregion

        #region Undo

        public void AddToUndoList(FloorObject floorObject, UnDoTypes undoType)
        {
            AddToUndoList(new List<FloorObject> { floorObject }, undoType);
        }

        private void AddToUndoListWhileRotation(FloorObject floorObject, PointF transformationPoint, float theta)
        {
            UndoItem item = new UndoItem(ZoomFactor, UnDoTypes.MOVING, new List<FloorObject> { floorObject });
            item.TransformationPoint = transformationPoint;
            item.Theta = Convert.ToInt32(theta);
            UndoEngine.Push(item);
        }

        private void AddToUndoListWhileReflection(FloorObject floorObject, PointF transformationPoint, Direction direction)
        {
            UndoItem item = new UndoItem(ZoomFactor, UnDoTypes.MOVING, new List<FloorObject> { floorObject });
            item.TransformationPoint = transformationPoint;
            item.Direction = direction;
            UndoEngine.Push(item);
        }

        private void UndoEngine_OnPush(object sender, UndoItem item)
        {
            try
            {
                if (ParentControl != null)
                    ParentControl.ResetUndoButton();
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }

        private void UndoEngine_BeforeUndo(object sender, UndoItem item)
        {
            HideAllControls();
            FloorPlanManager.SelectedObject = null;
        }

        /// <summary>
        /// Puts back what the undone change altered: created objects go, deleted ones return with their rows, walls and
        /// properties active again (the host is told of rooms), added walls go, corners take their former places, a
        /// rotation, reflection or zoom is reversed.
        /// </summary>
        private void UndoEngine_AfterUndo(object sender, UndoItem item)
        {
            try
            {
                if (item.Theta != 0)
                    FloorPlanManager.UndoRotation(item);
                else if (item.Direction == Direction.XAxis || item.Direction == Direction.YAxis)
                    FloorPlanManager.UndoReflection(item);
                else if (item.ChangedObjects.Count == 0)
                    ZoomFactor = item.ZoomFactor;
                else
                {
                    switch (item.UndoType)
                    {
                        case UnDoTypes.CREATION:
                            foreach (FloorObject floorObject in item.ChangedObjects)
                                DeleteFloorObject(floorObject, true, floorObject.ObjectType == FloorObjectType.IrregularShape, false);
                            break;
                        case UnDoTypes.Deleted:
                            foreach (FloorObject floorObject in item.ChangedObjects)
                            {
                                CreateDeletedFloorObject(floorObject);
                                if (FloorObjects.Contains(floorObject))
                                {
                                    FloorPlannerDataUtil.ActivateFloorObject(floorObject.UniqueId, DbFactory);
                                    foreach (FloorObjectWall row in new FloorObjectWalls(floorObject.UniqueId, DbFactory))
                                        if (!floorObject.Walls.Exists(w => w.UniqueId == row.Id))
                                            FloorPlanManager.DeleteWall(row.Id, false);
                                }
                                RoomCreated(floorObject);
                            }
                            break;
                        case UnDoTypes.NEW_WALL:
                            List<Wall> walls = item.ChangedObjects[0].Walls;
                            RemoveAddedWall(item.ChangedObjects, new List<Wall> { walls[walls.Count - 1] });
                            break;
                        default:
                            if (item.UndoType == UnDoTypes.SPLIT)
                            {
                                List<Wall> added = item.ChangedObjects[0].Walls.FindAll(w => !item.ChangedPoints.Contains(w.Start));
                                foreach (Wall wall in added)
                                    FloorPlanManager.DeleteWall(wall.UniqueId, false);
                                RemoveAddedWall(item.ChangedObjects, added);
                            }
                            UndoPositionChanges(item.ChangedObjects, item.ChangedPoints, item.PreviousPoints);
                            foreach (FloorObject floorObject in item.ChangedObjects)
                                floorObject.AfterEdit(true);
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
            finally
            {
                if (ParentControl != null)
                    ParentControl.ResetUndoButton();
                Refresh();
            }
        }

        #endregion
    }
}
