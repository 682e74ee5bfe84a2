/*
 * Reads and writes the wall segments of floor objects, held in the FloorObjectWalls table.
 * FloorObjectWalls loads walls for a floor or for one owning object in WallIndex order, and
 * FloorObjectWall wraps one wall with its endpoints, width and index. A wall's thickness and
 * height are not columns of its own row. They are stored as properties of the owning
 * FloorObjectDataRow under names built from WallIndex, read with fallbacks, and written only when
 * the owner is not a MoistureArea. Saves give new walls a GUID key and stamp audit user and time.
 */
using ZenveTo.BaseClasses;
using ZenveTo.FloorPlanner.DataUtil.Data;
using ZenveTo.DataLayer;
using System;

namespace ZenveTo.FloorPlanner.DataUtil
{
    public class FloorObjectWalls : BFTableRows<FloorObjectWall, FloorPlannerDataModel.FloorObjectWallsDataTable, FloorPlannerDataModel.FloorObjectWallsRow>
    {
        #region Constructors
        public FloorObjectWalls(GenericDataFactory dbFactory, string floorId)
            : base(dbFactory)
        {
            // All active walls on a floor, grouped by owner and ordered by WallIndex within each
            // owner.
            string sql = string.Format("Select * From FloorObjectWalls Where FloorId ='{0}' And IsNull(Active, 1) = 1 Order By ParentId, WallIndex", SqlLiteral.Escape(floorId));
            FillTable(sql);
        }

        public FloorObjectWalls(string parentId, GenericDataFactory dbFactory)
            : base(dbFactory)
        {
            // Active walls of one owner in WallIndex order, where a NULL Active counts as active.
            string sql = "Select * From FloorObjectWalls Where ParentId ='" + SqlLiteral.Escape(parentId) + "' And IsNull(Active, 1) = 1 Order By WallIndex";
            FillTable(sql);
        }

        public FloorObjectWalls(string parentId, bool activeItems, GenericDataFactory dbFactory)
            : base(dbFactory)
        {
            // With activeItems false, only walls stored with Active 0 are returned. With true,
            // this behaves like the constructor above.
            string sql = string.Format("Select * From FloorObjectWalls Where ParentId ='{0}' And IsNull(Active, 1) = {1} Order By WallIndex", SqlLiteral.Escape(parentId), activeItems ? "1" : "0");
            FillTable(sql);
        }
        #endregion
    }

    public class FloorObjectWall : BFTableRow<FloorPlannerDataModel.FloorObjectWallsRow, FloorPlannerDataModel.FloorObjectWallsDataTable>
    {
        /// <summary>
        /// Owning object, loaded on first use of ParentObject unless it was assigned.
        /// </summary>
        private FloorObjectDataRow _parentObject = null;

        #region Constructors
        public override void initialize()
        {
            // Walls are keyed by UniqueId alone, with user and time auditing on and the
            // transaction log off.
            AddKey("UniqueId");
            TableName = "FloorObjectWalls";
            MaintainTransactionLog = false;
            IsMaintainUpdateAndCreationUserInfo = true;
        }

        public FloorObjectWall()
            : base()
        { }

        public FloorObjectWall(FloorPlannerDataModel.FloorObjectWallsRow dr, GenericDataFactory dbfactory)
            : base(dr, dbfactory)
        { }

        public FloorObjectWall(string id, GenericDataFactory dbFactory)
            : base(dbFactory)
        {
            string sql = "Select * From FloorObjectWalls Where UniqueId ='" + SqlLiteral.Escape(id) + "'";
            SetRow(sql);
            // Id is assigned after SetRow, so the row SetRow leaves carries the requested key.
            Id = id;
        }

        public FloorObjectWall(string floorId, string parentId, string id, GenericDataFactory dbFactory)
            : base(dbFactory)
        {
            // FloorObjectDataRow.GetWall uses this form, and all three identifiers are set on the
            // row afterwards.
            string sql = "Select * From FloorObjectWalls Where FloorId ='" + SqlLiteral.Escape(floorId) + "' And ParentId ='" + SqlLiteral.Escape(parentId) + "' And UniqueId ='" + SqlLiteral.Escape(id) + "'";
            SetRow(sql);
            FloorId = floorId;
            ParentId = parentId;
            Id = id;
        }

        public FloorObjectWall(string parentId, int wallindex, GenericDataFactory dbFactory)
            : base(dbFactory)
        {
            // WallIndex is an int, so it goes into the SQL as its decimal text without quotes.
            string sql = "Select * From FloorObjectWalls Where ParentId ='" + SqlLiteral.Escape(parentId) + "' And WallIndex =" + wallindex.ToString();
            SetRow(sql);
            WallIndex = wallindex;
            ParentId = parentId;
        }
        #endregion

        public FloorObjectDataRow ParentObject
        {
            get
            {
                // Loaded from ParentId on first read and cached. Assigning a parent the caller
                // already holds avoids a separate database load for each wall.
                if (_parentObject == null)
                    _parentObject = new FloorObjectDataRow(ParentId, DBFactory);

                return _parentObject;
            }
            set
            {
                _parentObject = value;
            }
        }

        #region Properties

        public string Id
        {
            // Returns the key trimmed, or an empty string when it cannot be read.
            get { try { return Row.UniqueId.Trim(); } catch { return ""; } }
            set { Row.UniqueId = value; }
        }

        public string ParentId
        {
            get { return Row.ParentId; }
            set { Row.ParentId = value; }
        }

        public string FloorId
        {
            get { return Row.FloorId; }
            set { Row.FloorId = value; }
        }

        public string Type
        {
            get { return Row.WallType; }
            set { Row.WallType = value; }
        }

        public float X1
        {
            get { return Row.X1; }
            set { Row.X1 = value; }
        }

        public float X2
        {
            get { return Row.X2; }
            set { Row.X2 = value; }
        }

        public float Y1
        {
            get { return Row.Y1; }
            set { Row.Y1 = value; }
        }

        public float Y2
        {
            get { return Row.Y2; }
            set { Row.Y2 = value; }
        }

        public float Width
        {
            get { return Row.Width; }
            set { Row.Width = value; }
        }

        public int WallIndex
        {
            get { return Row.WallIndex; }
            set { Row.WallIndex = value; }
        }


        string ThicknessPropertyName
        {
            get
            {
                // For WallIndex 2 the name is "2-Thickness". It is stored on the owning object, so
                // each wall of one owner has its own entry.
                return WallIndex.ToString() + "-Thickness";
            }
        }

        public int Thickness
        {
            get
            {
                try
                {
                    // Stored text such as "4.75" reads as 4.75 and is truncated to 4 on the next
                    // line, while a missing or empty value gives 6.
                    double value = ParentObject.GetPropertyValue<double>(ThicknessPropertyName, 6);
                    return (int)value;
                }
                catch (Exception ex)
                {
                    ex.LogThis();
                }

                // The result is also 6, after logging, when the owner cannot be loaded or reading
                // throws.
                return 6;
            }
            set
            {
                try
                {
                    // Writes are ignored for walls whose owner is a MoistureArea, so reads there
                    // keep giving the stored or default value.
                    if (ParentObject.ObjectType != FloorObjectType.MoistureArea)
                        ParentObject.SetPropertyValue(ThicknessPropertyName, value.ToString());
                }
                catch (Exception ex)
                {
                    ex.LogThis();
                }
            }
        }

        string HeightPropertyName
        {
            get
            {
                // For WallIndex 0 the name is "0-Height".
                return WallIndex.ToString() + "-Height";
            }
        }

        public float WallHeightInInches
        {
            get
            {
                try
                {
                    // The default height comes from a FloorObjectDimension built with 8 and 100
                    // and then given the owner's Height if that can be read. Its TotalInches is
                    // the fallback passed on below.
                    FloorObjectDimension h = new FloorObjectDimension(8, 100);
                    try
                    {
                        h.Dimension = ParentObject.Height;
                    }
                    catch (Exception ex)
                    {
                        ex.LogThis();
                    }

                    // A per-wall height stored in the owner's properties wins over the default,
                    // and empty text or text that cannot be converted falls back to TotalInches.
                    return ParentObject.GetPropertyValue<float>(HeightPropertyName, h.TotalInches);
                }
                catch (Exception ex)
                {
                    ex.LogThis();
                }

                // Reached only when an exception escapes the block above, for example when the
                // owner fails to load.
                return 96;
            }
            set
            {
                try
                {
                    // As with Thickness, the value is stored as text on the owner and skipped for
                    // MoistureArea owners.
                    if (ParentObject.ObjectType != FloorObjectType.MoistureArea)
                        ParentObject.SetPropertyValue(HeightPropertyName, value.ToString());
                }
                catch (Exception ex)
                {
                    ex.LogThis();
                }
            }
        }

        public bool Active
        {
            get
            {
                // An unreadable Active value counts as active.
                try { return Row.Active; }
                catch { return true; }
            }
            set { Row.Active = value; }
        }
        #endregion

        /// <summary>
        /// Save method of class.
        /// </summary>
        public override void Save()
        {
            // A new wall without an Id gets a GUID and is saved as active whatever Active held. An
            // existing wall only gets the update user and time.
            if (NewRow)
            {
                if (string.IsNullOrEmpty(Id))
                    Id = Guid.NewGuid().ToString();

                Active = true;

                CreatedByUserId = DBFactory.CurrentUserId;

                CreationTimestamp = DateTime.Now;
            }
            else
            {
                UpdatedByUserId = DBFactory.CurrentUserId;

                UpdateTimestamp = DateTime.Now;
            }

            base.Save();
        }

        #region Audit Info Properties

        /// <summary>
        /// Gets or sets CreatedByUserId of row.
        /// </summary>
        public long CreatedByUserId
        {
            get
            {
                return Row.CREATION_USER_ID;
            }
            set
            {
                Row.CREATION_USER_ID = value;
            }
        }

        /// <summary>
        /// Gets or Sets UpdatedByUserId of row.
        /// </summary>
        public long UpdatedByUserId
        {
            get
            {
                return Row.UPDATE_USER_ID;
            }
            set
            {
                Row.UPDATE_USER_ID = value;
            }
        }

        /// <summary>
        /// Gets or Sets CreationTimestamp of row.
        /// </summary>
        public DateTime CreationTimestamp
        {
            get
            {
                return Row.CREATION_DT;
            }
            set
            {
                Row.CREATION_DT = value;
            }
        }

        /// <summary>
        /// Gets or sets UpdateTimestamp of row.
        /// </summary>
        public DateTime UpdateTimestamp
        {
            get
            {
                return Row.UPDATE_DT;
            }
            set
            {
                Row.UPDATE_DT = value;
            }
        }

        #endregion
    }
}
