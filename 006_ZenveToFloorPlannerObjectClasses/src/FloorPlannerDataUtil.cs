/*
 * Moves floor-plan objects between their in-memory drawing classes and their database row classes,
 * and switches the Active flag on stored rows. Saving starts at SaveFloorObject, which builds a
 * type-specific row from the object's kind and saves it. It then writes the new row id back into
 * the object and dispatches to a per-type step that copies extra fields, saves walls and recurses
 * into child objects. Loading goes the other way: the Create methods read a row, rebuild
 * dimensions at a zoom factor, and attach doors, missing walls, partition walls and equipment to a
 * parent, rebuilding the parent from its id when none is given. Deactivation and reactivation run
 * SQL UPDATE text built with String.Format, pass string arguments through EscapeSqlValue, and
 * carry the flag from floor objects down to properties, walls, segments, mapping points and
 * readings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.SqlClient;
using System.Data;
using System.Windows.Forms;
using System.Drawing;
using System.Xml;
using ZenveTo.FloorPlanner.DataUtil;
using ZenveTo.DataLayer;
using ZenveTo.Common.Utils;
using ZenveTo.CommonUtils;

namespace ZenveTo.FloorPlanner.ObjectClasses
{
    /// <summary>
    /// This class provides functions to manage floor plan objects.
    /// </summary>
    public class FloorPlannerDataUtil
    {
        /// <summary>
        /// Database access used by every instance method here. This class never creates it, so it
        /// must be assigned through DBFactory before any save, load or deactivate call. Without it
        /// those calls hit a null reference, which most methods here catch and log. The static
        /// methods ignore this field and take a factory argument instead.
        /// </summary>
        private GenericDataFactory _dbFactory;

        /// <summary>
        /// gets or sets the instance of GenericDataFactory class.
        /// </summary>
        public GenericDataFactory DBFactory
        {
            get { return _dbFactory; }
            set { _dbFactory = value; }
        }
        /// <summary>
        /// Runs one SQL statement through the shared factory. Any exception is logged and
        /// swallowed, so a multi-statement sequence such as DeactivateAll goes on to its next
        /// statement even after an earlier one fails. Callers get no signal that a statement
        /// failed.
        /// </summary>
        internal void ExecuteNonQuery(string sqlCommand)
        {
            try
            {
                this.DBFactory.ExecuteNonQuery(sqlCommand);
            }
            catch (System.Exception ex)
            {
                ex.LogThis();
            }
        }
        /// <summary>
        /// Doubles every single quote so a value can sit inside a quoted SQL literal built with
        /// String.Format; for example a'b becomes a''b. A null input is returned as null.
        /// </summary>
        private static string EscapeSqlValue(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }
        #region Save Methods
        /// <summary>
        /// Saves the object and sets its Active flag to the given value. The row comes from
        /// GetFloorObjectRow, so an object whose type has no row class there yields null and
        /// nothing is saved. The order matters: the row is saved first so it has an Id, that Id is
        /// copied into floorObject.UniqueId, and only then are the type-specific properties saved,
        /// because child objects saved in that step take this UniqueId as their ParentId.
        /// Exceptions are rethrown unchanged to the caller, unlike most methods here, which log and
        /// swallow them.
        /// </summary>
        public void SaveFloorObject(FloorObject floorObject, bool active)
        {
            try
            {
                FloorObjectDataRow floorObjectRow = this.GetFloorObjectRow(floorObject);
                if (floorObjectRow != null)
                {
                    // Set before Save so the chosen flag is part of the stored row.
                    floorObjectRow.Active = active;
                    floorObjectRow.Save();
                    // Both IsExists flags are set only after Save returns; if Save throws, neither
                    // changes and the exception reaches the caller.
                    floorObjectRow.IsExists = true;
                    floorObject.IsExists = true;
                    floorObject.UniqueId = floorObjectRow.Id;
                    this.SaveFloorObjectProperties(floorObjectRow, floorObject);
                }
            }
            catch { throw; }
        }
        /// <summary>
        /// Same sequence as the two-argument overload, but the row's Active value is left as
        /// GetFloorObjectRow built it. SaveChildFloorObjects calls this overload for each child, so
        /// one call on a shape saves the whole tree of objects below it.
        /// </summary>
        public void SaveFloorObject(FloorObject floorObject)
        {
            try
            {
                FloorObjectDataRow floorObjectRow = this.GetFloorObjectRow(floorObject);
                if (floorObjectRow != null)
                {
                    floorObjectRow.Save();
                    floorObjectRow.IsExists = true;
                    floorObject.IsExists = true;
                    // GetFloorObjectRow builds the next save's row from this UniqueId, so writing
                    // the stored Id back makes later saves of the same object address the same
                    // row.
                    floorObject.UniqueId = floorObjectRow.Id;
                    this.SaveFloorObjectProperties(floorObjectRow, floorObject);
                }
            }
            catch { throw; }
        }
        /// <summary>
        /// Maps the object's ObjectType to its row subclass, constructs that row with the object's
        /// UniqueId and the shared factory, then copies geometry, name, description, type name and
        /// floor id. Only the eleven listed types get a row; any other type, Room for instance,
        /// leaves the result null, which SaveFloorObject treats as nothing to save. A failure is
        /// logged and the local variable is returned as it stands at that point.
        /// </summary>
        private FloorObjectDataRow GetFloorObjectRow(FloorObject floorObject)
        {
            FloorObjectDataRow floorObjectDataRow = null;
            try
            {
                switch (floorObject.ObjectType)
                {
                    case FloorObjectType.Door:
                        floorObjectDataRow = new DoorRow(floorObject.UniqueId, this.DBFactory);
                        break;
                    case FloorObjectType.Image:
                        floorObjectDataRow = new ImageRow(floorObject.UniqueId, this.DBFactory);
                        break;
                    case FloorObjectType.IrregularShape:
                        floorObjectDataRow = new ShapeRow(floorObject.UniqueId, this.DBFactory);
                        break;
                    case FloorObjectType.DryingChamber:
                        floorObjectDataRow = new DryingChamberRow(floorObject.UniqueId, this.DBFactory);
                        break;
                    case FloorObjectType.Line:
                        floorObjectDataRow = new LineRow(floorObject.UniqueId, this.DBFactory);
                        break;
                    case FloorObjectType.MoistureArea:
                        floorObjectDataRow = new MoistureAreaRow(floorObject.UniqueId, this.DBFactory);
                        break;
                    case FloorObjectType.RemoveWall:
                        floorObjectDataRow = new MissingWallRow(floorObject.UniqueId, this.DBFactory);
                        break;
                    case FloorObjectType.Stairway:
                        floorObjectDataRow = new StairRow(floorObject.UniqueId, this.DBFactory);
                        break;
                    case FloorObjectType.Text:
                        floorObjectDataRow = new TextRow(floorObject.UniqueId, this.DBFactory);
                        break;
                    case FloorObjectType.PartitionWall:
                        floorObjectDataRow = new PartitionWallRow(floorObject.UniqueId, this.DBFactory);
                        break;
                    case FloorObjectType.Equipment:
                        floorObjectDataRow = new EquipmentRow(floorObject.UniqueId, this.DBFactory);
                        break;
                }

                if (floorObjectDataRow != null)
                {
                    // The Dimension form of each measurement is stored; the Create methods later
                    // rebuild pixel positions from these values through FloorObjectDimensions at
                    // the caller's zoom factor.
                    floorObjectDataRow.Left = floorObject.Dimensions.Left.Dimension;
                    floorObjectDataRow.Top = floorObject.Dimensions.Top.Dimension;
                    floorObjectDataRow.Length = floorObject.Dimensions.Length.Dimension;
                    floorObjectDataRow.Width = floorObject.Dimensions.Width.Dimension;
                    floorObjectDataRow.Height = floorObject.Dimensions.AreaHeight.Dimension;
                    floorObjectDataRow.Name = floorObject.Text;
                    floorObjectDataRow.Description = floorObject.Description;
                    // The enum member name is stored as text. CreateFloorObject parses it back
                    // with Enum.Parse ignoring case, so a stored name that matches no member makes
                    // that method return null.
                    floorObjectDataRow.Type = floorObject.ObjectType.ToString();
                    floorObjectDataRow.FloorId = floorObject.FloorId;
                    // ParentId depends on how the object sits in the plan. Doors, missing walls
                    // and partition walls are cast to AreaObjects and take their live
                    // ParentObject's UniqueId. Moisture areas and equipment keep the ParentId
                    // already on the object. Every other type is parented to its floor, so its
                    // ParentId equals its FloorId.
                    switch (floorObject.ObjectType)
                    {
                        case FloorObjectType.Door:
                        case FloorObjectType.RemoveWall:
                        case FloorObjectType.PartitionWall:
                            floorObjectDataRow.ParentId = ((AreaObjects)floorObject).ParentObject.UniqueId;
                            break;
                        case FloorObjectType.MoistureArea:
                        case FloorObjectType.Equipment:
                            floorObjectDataRow.ParentId = floorObject.ParentId;
                            break;
                        default:
                            floorObjectDataRow.ParentId = floorObject.FloorId;
                            break;
                    }
                }
            }
            catch (System.Exception ex)
            {
                ex.LogThis();
            }
            return floorObjectDataRow;
        }
        /// <summary>
        /// Dispatches by ObjectType to the per-type copy step; IrregularShape and DryingChamber
        /// share SaveShapeProperties, and types with no case do nothing. Errors are logged and not
        /// rethrown. The row already saved by SaveFloorObject stays saved when a property step
        /// fails.
        /// </summary>
        private void SaveFloorObjectProperties(FloorObjectDataRow floorObjectRow, FloorObject floorObject)
        {
            try
            {
                switch (floorObject.ObjectType)
                {
                    case FloorObjectType.Door:
                        this.SaveDoorProperties(floorObjectRow, floorObject);
                        break;
                    case FloorObjectType.Image:
                        this.SaveImageProperties(floorObjectRow, floorObject);
                        break;
                    case FloorObjectType.IrregularShape:
                    case FloorObjectType.DryingChamber:
                        this.SaveShapeProperties(floorObjectRow, floorObject);
                        break;
                    case FloorObjectType.Line:
                        this.SaveLineProperties(floorObjectRow, floorObject);
                        break;
                    case FloorObjectType.MoistureArea:
                        this.SaveMoistureAreaProperties(floorObjectRow, floorObject);
                        break;
                    case FloorObjectType.RemoveWall:
                        this.SaveMissingWallProperties(floorObjectRow, floorObject);
                        break;
                    case FloorObjectType.Stairway:
                        this.SaveStairProperties(floorObjectRow, floorObject);
                        break;
                    case FloorObjectType.Text:
                        this.SaveTextProperties(floorObjectRow, floorObject);
                        break;
                    case FloorObjectType.PartitionWall:
                        this.SavePartitionWallProperties(floorObjectRow, floorObject);
                        break;
                    case FloorObjectType.Equipment:
                        this.SaveEquipmentProperties(floorObjectRow, floorObject);
                        break;
                }
            }
            catch (System.Exception ex)
            {
                ex.LogThis();
            }
        }
        /// <summary>
        /// Copies equipment fields onto the EquipmentRow; both casts rely on
        /// SaveFloorObjectProperties sending only Equipment here. StartedAt and StoppedAt are
        /// copied only when non-empty, so an object with no times leaves whatever the row already
        /// holds.
        /// </summary>
        private void SaveEquipmentProperties(FloorObjectDataRow floorObjectRow, FloorObject floorObject)
        {
            try
            {
                Equipment equipment = (Equipment)floorObject;
                EquipmentRow equipmentRow = (EquipmentRow)floorObjectRow;
                equipmentRow.EquipmentType = equipment.EquipmentType;
                equipmentRow.Label = equipment.Label;
                equipmentRow.Barcode = equipment.Barcode;
                if (!String.IsNullOrEmpty(equipment.StartedAt))
                    equipmentRow.StartedAt = equipment.StartedAt;
                if (!String.IsNullOrEmpty(equipment.StoppedAt))
                    equipmentRow.StoppedAt = equipment.StoppedAt;
                // The type text is upper-cased, so AirMover and AIRMOVER take the same branch. An
                // air mover also stores its AirMoverType, and dehumidifiers and air scrubbers add
                // nothing. Every other type, RESCUEMAT included, falls to the default branch,
                // where OtherType is copied only when the object is an Other, because the as-cast
                // yields null otherwise.
                switch (equipment.EquipmentType.ToUpper())
                {
                    case "AIRMOVER":
                        equipmentRow.AirMoverType = ((AirMover)equipment).AirMoverType;
                        break;
                    case "DEHUMIDIFIER":
                    case "AIRSCRUBBER":
                        break;
                    case "OTHER":
                    default:
                        Other other = equipment as Other;
                        if (other != null)
                            equipmentRow.OtherType = other.OtherType;
                        break;
                }
                // An empty or null SubType falls back to EquipmentCode. For example, SubType ""
                // with EquipmentCode "DH1" stores "DH1", while SubType "X" stores "X".
                equipmentRow.SubType = String.IsNullOrEmpty(equipment.SubType) ? equipment.EquipmentCode : equipment.SubType;
                equipmentRow.BackColor = equipment.BackgroundColor;
            }
            catch (System.Exception ex)
            {
                ex.LogThis();
            }
        }
        /// <summary>
        /// Partition walls have no extra columns; only their wall segments are saved, against this
        /// row.
        /// </summary>
        private void SavePartitionWallProperties(FloorObjectDataRow floorObjectRow, FloorObject floorObject)
        {
            try
            {
                this.SaveFloorObjectWalls(floorObject, floorObjectRow);
            }
            catch (System.Exception ex)
            {
                ex.LogThis();
            }
        }
        /// <summary>
        /// Reached for both IrregularShape and DryingChamber objects. The casts require the object
        /// to be an IrregularShape and the row a ShapeRow; a failing cast is logged and nothing is
        /// copied.
        /// </summary>
        private void SaveShapeProperties(FloorObjectDataRow floorObjectRow, FloorObject floorObject)
        {
            try
            {
                IrregularShape shape = (IrregularShape)floorObject;
                ShapeRow shapeObjectRow = (ShapeRow)floorObjectRow;
                shapeObjectRow.LongId = shape.Id;
                shapeObjectRow.AreaType = shape.AreaType.ToString();
                shapeObjectRow.Closed = shape.Closed;
                shapeObjectRow.BackColor = shape.BackgroundColor;
                shapeObjectRow.AffectedLinearFeetPercent = shape.AffectedLinearFeetPercent;
                shapeObjectRow.AffectedSquareFeetPercent = shape.AffectedSquareFeetPercent;

                // Walls are saved before children. Each child is saved through SaveFloorObject
                // with ParentId set to this shape's UniqueId, which SaveFloorObject assigned just
                // before calling here.
                this.SaveFloorObjectWalls(floorObject, floorObjectRow);
                this.SaveChildFloorObjects(floorObject);
            }
            catch (System.Exception ex)
            {
                ex.LogThis();
            }
        }
        /// <summary>
        /// Copies door placement: the wall side, swing degree, distance along the wall, the
        /// parent-wall and own-wall indexes, and the opening width taken from the door's
        /// CurrentWall. A null CurrentWall throws, and the error is logged. Height and BaseHeight
        /// both receive AreaHeight; CreateDoor reads BaseHeight for windows and Height for doors,
        /// so the value comes back either way.
        /// </summary>
        private void SaveDoorProperties(FloorObjectDataRow floorObjectRow, FloorObject floorObject)
        {
            try
            {
                Door door = (Door)floorObject;
                DoorRow doorRow = (DoorRow)floorObjectRow;
                doorRow.Side = door.Side;
                doorRow.Degree = door.Degree;
                doorRow.DistanceFromLeft = door.Dimensions.DistanceFromLeft.Dimension;
                doorRow.ParentWallIndex = door.ParentWallIndex;
                doorRow.CurrentWallIndex = door.CurrentWallIndex;
                doorRow.DoorWidth = door.CurrentWall.Width.Dimension;
                doorRow.Height=door.Dimensions.AreaHeight.Dimension;
                doorRow.BaseHeight = door.Dimensions.AreaHeight.Dimension;
                doorRow.IsWindow = door.IsWindow;
                doorRow.Style = door.Type;
            }
            catch (System.Exception ex)
            {
                ex.LogThis();
            }
        }
        /// <summary>
        /// Copies stair settings and the thickness of exactly four walls, Walls[0] to Walls[3]. A
        /// stairway with fewer walls throws partway through, after the earlier fields are set, and
        /// the error is logged. CreateStairWay restores the four thicknesses in the same order.
        /// </summary>
        private void SaveStairProperties(FloorObjectDataRow floorObjectRow, FloorObject floorObject)
        {
            try
            {
                Stairway stairwayObject = (Stairway)floorObject;
                StairRow stairRow = (StairRow)floorObjectRow;
                stairRow.LongId = stairwayObject.Id;
                stairRow.Degree = stairwayObject.Degree;
                stairRow.Steps = stairwayObject.Steps;
                stairRow.StairStyle = stairwayObject.Type;
                stairRow.BackColor = stairwayObject.BackgroundColor;
                stairRow.AffectedLinearFeetPercent = stairwayObject.AffectedLinearFeetPercent;
                stairRow.AffectedSquareFeetPercent = stairwayObject.AffectedSquareFeetPercent;
                stairRow.Thickness0 = stairwayObject.Walls[0].WallWidthInInches;
                stairRow.Thickness1 = stairwayObject.Walls[1].WallWidthInInches;
                stairRow.Thickness2 = stairwayObject.Walls[2].WallWidthInInches;
                stairRow.Thickness3 = stairwayObject.Walls[3].WallWidthInInches;
            }
            catch (System.Exception ex)
            {
                ex.LogThis();
            }
        }
        /// <summary>
        /// Mirrors SaveDoorProperties for a wall opening: side, offset, the two wall indexes, and
        /// the opening width from CurrentWall. CreateMissingWall writes that width back as
        /// MissingWallWidth.
        /// </summary>
        private void SaveMissingWallProperties(FloorObjectDataRow floorObjectRow, FloorObject floorObject)
        {
            try
            {
                RemoveWall removeWall = (RemoveWall)floorObject;
                MissingWallRow missingWallRow = (MissingWallRow)floorObjectRow;
                missingWallRow.Side = removeWall.Side;
                missingWallRow.DistanceFromLeft = removeWall.Dimensions.DistanceFromLeft.Dimension;
                missingWallRow.ParentWallIndex = removeWall.ParentWallIndex;
                missingWallRow.CurrentWallIndex = removeWall.CurrentWallIndex;
                missingWallRow.MissingWallWidth = removeWall.CurrentWall.Width.Dimension;
            }
            catch (System.Exception ex)
            {
                ex.LogThis();
            }
        }
        /// <summary>
        /// Beyond the common geometry written by GetFloorObjectRow, images store only their
        /// ImageIndex.
        /// </summary>
        private void SaveImageProperties(FloorObjectDataRow floorObjectRow, FloorObject floorObject)
        {
            try
            {
                ImageSource imageObject = (ImageSource)floorObject;
                ImageRow imageRow = (ImageRow)floorObjectRow;
                imageRow.ImageIndex = imageObject.ImageIndex;
            }
            catch (System.Exception ex)
            {
                ex.LogThis();
            }
        }
        /// <summary>
        /// Lines store only their ShowPointer flag, in the Pointer column.
        /// </summary>
        private void SaveLineProperties(FloorObjectDataRow floorObjectRow, FloorObject floorObject)
        {
            try
            {
                BFLine line = (BFLine)floorObject;
                LineRow lineRow = (LineRow)floorObjectRow;
                lineRow.Pointer = line.ShowPointer;
            }
            catch (System.Exception ex)
            {
                ex.LogThis();
            }
        }
        /// <summary>
        /// Copies the text colors and font. CreateText restores the stored BackColor into the
        /// object's BackgroundColor property.
        /// </summary>
        private void SaveTextProperties(FloorObjectDataRow floorObjectRow, FloorObject floorObject)
        {
            try
            {
                BFText bfText = (BFText)floorObject;
                TextRow bfTextRow = (TextRow)floorObjectRow;
                bfTextRow.ForeColor = bfText.ForeColor;
                bfTextRow.BackColor = bfText.BackColor;
                bfTextRow.BorderColor = bfText.BorderColor;
                bfTextRow.Font = bfText.Font;
            }
            catch (System.Exception ex)
            {
                ex.LogThis();
            }
        }
        /// <summary>
        /// Stores the area's AreaIndex and then its wall outline; CreateMoistureArea rebuilds the
        /// polygon from those walls.
        /// </summary>
        private void SaveMoistureAreaProperties(FloorObjectDataRow floorObjectRow, FloorObject floorObject)
        {
            try
            {
                MoistureArea moistureArea = (MoistureArea)floorObject;
                MoistureAreaRow moistureAreaRow = (MoistureAreaRow)floorObjectRow;
                moistureAreaRow.AreaIndex = moistureArea.AreaIndex;
                this.SaveFloorObjectWalls(floorObject, floorObjectRow);
            }
            catch (System.Exception ex)
            {
                ex.LogThis();
            }
        }
        /// <summary>
        /// Saves every entry in ChildObjects through the generic overload. If ChildObjects is null,
        /// the foreach there throws and the error is logged.
        /// </summary>
        private void SaveChildFloorObjects(FloorObject floorObject)
        {
            try
            {
                this.SaveChildFloorObjects<FloorObject>(floorObject, floorObject.ChildObjects);
            }
            catch (System.Exception ex)
            {
                ex.LogThis();
            }
        }
        /// <summary>
        /// For each child, FloorId is set to the parent's floor and ParentId to the parent's
        /// UniqueId before SaveFloorObject runs, which recurses into that child's own properties
        /// and children. The try block wraps the whole loop, so a child whose save throws ends the
        /// loop, and the children after it in the list are not saved.
        /// </summary>
        private void SaveChildFloorObjects<T>(FloorObject floorObject, System.Collections.Generic.List<T> childObjects) where T : FloorObject
        {
            try
            {
                foreach (T childObject in childObjects)
                {
                    childObject.FloorId = floorObject.FloorId;
                    childObject.ParentId = floorObject.UniqueId;
                    this.SaveFloorObject(childObject);
                }
            }
            catch (System.Exception ex)
            {
                ex.LogThis();
            }
        }
        /// <summary>
        /// Each wall is saved separately in list order. SaveFloorObjectWall catches its own errors,
        /// so one failing wall does not stop the rest.
        /// </summary>
        private void SaveFloorObjectWalls(FloorObject floorObject, FloorObjectDataRow floorObjectRow)
        {
            try
            {
                foreach (Wall wall in floorObject.Walls)
                    this.SaveFloorObjectWall(wall, floorObjectRow);
            }
            catch (System.Exception ex)
            {
                ex.LogThis();
            }
        }
        /// <summary>
        /// GetWall returns the row's wall record for the wall's UniqueId. The coordinates, side
        /// name, width, thickness and height are copied and the record is saved. Its Id is then
        /// written back into wall.UniqueId, so the next save asks GetWall for the same record.
        /// </summary>
        private void SaveFloorObjectWall(Wall wall, FloorObjectDataRow floorObjectRow)
        {
            try
            {
                FloorObjectWall floorObjectWall = floorObjectRow.GetWall(wall.UniqueId);
                floorObjectWall.WallIndex = wall.WallIndex;
                // The side is stored as its enum name. CreatePartitionWall does not read it and
                // rebuilds every partition segment with WallSide.None.
                floorObjectWall.Type = wall.Side.ToString();
                floorObjectWall.Width = wall.Width.Dimension;
                floorObjectWall.X1 = wall.Start.XDimension.Dimension;
                floorObjectWall.Y1 = wall.Start.YDimension.Dimension;
                floorObjectWall.X2 = wall.End.XDimension.Dimension;
                floorObjectWall.Y2 = wall.End.YDimension.Dimension;
                floorObjectWall.Thickness = wall.WallWidthInInches;
                floorObjectWall.WallHeightInInches = wall.Height.TotalInches;
                floorObjectWall.Save();
                wall.UniqueId = floorObjectWall.Id;
            }
            catch (System.Exception ex)
            {
                ex.LogThis();
            }
        }
        #endregion
        /// <summary>
        /// Deactivates moisture data under a parent in four steps. First the moisture areas
        /// directly under parentId, with audit user and time; then segments directly under
        /// parentId; then moisture areas whose parent is a partition wall under parentId; and
        /// finally DeactivateMoistureReading. That last call covers points and readings under any
        /// inactive floor object in the whole table, so it must come last to see the areas just
        /// marked inactive. This method has no try block, so a null DBFactory throws to the caller,
        /// while SQL failures are logged inside ExecuteNonQuery.
        /// </summary>
        public void DeActivateMoistureMappingData(string parentId)
        {
            string active = "0";
            string userId = this.DBFactory.CurrentUserId.ToString();
            // The timestamp text comes from DateTime.Now.ToString(), so it follows the current
            // culture's date format, and it is embedded between quotes in the statement.
            string updateDT = System.DateTime.Now.ToString();
            string sql = @"Update FloorObject 
                                      Set Active = {0},
                                      UPDATE_USER_ID = {1},
                                      UPDATE_DT = '{2}' 
                                      Where Type='MoistureArea' And ParentId ='{3}'";
            sql = String.Format(sql, active, userId, updateDT, EscapeSqlValue(parentId));
            this.ExecuteNonQuery(sql);
            // This statement sets no audit columns; only Active changes on the segments.
            sql = "Update Segments Set Active = 0 Where ParentId ='" + EscapeSqlValue(parentId) + "'";
            this.ExecuteNonQuery(sql);
            // Self-join: FOP is the partition wall row, matched when it sits directly under
            // parentId, and the moisture areas below it are the rows updated.
            sql = @"Update FloorObject Set FloorObject.Active = 0
                               From FloorObject Inner Join FloorObject FOP On FloorObject.ParentId = FOP.UniqueId
                               Where FloorObject.[Type]='MoistureArea' 
                                     And FOP.[Type] ='PartitionWall' 
                                     And FOP.ParentId = '" + EscapeSqlValue(parentId) + "'";
            this.ExecuteNonQuery(sql);
            this.DeactivateMoistureReading();
        }
        /// <summary>
        /// Deactivates mapping points and their readings down to two levels below parentId. It
        /// marks points whose floor object sits directly under parentId, then the readings of those
        /// points, then points under objects inside a partition wall under parentId, then those
        /// points' readings. The reading statements join through the points without checking
        /// Active, so each pair of statements gives the same result in either order. None of the
        /// four statements set audit columns.
        /// </summary>
        public void DeActivateMoisturePointsAndReadings(string parentId)
        {
            string sql = String.Format(@"Update MoistureMappingPoints Set Active = 0
                                                From MoistureMappingPoints Inner Join FloorObject
                                                    On MoistureMappingPoints.ParentId = FloorObject.UniqueId
                                                Where FloorObject.ParentId = '{0}'", EscapeSqlValue(parentId));
            this.ExecuteNonQuery(sql);
            sql = String.Format(@"Update MoistureReading Set Active = 0
                                             From MoistureReading Inner Join MoistureMappingPoints MMP On MoistureReading.ParentId = MMP.UniqueId
                                                  Inner Join FloorObject On MMP.ParentId = FloorObject.UniqueId
                                             Where FloorObject.ParentId = '{0}'", EscapeSqlValue(parentId));
            this.ExecuteNonQuery(sql);
            sql = String.Format(@"Update MoistureMappingPoints Set Active = 0
                                             From MoistureMappingPoints Inner Join FloorObject FO On MoistureMappingPoints.ParentId = FO.UniqueId 
                                                  Inner Join FloorObject On FO.ParentId = FloorObject.UniqueId 
                                             Where FloorObject.ParentId = '{0}' And FloorObject.Type = 'PartitionWall'", EscapeSqlValue(parentId));
            this.ExecuteNonQuery(sql);
            sql = String.Format(@"Update MoistureReading Set Active = 0
                                             From MoistureReading Inner Join MoistureMappingPoints MMP On MoistureReading.ParentId = MMP.UniqueId
                                                  Inner Join FloorObject FO On MMP.ParentId = FO.UniqueId 
                                                  Inner Join FloorObject On FO.ParentId = FloorObject.UniqueId 
                                             Where FloorObject.ParentId = '{0}' And FloorObject.Type = 'PartitionWall'", EscapeSqlValue(parentId));
            this.ExecuteNonQuery(sql);
        }
        /// <summary>
        /// Marks every floor object, property row and wall row carrying this FloorId as inactive,
        /// one table per statement, and stamps the current user and time. Child rows are matched by
        /// FloorId alone, not through their parent object. Segments, mapping points and readings
        /// are not updated here.
        /// </summary>
        public void DeactivateAll(string floorId)
        {
            try
            {
                string active = "0";
                string userId = this.DBFactory.CurrentUserId.ToString();
                string updateDT = System.DateTime.Now.ToString();
                string sql = @"Update FloorObject 
                                          Set Active = {0},
                                          UPDATE_USER_ID = {1},
                                          UPDATE_DT = '{2}' 
                                          Where FloorId ='{3}'";
                sql = String.Format(sql, active, userId, updateDT, EscapeSqlValue(floorId));
                this.ExecuteNonQuery(sql);
                sql = @"Update FloorObjectProperties 
                                   Set Active = {0},
                                   UPDATE_USER_ID = {1},
                                   UPDATE_DT = '{2}' 
                                   Where FloorId ='{3}'";
                sql = String.Format(sql, active, userId, updateDT, EscapeSqlValue(floorId));
                this.ExecuteNonQuery(sql);
                sql = @"Update FloorObjectWalls 
                                   Set Active = {0},
                                   UPDATE_USER_ID = {1},
                                   UPDATE_DT = '{2}' 
                                   Where FloorId ='{3}'";
                sql = String.Format(sql, active, userId, updateDT, EscapeSqlValue(floorId));
                this.ExecuteNonQuery(sql);
            }
            catch (System.Exception ex)
            {
                ex.LogThis();
            }
        }
        /// <summary>
        /// Delegates to the static DeActivateFloorObject with this instance's factory. That changes
        /// the object's own row and the property and wall rows whose ParentId is this id.
        /// </summary>
        public void DeactivateFloorObject(string floorObjectId, bool deactivateChildRecords)
        {
            try
            {
                DeActivateFloorObject(floorObjectId, this.DBFactory);
            }
            catch (System.Exception ex)
            {
                ex.LogThis();
            }
        }
        /// <summary>
        /// Carries inactivity one parent link down across the whole database, not one floor. Rows
        /// whose parent FloorObject is inactive are set inactive in FloorObject,
        /// FloorObjectProperties and FloorObjectWalls, then points and readings through
        /// DeactivateMoistureReading, then Segments. FloorObject runs first so the later statements
        /// also reach the properties, walls, points and segments of children it has just
        /// deactivated.
        /// </summary>
        public void DeactivateChildRecords()
        {
            try
            {
                string userId = this.DBFactory.CurrentUserId.ToString();
                string updateDT = System.DateTime.Now.ToString();
                string sql = @"Update FloorObject 
                                        Set Active =    (Case   When ParentObjects.Active = 0 
							                                    Then 0 
							                                    Else    (Case   When FloorObject.Active Is Null 
										                                        Then 1 
										                                        Else FloorObject.Active 
								                                        End) 
						                                End),
                                        UPDATE_USER_ID = {0},
                                        UPDATE_DT = '{1}'  
                                    From FloorObject Inner Join FloorObject As ParentObjects
                                         On FloorObject.ParentId = ParentObjects.UniqueId
                                    Where ParentObjects.Active = 0";
                sql = String.Format(sql, userId, updateDT);
                this.ExecuteNonQuery(sql);
                sql = @"Update FloorObjectProperties 
                                        Set Active =    (Case   When ParentObjects.Active = 0 
								                                Then 0 
								                                Else    (Case   When FloorObjectProperties.Active Is Null 
											                                        Then 1 
											                                        Else FloorObjectProperties.Active 
									                                            End) 
						                                End),
                                        UPDATE_USER_ID = {0},
                                        UPDATE_DT = '{1}' 
                                    From FloorObjectProperties Inner Join FloorObject As ParentObjects
                                         On FloorObjectProperties.ParentId = ParentObjects.UniqueId
                                    Where ParentObjects.Active = 0";
                sql = String.Format(sql, userId, updateDT);
                this.ExecuteNonQuery(sql);
                sql = @"Update FloorObjectWalls 
                                        Set Active =    (Case   When ParentObjects.Active = 0 
								                                Then 0 
								                                Else    (Case   When FloorObjectWalls.Active Is Null 
											                                        Then 1 
											                                        Else FloorObjectWalls.Active 
											                                End) 
						                                End),
                                        UPDATE_USER_ID = {0},
                                        UPDATE_DT = '{1}'  
                                    From FloorObjectWalls Inner Join FloorObject As ParentObjects
                                         On FloorObjectWalls.ParentId = ParentObjects.UniqueId
                                    Where ParentObjects.Active = 0";
                sql = String.Format(sql, userId, updateDT);
                this.ExecuteNonQuery(sql);
                this.DeactivateMoistureReading();
                // This statement has no placeholders, is not passed through String.Format, and
                // sets no audit columns.
                sql = @"Update Segments 
                                        Set Active =    (Case   When ParentObjects.Active = 0 
								                                Then 0 
								                                Else    (Case   When Segments.Active Is Null 
											                                        Then 1 
											                                        Else Segments.Active 
											                                End) 
						                                End) 
                                    From Segments Inner Join FloorObject As ParentObjects
                                         On Segments.ParentId = ParentObjects.UniqueId
                                    Where ParentObjects.Active = 0";
                this.ExecuteNonQuery(sql);
            }
            catch (System.Exception ex)
            {
                ex.LogThis();
            }
        }
        /// <summary>
        /// Two-step cascade over all rows. Mapping points whose parent floor object is inactive
        /// become inactive, then readings whose parent point is inactive. The order matters,
        /// because the second statement sees the points the first one has just deactivated.
        /// DeActivateMoistureMappingData and DeactivateChildRecords both end their sequences with
        /// this call.
        /// </summary>
        public void DeactivateMoistureReading()
        {
            string sql = @"Update MoistureMappingPoints 
                                        Set Active =    (Case   When ParentObjects.Active = 0 
								                                Then 0 
								                                Else    (Case   When MoistureMappingPoints.Active Is Null 
											                                        Then 1 
											                                        Else MoistureMappingPoints.Active 
											                                End) 
						                                End) 
                                    From MoistureMappingPoints Inner Join FloorObject As ParentObjects
                                         On MoistureMappingPoints.ParentId = ParentObjects.UniqueId
                                    Where ParentObjects.Active = 0";
            this.ExecuteNonQuery(sql);
            sql = @"Update MoistureReading 
                                        Set Active =    (Case   When ParentObjects.Active = 0 
								                                Then 0 
								                                Else    (Case   When MoistureReading.Active Is Null 
											                                        Then 1 
											                                        Else MoistureReading.Active 
											                                End) 
						                                End) 
                                    From MoistureReading Inner Join MoistureMappingPoints As ParentObjects
                                         On MoistureReading.ParentId = ParentObjects.UniqueId
                                    Where ParentObjects.Active = 0";
            this.ExecuteNonQuery(sql);
        }
        #region FloorObject Related Functions
        #region Deserialize Functions
        /// <summary>
        /// This function returns the floor object of the specified id.
        /// </summary>
        /// <param name="id">The unique id of the floor object.</param>
        /// <param name="zoomFactor">The zoom factor for the floor object.</param>
        /// <returns></returns>
        public FloorObject CreateFloorObject(string id, float zoomFactor)
        {
            // Rebuilds a top-level object from its id. A base FloorObjectDataRow is read only to
            // get the Type text, which is parsed ignoring case and dispatched; each Create method
            // then reads its own typed row for the same id. Only shapes, drying chambers,
            // stairways and moisture areas are rebuilt; RemoveWall and every other type return
            // null. Any exception, an unparsable Type included, is swallowed without logging and
            // also yields null.
            FloorObject floorObject = null;
            try
            {
                FloorObjectDataRow floorObjectRow = this.GetFloorObjectRow(id);
                FloorObjectType floorObjectType = (FloorObjectType)Enum.Parse(typeof(FloorObjectType), floorObjectRow.Type, true);
                switch (floorObjectType)
                {
                    case FloorObjectType.IrregularShape:
                        floorObject = this.CreateShape(id, zoomFactor);
                        break;
                    case FloorObjectType.DryingChamber:
                        floorObject = this.CreateDryingChamber(id, zoomFactor);
                        break;
                    case FloorObjectType.Stairway:
                        floorObject = this.CreateStairWay(id, zoomFactor);
                        break;
                    case FloorObjectType.MoistureArea:
                        floorObject = this.CreateMoistureArea(id, zoomFactor);
                        break;
                    case FloorObjectType.RemoveWall:
                        break;
                }
            }
            catch (System.Exception)
            {
            }
            return floorObject;
        }
        /// <summary>
        /// This function returns the data row associated with the specified id.
        /// </summary>
        /// <param name="id">The unique id of the floor object.</param>
        /// <returns></returns>
        public FloorObjectDataRow GetFloorObjectRow(string id)
        {
            // Returns the base row class only; type-specific columns need the two-argument
            // overload or one of the typed row constructors.
            return new FloorObjectDataRow(id, this.DBFactory);
        }
        /// <summary>
        /// This function returns the data row associated with the specified id.
        /// </summary>
        /// <param name="id">The unique id of the floor object.</param>
        /// <param name="floorObjectType">The type of the floor object.</param>
        /// <returns></returns>
        public FloorObjectDataRow GetFloorObjectRow(string id, FloorObjectType floorObjectType)
        {
            // Keyed by id alone and copies no object values, unlike
            // GetFloorObjectRow(FloorObject). Types without a case, Room for instance, get the
            // base FloorObjectDataRow rather than null. Null is returned only when a constructor
            // throws, after the error is logged.
            try
            {
                switch (floorObjectType)
                {
                    case FloorObjectType.Door:
                        return new DoorRow(id, this.DBFactory);
                    case FloorObjectType.Equipment:
                        return new EquipmentRow(id, this.DBFactory);
                    case FloorObjectType.Image:
                        return new ImageRow(id, this.DBFactory);
                    case FloorObjectType.IrregularShape:
                        return new ShapeRow(id, this.DBFactory);
                    case FloorObjectType.DryingChamber:
                        return new DryingChamberRow(id, this.DBFactory);
                    case FloorObjectType.Line:
                        return new LineRow(id, this.DBFactory);
                    case FloorObjectType.MoistureArea:
                        return new MoistureAreaRow(id, this.DBFactory);
                    case FloorObjectType.PartitionWall:
                        return new PartitionWallRow(id, this.DBFactory);
                    case FloorObjectType.RemoveWall:
                        return new MissingWallRow(id, this.DBFactory);
                    case FloorObjectType.Stairway:
                        return new StairRow(id, this.DBFactory);
                    case FloorObjectType.Text:
                        return new TextRow(id, this.DBFactory);
                    default:
                        return new FloorObjectDataRow(id, this.DBFactory);
                }
            }
            catch (System.Exception ex)
            {
                ex.LogThis();
            }
            return null;
        }
        /// <summary>
        /// This function returns the IrregularShape object of the specified id.
        /// </summary>
        /// <param name="id">The unique id of the IrregularShape object.</param>
        /// <param name="zoomFactor">The zoom factor for the IrregularShape object.</param>
        /// <returns></returns>
        public IrregularShape CreateShape(string id, float zoomFactor)
        {
            // Returns null when no stored row has this id (IsExists is false) or when loading
            // throws.
            try
            {
                ShapeRow shapeRow = new ShapeRow(id, this.DBFactory);
                if (shapeRow.IsExists)
                    return this.CreateShape(shapeRow, zoomFactor);
            }
            catch (System.Exception ex)
            {
                ex.LogThis();
            }
            return null;
        }
        /// <summary>
        /// This function returns the IrregularShape object for the specified data row and zoom factor.
        /// </summary>
        /// <param name="row">The ShapeRow object.</param>
        /// <param name="zoomFactor">The zoom factor for the IrregularShape object.</param>
        /// <returns></returns>
        public IrregularShape CreateShape(ShapeRow row, float zoomFactor)
        {
            // Copies the stored fields onto a new IrregularShape at the given zoom, then rebuilds
            // the outline from the wall rows in their stored order. Only AreaHeight is taken from
            // the recomputed dimensions; the shape's position and size come from the wall
            // endpoints passed to AddPoint.
            FloorObjectDimensions dimensions = null;
            try
            {
                dimensions = new FloorObjectDimensions(zoomFactor);
                dimensions.Update(row);
                IrregularShape irregularShape = new IrregularShape(zoomFactor);
                irregularShape.FloorId = row.FloorId;
                irregularShape.IsExists = true;
                irregularShape.UniqueId = row.Id;
                irregularShape.Text = row.Name;
                irregularShape.Description = row.Description;
                irregularShape.Dimensions.AreaHeight.Dimension = dimensions.AreaHeight.Dimension;
                irregularShape.Id = row.LongId;
                irregularShape.AreaType = row.AreaType;
                irregularShape.Closed = row.Closed;
                irregularShape.BackgroundColor = row.BackColor;
                irregularShape.AffectedLinearFeetPercent = row.AffectedLinearFeetPercent;
                irregularShape.AffectedSquareFeetPercent = row.AffectedSquareFeetPercent;
                FloorObjectDataRow floorObjectRow = new FloorObjectDataRow(irregularShape.UniqueId, this.DBFactory);
                FloorObjectWalls walls = row.Walls;
                // The last wall gets true as AddPoint's final argument. With four walls, i runs 0
                // to 3 and only i = 3 passes true. With no wall rows, lastWallIndex is -1, the
                // loop does not run, and the shape has no points.
                int lastWallIndex = walls.Count - 1;
                for (int i = 0; i <= lastWallIndex; i++)
                {
                    FloorObjectWall wallRow = walls[i];
                    // Links each wall record to a base row for the shape's id; CreateDryingChamber
                    // and CreateMoistureArea do not set this link.
                    wallRow.ParentObject = floorObjectRow;
                    Wall wall = irregularShape.AddPoint(wallRow.X1, wallRow.Y1, wallRow.X2, wallRow.Y2, lastWallIndex.Equals(i));
                    wall.UniqueId = wallRow.Id;
                    wall.Width.Dimension = wallRow.Width;
                    wall.WallWidthInInches = wallRow.Thickness;
                    // The stored height in inches is converted to an Int32 for the wall's
                    // Height.TotalInches.
                    wall.Height.TotalInches = Convert.ToInt32(wallRow.WallHeightInInches);
                }
                return irregularShape;
            }
            catch (System.Exception ex)
            {
                ex.LogThis();
            }
            return null;
        }
        /// <summary>
        /// This function returns the DryingChamber object of the specified id.
        /// </summary>
        /// <param name="id">The unique id of the DryingChamber object.</param>
        /// <param name="zoomFactor">The zoom factor for the DryingChamber object.</param>
        /// <returns></returns>
        public DryingChamber CreateDryingChamber(string id, float zoomFactor)
        {
            try
            {
                DryingChamberRow chamberRow = new DryingChamberRow(id, this.DBFactory);
                // Same pattern as CreateShape(string, float): null when the id has no stored row
                // or loading throws.
                if (chamberRow.IsExists)
                    return this.CreateDryingChamber(chamberRow, zoomFactor);
            }
            catch (System.Exception ex)
            {
                ex.LogThis();
            }
            return null;
        }
        /// <summary>
        /// This function returns the DryingChamber object for the specified data row and zoom factor.
        /// </summary>
        /// <param name="row">The DryingChamberRow object.</param>
        /// <param name="zoomFactor">The zoom factor for the DryingChamber object.</param>
        /// <returns></returns>
        public DryingChamber CreateDryingChamber(DryingChamberRow row, float zoomFactor)
        {
            // Follows CreateShape(ShapeRow, float) but copies no affected-percent values and does
            // not link wall records to a parent row. The outline is rebuilt wall by wall, with
            // only the last wall flagged.
            FloorObjectDimensions dimensions = null;
            try
            {
                dimensions = new FloorObjectDimensions(zoomFactor);
                dimensions.Update(row);
                DryingChamber dc = new DryingChamber(zoomFactor);
                dc.FloorId = row.FloorId;
                dc.IsExists = true;
                dc.UniqueId = row.Id;
                dc.Text = row.Name;
                dc.Description = row.Description;
                dc.Dimensions.AreaHeight.Dimension = dimensions.AreaHeight.Dimension;
                dc.Id = row.LongId;
                dc.AreaType = row.AreaType;
                dc.Closed = row.Closed;
                dc.BackgroundColor = row.BackColor;

                FloorObjectWalls walls = row.Walls;
                int lastWallIndex = walls.Count - 1;
                for (int i = 0; i <= lastWallIndex; i++)
                {
                    FloorObjectWall wallRow = walls[i];
                    Wall wall = dc.AddPoint(wallRow.X1, wallRow.Y1, wallRow.X2, wallRow.Y2, lastWallIndex.Equals(i));
                    wall.UniqueId = wallRow.Id;
                    wall.Width.Dimension = wallRow.Width;
                    wall.WallWidthInInches = wallRow.Thickness;
                    wall.Height.TotalInches = Convert.ToInt32(wallRow.WallHeightInInches);
                }
                return dc;
            }
            catch (System.Exception ex)
            {
                ex.LogThis();
            }
            return null;
        }
        /// <summary>
        /// This function returns the Stairway object of the specified id.
        /// </summary>
        /// <param name="id">The unique id of the Stairway object.</param>
        /// <param name="zoomFactor">The zoom factor for the Stairway object.</param>
        /// <returns></returns>
        public Stairway CreateStairWay(string id, float zoomFactor)
        {
            try
            {
                StairRow stairRow = new StairRow(id, this.DBFactory);
                // Null when the id has no stored row or loading throws.
                if (stairRow.IsExists)
                    return this.CreateStairWay(stairRow, zoomFactor);
            }
            catch (System.Exception ex)
            {
                ex.LogThis();
            }
            return null;
        }
        /// <summary>
        /// This function returns the Stairway object for the specified data row and zoom factor.
        /// </summary>
        /// <param name="row">The StairRow object.</param>
        /// <param name="zoomFactor">The zoom factor for the Stairway object.</param>
        /// <returns></returns>
        public Stairway CreateStairWay(StairRow row, float zoomFactor)
        {
            // Unlike the polygon objects, a stairway is placed by its constructor: Left and Top in
            // pixels, Width and Length as Dimension values, and the row name as its text. The four
            // wall thicknesses are then restored in the order SaveStairProperties wrote them. If
            // the new stairway has fewer than four walls, the indexing throws, the error is
            // logged, and null is returned.
            FloorObjectDimensions dimensions = null;
            try
            {
                dimensions = new FloorObjectDimensions(zoomFactor);
                dimensions.Update(row);
                Stairway stairwayObject = new Stairway(dimensions.Left.Pixel,
                    dimensions.Top.Pixel, dimensions.Width.Dimension, dimensions.Length.Dimension, row.Name, zoomFactor);
                stairwayObject.FloorId = row.FloorId;
                stairwayObject.IsExists = true;
                stairwayObject.UniqueId = row.Id;
                stairwayObject.Description = row.Description;
                stairwayObject.Dimensions.AreaHeight.Dimension = dimensions.AreaHeight.Dimension;
                stairwayObject.Id = row.LongId;
                stairwayObject.Degree = row.Degree;
                stairwayObject.Steps = row.Steps;
                stairwayObject.Type = row.StairStyle;
                stairwayObject.BackgroundColor = row.BackColor;
                stairwayObject.AffectedLinearFeetPercent = row.AffectedLinearFeetPercent;
                stairwayObject.AffectedSquareFeetPercent = row.AffectedSquareFeetPercent;
                stairwayObject.Walls[0].WallWidthInInches = row.Thickness0;
                stairwayObject.Walls[1].WallWidthInInches = row.Thickness1;
                stairwayObject.Walls[2].WallWidthInInches = row.Thickness2;
                stairwayObject.Walls[3].WallWidthInInches = row.Thickness3;
                return stairwayObject;
            }
            catch (System.Exception ex)
            {
                ex.LogThis();
            }
            return null;
        }
        /// <summary>
        /// This function returns the BFLine object for the specified data row and zoom factor.
        /// </summary>
        /// <param name="row">The LineRow object.</param>
        /// <param name="zoomFactor">The zoom factor for the BFLine object.</param>
        /// <returns></returns>
        public BFLine CreateLine(LineRow row, float zoomFactor)
        {
            // A line is built from pixel values for all four measures, Left, Top, Width and
            // Length, while CreateStairWay passes Width and Length as Dimension values. Beyond the
            // common fields only ShowPointer is restored.
            FloorObjectDimensions dimensions = null;
            try
            {
                dimensions = new FloorObjectDimensions(zoomFactor);
                dimensions.Update(row);
                BFLine lineObject = new BFLine(dimensions.Left.Pixel,
                    dimensions.Top.Pixel, dimensions.Width.Pixel, dimensions.Length.Pixel, zoomFactor);
                lineObject.FloorId = row.FloorId;
                lineObject.IsExists = true;
                lineObject.UniqueId = row.Id;
                lineObject.Description = row.Description;
                lineObject.Dimensions.AreaHeight.Dimension = dimensions.AreaHeight.Dimension;
                lineObject.ShowPointer = row.Pointer;
                return lineObject;
            }
            catch (System.Exception ex)
            {
                ex.LogThis();
            }
            return null;
        }
        /// <summary>
        /// This function returns the BFText object for the specified data row and zoom factor.
        /// </summary>
        /// <param name="row">The TextRow object.</param>
        /// <param name="zoomFactor">The zoom factor for the BFText object.</param>
        /// <returns></returns>
        public BFText CreateText(TextRow row, float zoomFactor)
        {
            // Text objects are placed by their Left and Top pixels and take the row name as their
            // text. No size is passed; colors and font are restored after construction.
            FloorObjectDimensions dimensions = null;
            try
            {
                dimensions = new FloorObjectDimensions(zoomFactor);
                dimensions.Update(row);
                BFText bfTextObject = new BFText(dimensions.Left.Pixel, dimensions.Top.Pixel, row.Name, zoomFactor);
                bfTextObject.FloorId = row.FloorId;
                bfTextObject.IsExists = true;
                bfTextObject.UniqueId = row.Id;
                bfTextObject.Description = row.Description;
                bfTextObject.Dimensions.AreaHeight.Dimension = dimensions.AreaHeight.Dimension;
                bfTextObject.ForeColor = row.ForeColor;
                bfTextObject.BackgroundColor = row.BackColor;
                bfTextObject.BorderColor = row.BorderColor;
                bfTextObject.Font = row.Font;
                return bfTextObject;
            }
            catch (System.Exception ex)
            {
                ex.LogThis();
            }
            return null;
        }
        /// <summary>
        /// This function returns the ImageSource object for the specified data row and zoom factor.
        /// </summary>
        /// <param name="row">The ImageRow object.</param>
        /// <param name="zoomFactor">The zoom factor for the ImageSource object.</param>
        /// <returns></returns>
        public ImageSource CreateImage(ImageRow row, float zoomFactor)
        {
            // Images are placed by their Left and Top pixels; beyond the common fields only
            // ImageIndex is restored.
            FloorObjectDimensions dimensions = null;
            try
            {
                dimensions = new FloorObjectDimensions(zoomFactor);
                dimensions.Update(row);
                ImageSource imageObject = new ImageSource(dimensions.Left.Pixel, dimensions.Top.Pixel, zoomFactor);
                imageObject.FloorId = row.FloorId;
                imageObject.IsExists = true;
                imageObject.UniqueId = row.Id;
                imageObject.Description = row.Description;
                imageObject.Dimensions.AreaHeight.Dimension = dimensions.AreaHeight.Dimension;
                imageObject.ImageIndex = row.ImageIndex;
                return imageObject;
            }
            catch (System.Exception ex)
            {
                ex.LogThis();
            }
            return null;
        }
        /// <summary>
        /// This function returns the wall index which is the parent for the wall within a floor object being created.
        /// </summary>
        /// <param name="parentWallIndex">The wall index which is the parent for the wall within a floor object being created.</param>
        /// <param name="side">The wall side.</param>
        /// <returns></returns>
        private int GetParentWallIndex(int parentWallIndex, WallSide side)
        {
            // A negative stored index is replaced by the index FloorObject.GetParentWallIndex
            // gives for the side; a stored 2 is returned as 2. If the lookup throws, the result
            // stays 0.
            int parentIndex = 0;
            try
            {
                if (parentWallIndex < 0)
                    parentIndex = FloorObject.GetParentWallIndex(side);
                else
                    parentIndex = parentWallIndex;
            }
            catch (System.Exception ex)
            {
                ex.LogThis();
            }
            return parentIndex;
        }
        /// <summary>
        /// This function returns the Door object for the specified data row and zoom factor.
        /// </summary>
        /// <param name="row">The DoorRow object.</param>
        /// <param name="zoomFactor">The zoom factor for the Door object.</param>
        /// <returns></returns>
        public Door CreateDoor(FloorObject parentObject, DoorRow row, float zoomFactor)
        {
            // Rebuilds a door under a parent, loading the parent through
            // CreateFloorObject(row.ParentId) when none is given; if that yields null, so does
            // this method. The door gets its wall index and is added to the parent before
            // CreateWalls and AdjustToParent run. It is returned only when CreateWalls produced a
            // CurrentWall; otherwise the method returns null.
            try
            {
                if (parentObject == null)
                    parentObject = this.CreateFloorObject(row.ParentId, zoomFactor);
                if (parentObject != null)
                {
                    FloorObjectDimensions dimensions = new FloorObjectDimensions(zoomFactor);
                    dimensions.Update(row);
                    int parentIndex = GetParentWallIndex(row.ParentWallIndex, row.Side);
                    int currentIndex = row.CurrentWallIndex;
                    Door doorObject = new Door(parentIndex, zoomFactor);
                    doorObject.FloorId = row.FloorId;
                    doorObject.CurrentWallIndex = currentIndex;
                    parentObject.AddObject(doorObject);
                    doorObject.IsExists = true;
                    doorObject.UniqueId = row.Id;
                    doorObject.Description = row.Description;
                    doorObject.Dimensions.AreaHeight.Dimension = dimensions.AreaHeight.Dimension;
                    doorObject.CreateWalls(dimensions.Left.Pixel, dimensions.Top.Pixel, dimensions.Width.Dimension, dimensions.Length.Dimension);
                    if (doorObject.CurrentWall != null)
                    {
                        doorObject.CurrentWall.Width.Dimension = row.DoorWidth;
                        doorObject.Type = row.Style;
                        doorObject.Degree = row.Degree;
                        doorObject.Dimensions.DistanceFromLeft.Dimension = row.DistanceFromLeft;
                        doorObject.IsWindow = row.IsWindow;
                        // Windows take their height from BaseHeight and doors from Height.
                        // SaveDoorProperties writes the same AreaHeight to both, so the choice
                        // only matters for rows whose two columns differ.
                        if (doorObject.IsWindow)
                            doorObject.Dimensions.AreaHeight.Dimension = row.BaseHeight;
                        else
                            doorObject.Dimensions.AreaHeight.Dimension = row.Height;
                        // Called after width, style, offset and height are restored, so it works
                        // on the final stored values.
                        doorObject.AdjustToParent();
                        return doorObject;
                    }
                }
            }
            catch (System.Exception ex)
            {
                ex.LogThis();
            }
            return null;
        }
        /// <summary>
        /// This function returns the MissingWall object for the specified data row and zoom factor.
        /// </summary>
        /// <param name="row">The MissingWallRow object.</param>
        /// <param name="zoomFactor">The zoom factor for the MissingWall object.</param>
        /// <returns></returns>
        public RemoveWall CreateMissingWall(FloorObject parentObject, MissingWallRow row, float zoomFactor)
        {
            // Same loading pattern as CreateDoor, with three differences. The missing wall gets
            // its id and description before it is added to the parent, and its walls are created
            // from pixel Width and Length. There is also no check on CurrentWall: a null
            // CurrentWall throws, the error is logged, and the method returns null.
            try
            {
                if (parentObject == null)
                    parentObject = this.CreateFloorObject(row.ParentId, zoomFactor);
                if (parentObject != null)
                {
                    FloorObjectDimensions dimensions = new FloorObjectDimensions(zoomFactor);
                    dimensions.Update(row);
                    int parentIndex = GetParentWallIndex(row.ParentWallIndex, row.Side);
                    int currentIndex = row.CurrentWallIndex;
                    RemoveWall missingWall = new RemoveWall(parentIndex, zoomFactor);
                    missingWall.FloorId = row.FloorId;
                    missingWall.CurrentWallIndex = currentIndex;
                    missingWall.IsExists = true;
                    missingWall.UniqueId = row.Id;
                    missingWall.Description = row.Description;
                    missingWall.Dimensions.AreaHeight.Dimension = dimensions.AreaHeight.Dimension;
                    parentObject.AddObject(missingWall);
                    missingWall.CreateWalls(dimensions.Left.Pixel, dimensions.Top.Pixel, dimensions.Width.Pixel, dimensions.Length.Pixel);
                    missingWall.CurrentWall.Width.Dimension = row.MissingWallWidth;
                    missingWall.Dimensions.DistanceFromLeft.Dimension = row.DistanceFromLeft;
                    missingWall.AdjustToParent();
                    return missingWall;
                }
            }
            catch (System.Exception ex)
            {
                ex.LogThis();
            }
            return null;
        }
        /// <summary>
        /// This function returns the MoistureArea object of the specified id.
        /// </summary>
        /// <param name="id">The unique id of the MoistureArea object.</param>
        /// <param name="zoomFactor">The zoom factor for the MoistureArea object.</param>
        /// <returns></returns>
        public MoistureArea CreateMoistureArea(string id, float zoomFactor)
        {
            try
            {
                MoistureAreaRow moistureAreaRow = new MoistureAreaRow(id, this.DBFactory);
                // Null when the id has no stored row or loading throws.
                if (moistureAreaRow.IsExists)
                    return this.CreateMoistureArea(moistureAreaRow, zoomFactor);
            }
            catch (System.Exception ex)
            {
                ex.LogThis();
            }
            return null;
        }
        /// <summary>
        /// This function returns the MoistureArea object for the specified data row and zoom factor.
        /// </summary>
        /// <param name="row">The MoistureAreaRow object.</param>
        /// <param name="zoomFactor">The zoom factor for the MoistureArea object.</param>
        /// <returns></returns>
        public MoistureArea CreateMoistureArea(MoistureAreaRow row, float zoomFactor)
        {
            // Rebuilds a moisture area with its ParentId, AreaIndex and polygon. Walls are
            // restored with width and thickness but, unlike shapes and drying chambers, not
            // height. The area is handed this instance's DBFactory.
            FloorObjectDimensions dimensions = null;
            try
            {
                dimensions = new FloorObjectDimensions(zoomFactor);
                dimensions.Update(row);
                MoistureArea moistureArea = new MoistureArea(zoomFactor);
                moistureArea.FloorId = row.FloorId;
                moistureArea.ParentId = row.ParentId;
                moistureArea.IsExists = true;
                moistureArea.UniqueId = row.Id;
                moistureArea.Text = row.Name;
                moistureArea.Description = row.Description;
                moistureArea.Dimensions.AreaHeight.Dimension = dimensions.AreaHeight.Dimension;
                moistureArea.AreaIndex = row.AreaIndex;

                FloorObjectWalls walls = row.Walls;
                int lastWallIndex = walls.Count - 1;
                for (int i = 0; i <= lastWallIndex; i++)
                {
                    FloorObjectWall wallRow = walls[i];
                    Wall wall = moistureArea.AddPoint(wallRow.X1, wallRow.Y1, wallRow.X2, wallRow.Y2, lastWallIndex.Equals(i));
                    wall.UniqueId = wallRow.Id;
                    wall.Width.Dimension = wallRow.Width;
                    wall.WallWidthInInches = wallRow.Thickness;
                }
                moistureArea.DbFactory = this.DBFactory;
                return moistureArea;
            }
            catch (System.Exception ex)
            {
                ex.LogThis();
            }
            return null;
        }
        /// <summary>
        /// Scans every point of every object and returns four BFPoint references in the order minX,
        /// minY, maxX, maxY, each being the point that holds that extreme. Example: points (5,9),
        /// (2,4) and (7,1) give minX (2,4), minY (7,1), maxX (7,1) and maxY (5,9), so one point can
        /// fill two slots. Strict comparisons keep the first point found on ties. When an object's
        /// Points throws, the error is logged and the scan moves on to the next object.
        /// </summary>
        public List<BFPoint> GetMinAndMaxPoints<T>(List<T> floorObjects) where T : FloorObject
        {
            BFPoint minX = null, minY = null, maxX = null, maxY = null;
            List<BFPoint> lst = new List<BFPoint>();
            try
            {
                foreach (T floorObject in floorObjects)
                {
                    try
                    {
                        foreach (BFPoint point in floorObject.Points)
                        {
                            if (minX == null)
                            {
                                minX = point;
                                minY = point;
                                maxX = point;
                                maxY = point;
                            }
                            else
                            {
                                if (minX.X > point.X)
                                    minX = point;
                                if (minY.Y > point.Y)
                                    minY = point;
                                if (maxX.X < point.X)
                                    maxX = point;
                                if (maxY.Y < point.Y)
                                    maxY = point;
                            }
                        }
                    }
                    catch (System.Exception ex)
                    {
                        ex.LogThis();
                    }
                }
            }
            catch (System.Exception ex)
            {
                ex.LogThis();
            }
            // These four Add calls run even when the scans fail, so the list always has four
            // entries. With no points at all, or a null list, all four are null. DragObjects(List,
            // BFPoint, BFPoint) takes the first two entries.
            lst.Add(minX);
            lst.Add(minY);
            lst.Add(maxX);
            lst.Add(maxY);
            return lst;
        }
        /// <summary>
        /// This function drags the specified array of embedded floor objects horizontally and/or vertically.
        /// </summary>
        /// <param name="floorObjects">The array of embedded floor objects.</param>
        /// <param name="minX">The minimum point or the location point on X axis.</param>
        /// <param name="minY">The minimum point or the location point on Y axis.</param>
        public void DragObjects<T>(List<T> floorObjects, BFPoint minX, BFPoint minY) where T : FloorObject
        {
            // Shifts the objects so the leftmost point lands at x = 20 and the topmost at y = 20;
            // the offset is (20 - minX.X, 20 - minY.Y). For example, minX.X = 50 and minY.Y = 8
            // give (-30, 12). Nothing moves when either point is null.
            try
            {
                if (minX != null && minY != null)
                {
                    PointF p = new PointF(20f - minX.X, 20f - minY.Y);
                    this.DragObjects<T>(floorObjects, p);
                }
            }
            catch (System.Exception ex)
            {
                ex.LogThis();
            }
        }
        /// <summary>
        /// This function drags the specified array of embedded floor objects horizontally and/or vertically.
        /// </summary>
        /// <param name="floorObjects">The array of embedded floor objects.</param>
        /// <param name="p">The new location point.</param>
        public void DragObjects<T>(List<T> floorObjects, PointF p) where T : FloorObject
        {
            // Applies the same offset to every object. Rooms, images, lines, shapes, stairways,
            // texts and drying chambers use Drag(p, true). Moisture areas are converted to
            // MoistureArea and use their one-argument Drag. Doors, missing walls, partition walls
            // and equipment have no case, so this loop does not move them. Each object's failure
            // is logged on its own, so the others still move.
            try
            {
                if (floorObjects != null)
                {
                    foreach (T floorObject in floorObjects)
                    {
                        try
                        {
                            switch (floorObject.ObjectType)
                            {
                                case FloorObjectType.Room:
                                case FloorObjectType.Image:
                                case FloorObjectType.Line:
                                case FloorObjectType.IrregularShape:
                                case FloorObjectType.Stairway:
                                case FloorObjectType.Text:
                                case FloorObjectType.DryingChamber:
                                    floorObject.Drag(p, true);
                                    break;
                                case FloorObjectType.MoistureArea:
                                    MoistureArea moistureArea = (MoistureArea)Convert.ChangeType(floorObject, typeof(MoistureArea));
                                    moistureArea.Drag(p);
                                    break;
                            }
                        }
                        catch (System.Exception ex)
                        {
                            ex.LogThis();
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                ex.LogThis();
            }
        }
        public FloorObject CreateChildObject(FloorObjectDataRow row, float zoomFactor)
        {
            // Passes no parent, so the typed Create method loads the parent from row.ParentId.
            return CreateChildObject(null, row, zoomFactor);
        }
        /// <summary>
        /// This function returns the floor object for the specified data row and zoom factor.
        /// </summary>
        /// <param name="row">The FloorObjectDataRow object.</param>
        /// <param name="zoomFactor">The zoom factor for the floor object.</param>
        /// <returns></returns>
        public FloorObject CreateChildObject(FloorObject parentObject, FloorObjectDataRow row, float zoomFactor)
        {
            // Dispatches on the row's ObjectType for the four child kinds: door, missing wall,
            // partition wall and equipment; every other type returns null. The cast needs a row of
            // the matching subclass, such as one from GetFloorObjectRow(id, type). A base
            // FloorObjectDataRow makes the cast throw, which is logged, and null is returned.
            try
            {
                switch (row.ObjectType)
                {
                    case FloorObjectType.Door:
                        return this.CreateDoor(parentObject, (DoorRow)row, zoomFactor);
                    case FloorObjectType.RemoveWall:
                        return CreateMissingWall(parentObject, (MissingWallRow)row, zoomFactor);
                    case FloorObjectType.PartitionWall:
                        return CreatePartitionWall(parentObject, (PartitionWallRow)row, zoomFactor);
                    case FloorObjectType.Equipment:
                        return CreateEquipment(parentObject, (EquipmentRow)row, zoomFactor);
                }
            }
            catch (System.Exception ex)
            {
                ex.LogThis();
            }
            return null;
        }

        /// <summary>
        /// This function returns the Equipment object for the specified data row and zoom factor.
        /// </summary>
        /// <param name="row">The EquipmentRow object.</param>
        /// <param name="zoomFactor">The zoom factor for the Equipment object.</param>
        /// <returns></returns>
        public Equipment CreateEquipment(FloorObject parentObject, EquipmentRow row, float zoomFactor)
        {
            // Builds equipment of the class named by the upper-cased EquipmentType, placed at the
            // stored Left and Top pixels; unknown types become Other with the stored OtherType.
            // Unlike SaveEquipmentProperties, this switch has its own RESCUEMAT case. A null
            // parent is loaded from row.ParentId, and if none results, null is returned.
            try
            {
                if (parentObject == null)
                    parentObject = this.CreateFloorObject(row.ParentId, zoomFactor);
                if (parentObject != null)
                {
                    FloorObjectDimensions dimensions = new FloorObjectDimensions(zoomFactor);
                    dimensions.Update(row);
                    Equipment equipment = null;
                    switch (row.EquipmentType.ToUpper())
                    {
                        case "AIRMOVER":
                            equipment = new AirMover(row.AirMoverType, dimensions.Left.Pixel, dimensions.Top.Pixel, row.Name, zoomFactor);
                            break;
                        case "DEHUMIDIFIER":
                            equipment = new Dehumidifier(dimensions.Left.Pixel, dimensions.Top.Pixel, row.Name, zoomFactor);
                            break;
                        case "RESCUEMAT":
                            equipment = new RescueMat(dimensions.Left.Pixel, dimensions.Top.Pixel, row.Name, zoomFactor);
                            break;
                        case "AIRSCRUBBER":
                            equipment = new AirScrubber(dimensions.Left.Pixel, dimensions.Top.Pixel, row.Name, zoomFactor);
                            break;
                        case "OTHER":
                        default:
                            equipment = new Other(dimensions.Left.Pixel, dimensions.Top.Pixel, row.Name, zoomFactor);
                            Other other = equipment as Other;
                            other.OtherType = row.OtherType;
                            break;
                    }
                    // Active is copied from the row, so stopped or deactivated equipment still
                    // loads and carries its stored flag.
                    equipment.Active = row.Active;
                    equipment.StartedAt = row.StartedAt;
                    equipment.StoppedAt = row.StoppedAt;
                    equipment.Label = row.Label;
                    equipment.Barcode = row.Barcode;
                    equipment.FloorId = row.FloorId;
                    equipment.ParentId = row.ParentId;
                    equipment.SubType = row.SubType;
                    equipment.IsExists = true;
                    equipment.UniqueId = row.Id;
                    equipment.Description = row.Description;
                    equipment.BackgroundColor = row.BackColor;
                    equipment.Dimensions.AreaHeight.Dimension = dimensions.AreaHeight.Dimension;
                    // Equipment is attached with AddEquipment, not the AddObject used for doors,
                    // missing walls and partition walls.
                    parentObject.AddEquipment(equipment);
                    return equipment;
                }
            }
            catch (System.Exception ex)
            {
                ex.LogThis();
            }
            return null;
        }

        public Equipment CreateEquipment(string equipmentType, DataRow row)
        {
            // Builds unplaced equipment at (0, 0) and zoom 100 from a data row, picking the class
            // by the upper-cased equipmentType and accepting ASCR as well as AIRSCRUBBER for air
            // scrubbers. Each class gets a fixed short name in its constructor. If equipmentType
            // is null, ToUpper throws, the error is logged, and null is returned.
            float zoomFactor = 100;
            Equipment equipment = null;
            try
            {
                string categoryName = DataBlock.GetRowValue(row, "ENTITY_CATEGORY_NAME");
                switch (equipmentType.ToUpper())
                {
                    case "AIRMOVER":
                        AirMoverTypes airMoverType = AirMoverTypes.Normal;
                        // Enum.Parse here is case-sensitive. A category name that matches no
                        // AirMoverTypes member, or is null, leaves the type at Normal.
                        try
                        {
                            airMoverType = (AirMoverTypes)Enum.Parse(typeof(AirMoverTypes), categoryName);
                        }
                        catch
                        {
                        }

                        equipment = new AirMover(airMoverType, 0, 0, "A", zoomFactor);
                        break;
                    case "DEHUMIDIFIER":
                        equipment = new Dehumidifier(0, 0, "D", zoomFactor);
                        break;
                    case "RESCUEMAT":
                        equipment = new RescueMat(0, 0, "R/M", zoomFactor);
                        break;
                    case "AIRSCRUBBER":
                    case "ASCR":
                        equipment = new AirScrubber(0, 0, "S", zoomFactor);
                        break;
                    case "OTHER":
                    default:
                        // Other types take their OtherType from ENTITY_CATEGORY_CODE, not from the
                        // category name used for EquipmentCode and SubType below.
                        string otherType = DataBlock.GetRowValue(row, "ENTITY_CATEGORY_CODE");
                        equipment = new Other(otherType, 0, 0, "O", zoomFactor);
                        Other other = equipment as Other;
                        other.OtherType = otherType;
                        break;
                }


                // NOTE becomes both Description and Label, ENTITY_CATEGORY_NAME becomes both
                // EquipmentCode and SubType, and Text is the type string as passed, before
                // upper-casing. The data row itself is kept on the object.
                string description = DataBlock.GetRowValue(row, "NOTE");
                equipment.Row = row;
                equipment.Text = equipmentType;
                equipment.EquipmentCode = categoryName;
                equipment.SubType = categoryName;
                // StartedAt is the text of PADResources' default date, not the current time.
                equipment.StartedAt = PADResources.GetDefaultDateTime().ToString();
                equipment.Description = description;
                equipment.Barcode = DataBlock.GetRowValue(row, "BARCODE");
                equipment.Label = description;
                equipment.Active = true;
                return equipment;
            }
            catch (System.Exception ex)
            {
                ex.LogThis();
            }
            return null;
        }

        /// <summary>
        /// New equipment of its type (an Other of that type when it has no class of its own) with this name, started
        /// at the default time: the franchise's equipment and the equipment the scan-in dialog places.
        /// </summary>
        public static Equipment CreateEquipment(string equipmentType, string name)
        {
            // This switch has no RESCUEMAT case, so that type becomes an Other carrying the type
            // text, and air movers are always created with AirMoverTypes.Other. There is no try
            // block, so a null equipmentType throws to the caller.
            Equipment equipment;
            switch (equipmentType.ToUpper())
            {
                case "AIRMOVER": equipment = new AirMover(AirMoverTypes.Other, 0, 0, name, 100f); break;
                case "DEHUMIDIFIER": equipment = new Dehumidifier(0, 0, name, 100f); break;
                case "AIRSCRUBBER": equipment = new AirScrubber(0, 0, name, 100f); break;
                default: equipment = new Other(equipmentType, 0, 0, name, 100f); break;
            }
            equipment.StartedAt = PADResources.GetDefaultDateTime().ToString();
            return equipment;
        }
        /// <summary>
        /// This function returns the PartitionWall object for the specified data row and zoom factor.
        /// </summary>
        /// <param name="row">The PartitionWallRow object.</param>
        /// <param name="zoomFactor">The zoom factor for the PartitionWall object.</param>
        /// <returns></returns>
        public PartitionWall CreatePartitionWall(FloorObject parentObject, PartitionWallRow row, float zoomFactor)
        {
            // Rebuilds a partition wall inside its parent; the parent is passed to the constructor
            // and the partition is added with AddObject before its segments are restored. Each
            // stored segment's four coordinates are turned into pixels at the zoom through
            // FloorObjectDimension, then into BFPoints. A Wall with WallSide.None is appended with
            // its id, width and thickness. AdjustToParent runs once all segments exist.
            try
            {
                if (parentObject == null)
                    parentObject = this.CreateFloorObject(row.ParentId, zoomFactor);
                if (parentObject != null)
                {
                    FloorObjectDimensions dimensions = new FloorObjectDimensions(zoomFactor);
                    dimensions.Update(row);
                    PartitionWall partition = new PartitionWall(parentObject, zoomFactor);
                    partition.FloorId = row.FloorId;
                    partition.ParentId = row.ParentId;
                    partition.IsExists = true;
                    partition.UniqueId = row.Id;
                    partition.Description = row.Description;
                    partition.Text = row.Name;
                    partition.Dimensions.AreaHeight.Dimension = dimensions.AreaHeight.Dimension;
                    parentObject.AddObject(partition);
                    FloorObjectWalls walls = row.Walls;
                    int lastWallIndex = walls.Count - 1;
                    for (int i = 0; i <= lastWallIndex; i++)
                    {
                        FloorObjectWall wallrow = walls[i];
                        FloorObjectDimension x1 = new FloorObjectDimension(wallrow.X1, zoomFactor);
                        FloorObjectDimension x2 = new FloorObjectDimension(wallrow.X2, zoomFactor);
                        FloorObjectDimension y1 = new FloorObjectDimension(wallrow.Y1, zoomFactor);
                        FloorObjectDimension y2 = new FloorObjectDimension(wallrow.Y2, zoomFactor);
                        BFPoint start = new BFPoint(x1.Pixel, y1.Pixel, zoomFactor);
                        BFPoint end = new BFPoint(x2.Pixel, y2.Pixel, zoomFactor);
                        Wall wall = new Wall(start, end, WallSide.None, zoomFactor);
                        wall.UniqueId = wallrow.Id;
                        wall.Width.Dimension = wallrow.Width;
                        wall.WallWidthInInches = wallrow.Thickness;
                        // Segments are added straight to Walls rather than through AddPoint, so no
                        // segment is flagged as the last one the way shape outlines are.
                        partition.Walls.Add(wall);
                    }
                    partition.AdjustToParent();
                    return partition;
                }
            }
            catch (System.Exception ex)
            {
                ex.LogThis();
            }
            return null;
        }
        /// <summary>
        /// This function deserilizes all the FloorObjectDataRow sub objects.
        /// </summary>
        /// <typeparam name="T">The subclass of type FloorObjectDataRow.</typeparam>
        /// <param name="parentObject">The parent FloorObject object.</param>
        /// <param name="table">The table object containing the list of sub-objects.</param>
        public void CreateChildObjects<T>(FloorObject parentObject, FloorObjectTable<T> table) where T : FloorObjectDataRow, new()
        {
            // Creates each row's child under parentObject at the parent's zoom. The returned
            // objects are not collected, because each child Create method adds its result to the
            // parent itself. A null parent throws on ZoomFactor, and the error is logged.
            try
            {
                foreach (T row in table)
                {
                    this.CreateChildObject(parentObject, row, parentObject.ZoomFactor);
                }
            }
            catch (System.Exception ex)
            {
                ex.LogThis();
            }
        }
        #endregion

        public static bool IsEquipmentStopped(string equipmentId, GenericDataFactory dbFactory)
        {
            // True only when a stored row exists and its StoppedAt text is non-empty; an unknown
            // id gives false. After ResetEquipmentStoppedTimestamp clears StoppedAt, this returns
            // false.
            EquipmentRow row = new EquipmentRow(equipmentId, dbFactory);
            if (row.IsExists)
                return !String.IsNullOrEmpty(row.StoppedAt);
            else
                return false;
        }
        public static void ActivateOrDeActivateFloorObject(string floorObjectId, GenericDataFactory dbFactory)
        {
            try
            {
                // Equipment is always deactivated through its row and Save, never reactivated, and
                // its property and wall rows are not touched. Every other type is switched: an
                // active row goes through DeActivateFloorObject and an inactive one through
                // ActivateFloorObject.
                FloorObjectDataRow row = new FloorObjectDataRow(floorObjectId, dbFactory);
                EquipmentRow equipmentRow = null;
                switch (row.ObjectType)
                {
                    case FloorObjectType.Equipment:
                        equipmentRow = new EquipmentRow(floorObjectId, dbFactory);
                        equipmentRow.Active = false;
                        equipmentRow.Save();
                        break;
                    default:
                        if (row.Active)
                            DeActivateFloorObject(floorObjectId, dbFactory);
                        else
                            ActivateFloorObject(floorObjectId, dbFactory);
                        break;
                }
            }
            catch (System.Exception ex)
            {
                ex.LogThis();
            }
        }
        /// <summary>
        /// This function activates the specified floor object.
        /// </summary>
        /// <param name="floorObjectId">The unique ID of the floor object.</param>
        /// <param name="dbFactory">The GenericDataFactory object to connect to the database.</param>
        public static void ActivateFloorObject(string floorObjectId, GenericDataFactory dbFactory)
        {
            try
            {
                // Reactivates the object's own row by UniqueId, plus the property and wall rows
                // whose ParentId is that id, stamping user and time. Child floor objects and
                // moisture data stay as they are.
                string active = "1";
                string userId = dbFactory.CurrentUserId.ToString();
                string updateDT = System.DateTime.Now.ToString();
                string sql = @"Update FloorObject 
                                      Set Active = {0},
                                      UPDATE_USER_ID = {1},
                                      UPDATE_DT = '{2}' 
                                      Where UniqueId ='{3}'";
                sql = String.Format(sql, active, userId, updateDT, EscapeSqlValue(floorObjectId));
                dbFactory.ExecuteNonQuery(sql);
                sql = @"Update FloorObjectProperties 
                               Set Active = {0},
                               UPDATE_USER_ID = {1},
                               UPDATE_DT = '{2}' 
                               Where ParentId ='{3}'";
                sql = String.Format(sql, active, userId, updateDT, EscapeSqlValue(floorObjectId));
                dbFactory.ExecuteNonQuery(sql);
                sql = @"Update FloorObjectWalls 
                               Set Active = {0},
                               UPDATE_USER_ID = {1},
                               UPDATE_DT = '{2}' 
                               Where ParentId ='{3}'";
                sql = String.Format(sql, active, userId, updateDT, EscapeSqlValue(floorObjectId));
                dbFactory.ExecuteNonQuery(sql);
            }
            catch (System.Exception ex)
            {
                ex.LogThis();
            }
        }
        /// <summary>
        /// This function deactivates the specified floor object and its child floor objects or subobjects.
        /// </summary>
        /// <param name="floorObjectId">The unique ID of the floor object.</param>
        /// <param name="dbFactory">The GenericDataFactory object to connect to the database.</param>
        public static void DeActivateFloorObject(string floorObjectId, GenericDataFactory dbFactory)
        {
            try
            {
                // The same three statements as ActivateFloorObject, with Active 0. Only the
                // object's row and its direct property and wall rows change. Rows beneath other
                // objects that point to this id are reached by DeactivateChildRecords, which keys
                // on inactive parents.
                string active = "0";
                string userId = dbFactory.CurrentUserId.ToString();
                string updateDT = System.DateTime.Now.ToString();
                string sql = @"Update FloorObject 
                                      Set Active = {0},
                                      UPDATE_USER_ID = {1},
                                      UPDATE_DT = '{2}' 
                                      Where UniqueId ='{3}'";
                sql = String.Format(sql, active, userId, updateDT, EscapeSqlValue(floorObjectId));
                dbFactory.ExecuteNonQuery(sql);
                sql = @"Update FloorObjectProperties 
                               Set Active = {0},
                               UPDATE_USER_ID = {1},
                               UPDATE_DT = '{2}' 
                               Where ParentId ='{3}'";
                sql = String.Format(sql, active, userId, updateDT, EscapeSqlValue(floorObjectId));
                dbFactory.ExecuteNonQuery(sql);
                sql = @"Update FloorObjectWalls 
                               Set Active = {0},
                               UPDATE_USER_ID = {1},
                               UPDATE_DT = '{2}' 
                               Where ParentId ='{3}'";
                sql = String.Format(sql, active, userId, updateDT, EscapeSqlValue(floorObjectId));
                dbFactory.ExecuteNonQuery(sql);
            }
            catch (System.Exception ex)
            {
                ex.LogThis();
            }
        }
        /// <summary>
        /// This function updates the label of the specified equipment.
        /// </summary>
        /// <param name="equipmentId">The unique ID of the equipment object.</param>
        /// <param name="labelText">The new label text.</param>
        /// <param name="dbFactory">The GenericDataFactory object to connect to the database.</param>
        public static void UpdateEquipmentLabel(string equipmentId, string labelText, GenericDataFactory dbFactory)
        {
            try
            {
                // The label is saved only when the row exists; an unknown id does nothing.
                EquipmentRow row = new EquipmentRow(equipmentId, dbFactory);
                if (row.IsExists)
                {
                    row.Label = labelText;
                    row.Save();
                }
            }
            catch (System.Exception ex)
            {
                ex.LogThis();
            }
        }
        /// <summary>
        /// This function updates the barcode of the specified equipment.
        /// </summary>
        /// <param name="equipmentId">The unique ID of the equipment object.</param>
        /// <param name="barcode">The new barcode text.</param>
        /// <param name="dbFactory">The GenericDataFactory object to connect to the database.</param>
        public static void UpdateEquipmentBarcode(string equipmentId, string barcode, GenericDataFactory dbFactory)
        {
            try
            {
                // The barcode is saved only when the row exists; an unknown id does nothing.
                EquipmentRow row = new EquipmentRow(equipmentId, dbFactory);
                if (row.IsExists)
                {
                    row.Barcode = barcode;
                    row.Save();
                }
            }
            catch (System.Exception ex)
            {
                ex.LogThis();
            }
        }
        /// <summary>
        /// This function updates the barcode and the label of the specified equipment.
        /// </summary>
        /// <param name="equipmentId">The unique ID of the equipment object.</param>
        /// <param name="barcode">The new barcode value.</param>
        /// <param name="label">The new label value.</param>
        /// <param name="dbFactory">The GenericDataFactory object to connect to the database.</param>
        public static void UpdateEquipmentProperties(string equipmentId, string barcode, string label, GenericDataFactory dbFactory)
        {
            try
            {
                // Both values are written and saved together only when the row exists; an unknown
                // id does nothing.
                EquipmentRow row = new EquipmentRow(equipmentId, dbFactory);
                if (row.IsExists)
                {
                    row.Barcode = barcode;
                    row.Label = label;
                    row.Save();
                }
            }
            catch (System.Exception ex)
            {
                ex.LogThis();
            }
        }
        /// <summary>
        /// This function updates the started timestamp of the specified equipment.
        /// </summary>
        /// <param name="equipmentId">The unique ID of the equipment object.</param>
        /// <param name="timestamp">The time stamp value.</param>
        /// <param name="dbFactory">The GenericDataFactory object to connect to the database.</param>
        public static void UpdateEquipmentStartedTimestamp(string equipmentId, DateTime timestamp, GenericDataFactory dbFactory)
        {
            try
            {
                // The timestamp is stored as DateTime.ToString() text, in the current culture's
                // format.
                EquipmentRow row = new EquipmentRow(equipmentId, dbFactory);
                if (row.IsExists)
                {
                    row.StartedAt = timestamp.ToString();
                    row.Save();
                }
            }
            catch (System.Exception ex)
            {
                ex.LogThis();
            }
        }
        /// <summary>
        /// This function updates the stopped timestamp of the specified equipment.
        /// </summary>
        /// <param name="equipmentId">The unique ID of the equipment object.</param>
        /// <param name="timestamp">The time stamp value.</param>
        /// <param name="doDeactivate">The boolean value to indicate whether or not to deactivate the specified equipment.</param>
        /// <param name="dbFactory">The GenericDataFactory object to connect to the database.</param>
        public static void UpdateEquipmentStoppedTimestamp(string equipmentId, string timestamp, bool doDeactivate, GenericDataFactory dbFactory)
        {
            // Passes doUpdateStopTime = false, so a stop time already stored is kept.
            UpdateEquipmentStoppedTimestamp(equipmentId, timestamp, doDeactivate, false, dbFactory);
        }
        /// <summary>
        /// This function updates the stopped timestamp of the specified equipment.
        /// </summary>
        /// <param name="equipmentId">The unique ID of the equipment object.</param>
        /// <param name="timestamp">The time stamp value.</param>
        /// <param name="doDeactivate">The boolean value to indicate whether or not to deactivate the specified equipment.</param>
        /// <param name="doUpdateStopTime">The boolean value to indicate whether or not to update the stop time.</param>
        /// <param name="dbFactory">The GenericDataFactory object to connect to the database.</param>
        public static void UpdateEquipmentStoppedTimestamp(string equipmentId, string timestamp, bool doDeactivate, bool doUpdateStopTime, GenericDataFactory dbFactory)
        {
            try
            {
                // The stop time is written when the row has none or doUpdateStopTime is true; the
                // non-short-circuit | evaluates both sides but gives the same result as ||. For
                // example, a stored stop time with doUpdateStopTime false is kept, while
                // doDeactivate true still sets Active to false. An unknown id does nothing.
                EquipmentRow row = new EquipmentRow(equipmentId, dbFactory);
                if (row.IsExists)
                {
                    if (String.IsNullOrEmpty(row.StoppedAt) | doUpdateStopTime)
                        row.StoppedAt = timestamp;
                    if (doDeactivate)
                        row.Active = false;
                    row.Save();
                }
            }
            catch (System.Exception ex)
            {
                ex.LogThis();
            }
        }
        /// <summary>
        /// This function resets the stopped timestamp of the specified equipment.
        /// </summary>
        /// <param name="equipmentId">The unique ID of the equipment object.</param>
        /// <param name="dbFactory">The GenericDataFactory object to connect to the database.</param>
        public static void ResetEquipmentStoppedTimestamp(string equipmentId, GenericDataFactory dbFactory)
        {
            try
            {
                // Clears the stop time and reactivates the row, so IsEquipmentStopped reports
                // false afterwards.
                EquipmentRow row = new EquipmentRow(equipmentId, dbFactory);
                if (row.IsExists)
                {
                    row.StoppedAt = String.Empty;
                    row.Active = true;
                    row.Save();
                }
            }
            catch (System.Exception ex)
            {
                ex.LogThis();
            }
        }
        #endregion
        /// <summary>
        /// Backing field for DefaultAreaTypes. It is public, so callers can also read or assign it
        /// directly without going through the lazy creation.
        /// </summary>
        public AreaTypes _areaTypes;
        /// <summary>
        /// The value is created on first read from the current DBFactory and then cached, so
        /// DBFactory must be set before that first read. Assigning null makes the next read create
        /// a fresh instance.
        /// </summary>
        public AreaTypes DefaultAreaTypes
        {
            get
            {
                if (_areaTypes == null)
                    _areaTypes = new AreaTypes(this.DBFactory);
                return _areaTypes;
            }
            set
            {
                _areaTypes = value;
            }
        }
        /// <summary>
        /// Returns the next partition wall number for an area: the count of its PartitionWall
        /// children whose Active is 1 or null, plus one. Two such walls give 3, and none gives 1.
        /// Any failure, such as a null factory or a query error, also returns 1.
        /// </summary>
        public int GetPartitionWallCounter(string areaId)
        {
            try
            {
                string sql = String.Format(@"select count(*) from FloorObject where ParentId = '{0}' And Type='PartitionWall' AND IsNull(Active, 1) = 1"
                    , EscapeSqlValue(areaId));
                int count = Convert.ToInt32(this.DBFactory.ExecuteScalar(sql));
                count++;
                return count;
            }
            catch
            {
                return 1;
            }
        }
    }
}
