/*
 * Handles the room context panel and the drying-chamber flow for the floor control. Room-panel
 * handlers fetch the selected room with GetSelectedRoom, apply straightening, wall merging, wall
 * thickness, rotation or mirroring, and then hide the panel and redraw. Rotation and mirroring
 * record undo before they change the geometry. In drying-chamber mode, selected rooms are
 * collected through DryingChamberUtils, and CompleteDryingChamber registers the result and leaves
 * the mode. Equipment helpers list a room's direct equipment children and place new equipment
 * offset from its stored dimensions.
 */
using ZenveTo.FloorPlanner.DataUtil;
using ZenveTo.FloorPlanner.ObjectClasses;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using FP = ZenveTo.FloorPlanner.DataUtil.FloorPlannerConstants;

namespace ZenveTo.FloorPlanner
{
    public partial class FloorControl
    {
        /// <summary>
        /// Returns true for any irregular shape, whether or not walls were merged. Undo references
        /// are cleared only when RemoveStraightWalls reports a change, and other object types give
        /// false.
        /// </summary>
        private bool MergeAdjacentWalls(FloorObject floorObject)
        {
            try
            {
                switch (floorObject.ObjectType)
                {
                    case FloorObjectType.IrregularShape:
                        IrregularShape ir = (IrregularShape)floorObject;
                        if (ir.RemoveStraightWalls(DbFactory))
                        {
                            UndoEngine.ClearReferences(ir);
                        }

                        return true;
                }
            }
            catch (Exception exc)
            {
                exc.LogThis();
            }
            return false;
        }

        /// <summary>
        /// For an irregular shape with no selected wall, every wall is straightened. With a
        /// selected wall, only that wall is straightened, toward its end point when straightFromEnd
        /// is true and its start point otherwise. Partition walls use their first wall. Undo is
        /// recorded before the change.
        /// </summary>
        private bool StarightWalls(FloorObject floorObject, bool straightFromEnd)
        {
            try
            {
                switch (floorObject.ObjectType)
                {
                    case FloorObjectType.IrregularShape:
                        IrregularShape ir = (IrregularShape)floorObject;
                        AddToUndoList(ir, UnDoTypes.Edit);

                        if (ir.SelectedWall == null)
                            ir.StraightAllWalls();
                        else
                        {
                            if (!straightFromEnd)
                                ir.SelectedWall.MakeStraightToExternalStartPoint();
                            else
                                ir.SelectedWall.MakeStraightToExternalEndPoint();
                        }

                        ir.SetControls();
                        ir.AdjustChildToParent();
                        ir.AfterEdit(true);
                        return true;

                    // A partition wall with no walls falls through to false.
                    case FloorObjectType.PartitionWall:
                        PartitionWall partitionWall = (PartitionWall)floorObject;
                        if (partitionWall.Walls.Count > 0)
                        {
                            AddToUndoList(partitionWall, UnDoTypes.Edit);

                            Wall lineWall = partitionWall.Walls[0];

                            if (!straightFromEnd)
                                lineWall.MakeStraightToExternalStartPoint();
                            else
                                lineWall.MakeStraightToExternalEndPoint();

                            partitionWall.SetControls();
                            partitionWall.AfterEdit(true);
                            return true;
                        }
                        break;
                }
            }
            catch (Exception exc)
            {
                exc.LogThis();
            }
            return false;
        }

        #region Room Right Menu

        /// <summary>
        /// Redraws only when straightening reported a change. The panel is hidden in every case.
        /// </summary>
        private void tsRoomMenu_StraightWalls_Click(object sender, EventArgs e)
        {
            try
            {
                FloorObject pr = GetSelectedRoom();
                if (pr != null)
                {
                    if (StarightWalls(pr, false))
                        Refresh();
                }
            }
            catch (Exception exc)
            {
                exc.LogThis();
            }
            finally
            {
                HideRoomMenu();
            }
        }

        private void tsRoomMenu_MergeWalls_Click(object sender, EventArgs e)
        {
            try
            {
                FloorObject pr = GetSelectedRoom();
                if (pr != null)
                {
                    if (MergeAdjacentWalls(pr))
                        Refresh();
                }
            }
            catch (Exception exc)
            {
                exc.LogThis();
            }
            finally
            {
                HideRoomMenu();
            }
        }

        /// <summary>
        /// The menu item's Tag holds the thickness as an integer. Paste mode is switched off
        /// afterwards.
        /// </summary>
        private void tsRoomMenu_WT_Click(object sender, EventArgs e)
        {
            try
            {
                FloorObject pr = GetSelectedRoom();
                if (pr != null)
                {
                    ChangeWallThickness(Convert.ToInt32(((ToolStripMenuItem)sender).Tag));
                }
            }
            catch (Exception exc)
            {
                exc.LogThis();
            }
            finally
            {
                this.FloorPlanManager.IsInPasteMode = false;
                HideRoomMenu();
                Refresh();
            }
        }

        /// <summary>
        /// Once Hide is checked, ShowRoomMenus stops making the panel visible until the check is
        /// cleared.
        /// </summary>
        private void tsRoomMenu_Hide_Click(object sender, EventArgs e)
        {
            HideRoomMenu();
            this.tsRoomMenu_Hide.Checked = true;
        }

        /// <summary>
        /// Places the panel at the point and flips it when it would overflow the canvas. For
        /// example, with p.X at 700, a panel width of 200 and a BM width of 800, 900 is greater
        /// than 800, so Left becomes 500. The same rule flips Top against the height.
        /// </summary>
        private bool ShowRoomMenus(Point p)
        {
            HideRoomMenu();
            pnlRoomMenus.Left = p.X;
            pnlRoomMenus.Top = p.Y;

            try
            {
                if (pnlRoomMenus.Left + pnlRoomMenus.Width > BM.Width)
                    pnlRoomMenus.Left = p.X - pnlRoomMenus.Width;

                if (pnlRoomMenus.Top + pnlRoomMenus.Height > BM.Height)
                    pnlRoomMenus.Top = p.Y - pnlRoomMenus.Height;
            }
            catch (Exception exc)
            {
                exc.LogThis();
            }
            return ShowRoomMenus();
        }

        /// <summary>
        /// The panel is shown only for rooms and irregular shapes, and only while Hide is
        /// unchecked. The add-to-shapes button appears only for irregular shapes. cm_Popup runs
        /// either way, and the panel's visibility is returned.
        /// </summary>
        private bool ShowRoomMenus()
        {
            FloorObject selectedObject = GetSelectedRoom();
            if (selectedObject != null)
            {
                switch (selectedObject.ObjectType)
                {
                    case FloorObjectType.Room:
                    case FloorObjectType.IrregularShape:
                        tsBtnShape.Visible = false;
                        if (selectedObject.ObjectType == FloorObjectType.IrregularShape)
                            tsBtnShape.Visible = true;

                        if (!tsRoomMenu_Hide.Checked)
                            pnlRoomMenus.Visible = true;

                        break;
                }
            }
            cm_Popup(null, null);
            return pnlRoomMenus.Visible;
        }

        /// <summary>
        /// Saves the selected room into the user's shapes and rebuilds the shapes menu only when
        /// the save reports success.
        /// </summary>
        private void tsBtnShape_Click(object sender, EventArgs e)
        {
            try
            {
                FloorObject pr = GetSelectedRoom();
                if (FloorPlanManager.AddToMyShapes(pr))
                {
                    MessageBox.Show("Shape added successfully." + Environment.NewLine + "You can reuse it by choosing it from 'Shapes Menu' on the top toolbar.", FP.MessageBoxCaption);
                    ParentControl.PopulateShapes();
                }
            }
            catch (Exception exc)
            {
                exc.LogThis();
            }
        }

        private void HideRoomMenu()
        {
            pnlRoomMenus.Visible = false;
        }

        #endregion

        /// <summary>
        /// In drying-chamber mode, a click takes the selection away from normal editing. Rooms and
        /// shapes join the pending chamber, and any selected child is deselected in favour of the
        /// parent. Other objects are just deselected and give false.
        /// </summary>
        private bool OnObjectSelectedInDCMode()
        {
            try
            {
                if (FloorPlanManager.IsInDryingChamberMode)
                {
                    FloorObject selected = FloorPlanManager.SelectedObject;
                    FloorPlanManager.SelectedObject = null;

                    HideAllControls();
                    if (selected != null)
                    {
                        switch (selected.ObjectType)
                        {
                            case FloorObjectType.Room:
                            case FloorObjectType.IrregularShape:
                                if (selected.SelectedChildObject != null)
                                {
                                    selected.SelectedChildObject.Selected = false;
                                    selected.SelectedChildObject = null;
                                    selected.Selected = true;
                                }
                                FloorPlanManager.DryingChamberUtils.AddToSelectedObject(selected);

                                // The chamber is named from the current count plus one, so with 2
                                // existing chambers it is "DC3". It is held as
                                // CurrentDryingChamber and is not yet registered.
                                DryingChamber chamber = FloorPlanManager.DryingChamberUtils.Complete();
                                if (chamber != null)
                                    chamber.Text = string.Format("DC{0}", Convert.ToString(FloorPlanManager.DryingChambers.Count + 1));

                                FloorPlanManager.CurrentDryingChamber = chamber;
                                return true;
                            default: selected.Selected = false; break;
                        }
                    }
                }
            }
            catch (Exception exc) { exc.LogThis(); }
            return false;
        }

        /// <summary>
        /// Registers the pending chamber if there is one. The finally block always leaves
        /// drying-chamber mode, clears the current chamber and redraws, even when Complete throws.
        /// </summary>
        public void CompleteDryingChamber()
        {
            try
            {
                if (FloorPlanManager.IsInDryingChamberMode)
                {
                    DryingChamber chamber = FloorPlanManager.DryingChamberUtils.Complete();
                    if (chamber != null)
                    {
                        chamber.Text = string.Format("DC{0}", Convert.ToString(FloorPlanManager.DryingChambers.Count + 1));
                        AddDryingChamber(chamber, true);
                    }
                }
            }
            catch (Exception exc) { exc.LogThis(); }
            finally { FloorPlanManager.IsInDryingChamberMode = false; FloorPlanManager.CurrentDryingChamber = null; Refresh(); }
        }

        /// <summary>
        /// Attaches the chamber, registers it in both lists and gives it the database factory. With
        /// createThenAdd it also calls Creating(dryingChamber, false).
        /// </summary>
        public void AddDryingChamber(DryingChamber dryingChamber, bool createThenAdd)
        {
            try
            {
                dryingChamber.ParentControl = this;
                FloorPlanManager.DryingChambers.Add(dryingChamber);
                FloorObjects.Add(dryingChamber);
                dryingChamber.DBFactory = DbFactory;
                if (createThenAdd)
                    Creating(dryingChamber, false);
            }
            catch (Exception exc) { exc.LogThis(); }
        }

        /// <summary>
        /// Opens the chamber editor modally and disposes it after it closes. Any other object type
        /// is ignored.
        /// </summary>
        public void ShowDryingChamberPopUp(FloorObject dryingChamber)
        {
            if (dryingChamber != null && dryingChamber.ObjectType == FloorObjectType.DryingChamber)
            {
                frmEditDryingChambers frmDry = new frmEditDryingChambers();
                frmDry.CurrentDryingChamber = (DryingChamber)dryingChamber;
                frmDry.ShowDialog(this);
                frmDry.Dispose();
            }
        }

        /// <summary>
        /// Reads and writes straight through to DataUtil. Only this class can set the value.
        /// </summary>
        public AreaTypes DefaultAreaTypes
        {
            get { return FloorPlanManager.DataUtil.DefaultAreaTypes; }
            private set { FloorPlanManager.DataUtil.DefaultAreaTypes = value; }
        }

        /// <summary>
        /// The item's Tag is parsed as the rotation amount. Undo is recorded with the center point
        /// from before the rotation, then the room is rotated about that center and saved.
        /// </summary>
        private void tsRoomMenu_Rotate_Click(object sender, EventArgs e)
        {
            try
            {
                FloorObject pr = GetSelectedRoom();
                if (pr != null)
                {
                    float rotateTag = Convert.ToSingle(((ToolStripMenuItem)sender).Tag);
                    AddToUndoListWhileRotation(pr, pr.CreateCenterPoint(), rotateTag);
                    pr.RotateByCenterPoint(rotateTag);
                    pr.SaveDirty(true);
                }
            }
            catch (Exception exc)
            {
                exc.LogThis();
            }
            finally
            {
                FloorPlanManager.IsInPasteMode = false;
                HideRoomMenu();
                Refresh();
            }
        }

        private void tsRoomMenu_MirrorImage_Click(object sender, EventArgs e)
        {
            try
            {
                FloorObject pr = GetSelectedRoom();
                if (pr != null)
                {
                    // A Tag of exactly "X" reflects about the X axis, and any other Tag about the
                    // Y axis.
                    String tagX_or_y = ((ToolStripMenuItem)sender).Tag.ToString();
                    Direction reflection = Direction.YAxis;

                    if (tagX_or_y.Equals("X"))
                        reflection = Direction.XAxis;

                    AddToUndoListWhileReflection(pr, pr.CreateCenterPoint(), reflection);
                    pr.ApplyReflection(reflection);
                    pr.SaveDirty(true);
                }
            }
            catch (Exception exc)
            {
                exc.LogThis();
            }
            finally
            {
                FloorPlanManager.IsInPasteMode = false;
                HideRoomMenu();
                Refresh();
            }
        }

        public void RemoveDefinedShapeMenu(DataRow drObject)
        {
            ParentControl.RemoveDefinedShapeMenu(drObject);
        }

        private void tstipContextMenu_DropDownOpened(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Places an image at the selected object's center, converted from PointF to Point. With no
        /// selection nothing is added.
        /// </summary>
        private void tstripWaterSource_Click(object sender, EventArgs e)
        {
            try
            {
                FloorObject selected = FloorPlanManager.SelectedObject;
                if (selected != null)
                {
                    float x = selected.CenterPoint.X;
                    float y = selected.CenterPoint.Y;

                    PointF pf = new PointF(x, y);
                    Point p = PointFToPoint(pf);

                    AddImage(p);
                }
            }
            catch (Exception exc)
            {
                exc.LogThis();
            }
            finally
            {
                HideRoomMenu();
            }
        }

        #region Equipment

        /// <summary>
        /// Collects only direct equipment children. Equipment nested deeper is not included.
        /// </summary>
        private List<Equipment> GetEquipments(FloorObject selectedObject)
        {
            List<Equipment> equipments = new List<Equipment>();
            foreach (FloorObject child in selectedObject.ChildObjects)
            {
                switch (child.ObjectType)
                {
                    case FloorObjectType.Equipment:
                        Equipment eq = (Equipment)child;
                        equipments.Add(eq);
                        break;
                }
            }
            return equipments;
        }

        private void DeleteFloorEquipment(FloorObject selectedFloorobject, Equipment equip)
        {
            DeleteFloorObject(equip, true, true, true);
        }

        /// <summary>
        /// Places equipment 25 pixels up and left of its stored Left and Top. For example, a Left
        /// of 100 gives 75. If a conversion throws, the coordinate not yet computed stays 0.
        /// </summary>
        private bool AddFloorEquipment(FloorObject selectedFloorObject, Equipment eq)
        {
            int left = 0;
            int top = 0;
            int D_Fa_Width = 25;

            try
            {
                left = Convert.ToInt32(eq.Dimensions.Left.Pixel) - D_Fa_Width;
                top = Convert.ToInt32(eq.Dimensions.Top.Pixel) - D_Fa_Width;
            }
            catch (Exception exc) { exc.LogThis(); }

            return AddEquipment(eq, selectedFloorObject, new Point(left, top));
        }

        #endregion
    }
}
