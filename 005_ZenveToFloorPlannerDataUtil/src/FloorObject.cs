/*
 * Reads and writes floor plan objects stored in the FloorObject table. FloorObjectTable loads the
 * active objects of a floor, optionally narrowed by type and parent. FloorObjectDataRow wraps a
 * single object with its position, size, type and flags. Per-object name/value settings live in
 * FloorObjectProperties and are reached through the row's Properties collection and its
 * GetProperty, GetPropertyValue and SetPropertyValue helpers, while walls are loaded through
 * GetWall. Saving stamps creation or update user and time before handing off to the base class,
 * and Deactivate clears Active and saves instead of removing the row.
 */
using ZenveTo.BaseClasses;
using System;
using ZenveTo.FloorPlanner.DataUtil.Data;
using System.Collections.Generic;
using System.Data;

using ZenveTo.DataLayer;
using System.Drawing;

namespace ZenveTo.FloorPlanner.DataUtil
{

    /// <summary>
    /// Generic collection of floor objects, each row wrapped as ClassType, which must be
    /// FloorObjectDataRow or a subclass with a parameterless constructor.
    /// </summary>
    public class FloorObjectTable<ClassType> : BFTableRows<ClassType, FloorPlannerDataModel.FloorObjectDataTable, FloorPlannerDataModel.FloorObjectRow>
        where ClassType : FloorObjectDataRow, new()
    {
        /// <summary>
        /// Cache of one floor's objects kept in static fields. As a static member of a generic
        /// class, it exists separately for each closed ClassType, and _floorObjectsFloorId records
        /// which floor it holds.
        /// </summary>
        static FloorObjectTable<FloorObjectDataRow> _floorObjects = null;
        static string _floorObjectsFloorId = null;

        /// <summary>
        /// Leaves the table unfilled, so a subclass can run its own query.
        /// </summary>
        protected FloorObjectTable(GenericDataFactory dbFactory) : base(dbFactory)
        { }

        #region Constructors
        public FloorObjectTable(string floorId, GenericDataFactory dbFactory) : base(dbFactory)
        {
            // A NULL Active counts as active, and results are ordered by Type so objects of one
            // kind come out together.
            string sql = string.Format("Select * From FloorObject Where FloorId ='{0}' And IsNull(Active, 1) = 1 Order By Type", SqlLiteral.Escape(floorId));
            FillTable(sql);
        }

        public FloorObjectTable(string floorId, string objectType, GenericDataFactory dbFactory)
            : base(dbFactory)
        {
            // Narrows the result to one object Type on the floor and orders it by Name.
            string sql = "Select * From FloorObject Where FloorId ='" + SqlLiteral.Escape(floorId) + "' And [Type] = '" + SqlLiteral.Escape(objectType) + "' And IsNull(Active, 1) = 1 order by Name";
            FillTable(sql);
        }

        public FloorObjectTable(string floorId, string parentId, string objectType, GenericDataFactory dbFactory)
            : base(dbFactory)
        {
            // Narrows further to the children of one parent. The Active test is written
            // differently here but keeps the same NULL-as-active rule.
            string sql = "Select * From FloorObject Where FloorId ='" + SqlLiteral.Escape(floorId) + "' And ParentId ='" + SqlLiteral.Escape(parentId) + "' And [Type] = '" + SqlLiteral.Escape(objectType) + "' And (Active = 1 Or Active Is Null) order by Name";
            FillTable(sql);
        }

        public void DeactivateAll()
        {
            // Rows stay in the table, and each one is saved on its own, so an exception part way
            // through leaves the earlier ones already saved as inactive.
            foreach (ClassType item in this)
            {
                item.Active = false;
                item.Save();
            }
        }
        #endregion

        static FloorObjectTable<FloorObjectDataRow> GetFloorObjects(string floorId, GenericDataFactory dbFactory)
        {
            // Returns the shared cache, reloading it first if needed.
            LoadFloorObjects(floorId, dbFactory);
            return _floorObjects;
        }

        private static void LoadFloorObjects(string floorId, GenericDataFactory dbFactory)
        {
            // Reloads only when nothing is cached or a different floor is asked for, so
            // alternating between floors A and B queries the database on every switch.
            if (_floorObjects == null || _floorObjectsFloorId != floorId)
            {
                _floorObjects = new FloorObjectTable<FloorObjectDataRow>(floorId, dbFactory);
                _floorObjectsFloorId = floorId;
            }
        }

        static FloorObjectDataRow GetFloorObjects(string floorId, string parentId, GenericDataFactory dbFactory)
        {
            LoadFloorObjects(floorId, dbFactory);
            // Returns the first cached object whose ParentId equals parentId, in the Type order of
            // the load, or null when none matches.
            foreach (FloorObjectDataRow o in _floorObjects)
                if (o.ParentId.Equals(parentId))
                    return o;

            return null;
        }

    }

    /// <summary>
    /// One floor object row keyed by UniqueId.
    /// </summary>
    public class FloorObjectDataRow : BFTableRow<FloorPlannerDataModel.FloorObjectRow, FloorPlannerDataModel.FloorObjectDataTable>
    {
        /// <summary>
        /// Lazily loaded collection of this object's settings, filled by the Properties getter.
        /// </summary>
        private FloorObjectProperties _properties = null;

        #region Constructors
        public override void initialize()
        {
            AddKey("UniqueId");
            TableName = "FloorObject";
            MaintainTransactionLog = false;
            // Turns on the creation and update user info that Save fills in.
            IsMaintainUpdateAndCreationUserInfo = true;
        }

        public FloorObjectDataRow()
            : base()
        { }

        public FloorObjectDataRow(GenericDataFactory dbfactory)
            : base(dbfactory)
        { }

        public FloorObjectDataRow(string id, GenericDataFactory dbFactory)
            : base(dbFactory)
        {
            // Unlike the other loaders here, this lookup passes the id as a command parameter.
            IDbCommand dbcmd = DBFactory.GetCommand("Select * From FloorObject Where UniqueId =@ID");
            DBFactory.AddParameter<string>(dbcmd, "@ID", DbType.String, id);

            SetRow(dbcmd);
            // Id is set after SetRow, so whichever row SetRow leaves carries the requested key.
            Id = id;
        }

        public FloorObjectDataRow(string floorid, string parentId, GenericDataFactory dbFactory)
            : base(dbFactory)
        {
            // Loads the active MoistureArea object of one parent on one floor, ordered by Name.
            string sql = "Select * From FloorObject Where FloorId ='" + SqlLiteral.Escape(floorid) + "' And ParentId ='" + SqlLiteral.Escape(parentId) + "' And [Type] = 'MoistureArea' And (Active = 1 Or Active Is Null) order by Name";
            SetRow(sql);
            // Parent, floor and type are set after SetRow, so whichever row SetRow leaves carries
            // them.
            ParentId = parentId;
            FloorId = floorid;
            Type = "MoistureArea";
        }
        #endregion


        /// <summary>
        /// Holds the last parsed chamber color. It starts as Transparent and keeps its previous
        /// value when a later lookup fails or finds nothing.
        /// </summary>
        private Color _backgroundColor = Color.Transparent;
        protected Color BackGroundColor
        {
            get
            {
                try
                {
                    // The chamber lookup runs only on the server, and elsewhere the getter returns
                    // the field unchanged.
                    if (FloorPlannerConstants.IsRunningOnServer)
                    {
                        // Finds the color of a drying chamber linked to this object through
                        // Dry_Chamber_Area and Dry_Area by matching Dry_Area.Guid_Tx to Id. Top 1
                        // keeps a single value when several chambers match.
                        string sql = @"Select Top 1 Dry_Chamber.COLOR From 
                                         Dry_Chamber Inner Join Dry_Chamber_Area On Dry_Chamber.Chamber_Id_Nb = Dry_Chamber_Area.Chamber_Id_Nb
                                         Inner Join Dry_Area On Dry_Chamber_Area.Area_Id_Nb = Dry_Area.Area_ID_NB
                                         Where Dry_Area.Guid_Tx ='" + SqlLiteral.Escape(this.Id) + "'";

                        object result = DBFactory.ExecuteScalar(sql);
                        if (result != null)
                        {
                            string colordata = result.ToString();
                            if (!string.IsNullOrEmpty(colordata))
                            {
                                // COLOR is read as comma-separated red, green and blue, so "12,
                                // 34, 56" gives Color.FromArgb(12, 34, 56) after each part is
                                // trimmed. Fewer than three parts, text that is not a number, or
                                // parts outside 0 to 255 throw, and the exception is swallowed
                                // below.
                                string[] data = colordata.Split(',');
                                int r = Convert.ToInt32(data[0].Trim());
                                int g = Convert.ToInt32(data[1].Trim());
                                int b = Convert.ToInt32(data[2].Trim());

                                _backgroundColor = Color.FromArgb(r, g, b);
                            }
                        }
                    }
                }
                catch { }

                return _backgroundColor;
            }
        }
        #region Objects

        public FloorObjectProperties Properties
        {
            get
            {
                // Loaded on first use for ParentId equal to this object's Id and kept for the life
                // of this instance, so later database changes are not seen through it.
                if (_properties == null)
                    _properties = new FloorObjectProperties(Id, DBFactory);
                return _properties;
            }
        }
        #endregion

        #region Properties

        public string Id
        {
            // Returns the key trimmed, or an empty string if it cannot be read.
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
            get { return Row.Type; }
            set { Row.Type = value; }
        }

        public FloorObjectType ObjectType
        {
            get
            {
                FloorObjectType type = FloorObjectType.None;

                try
                {
                    // Case-insensitive match of the Type text to FloorObjectType, so
                    // "moisturearea" gives MoistureArea. A null or unknown text leaves the value
                    // as None.
                    type = (FloorObjectType)Enum.Parse(typeof(FloorObjectType), Type, true);
                }
                catch { }

                return type;
            }
        }

        public string Name
        {
            get { return Row.Name; }
            set { Row.Name = value; }
        }

        public string Description
        {
            get { try { return Row.Description; } catch { return string.Empty; } }
            set { Row.Description = value; }
        }

        public float Left
        {
            get { return Row.LeftValue; }
            set { Row.LeftValue = value; }
        }

        public float Top
        {
            get { return Row.TopValue; }
            set { Row.TopValue = value; }
        }

        public float Width
        {
            get { return Row.Width; }
            set { Row.Width = value; }
        }

        public float Length
        {
            get { return Row.Length; }
            set { Row.Length = value; }
        }

        public float Height
        {
            get { return Row.Height; }
            set { Row.Height = value; }
        }

        /// <summary>
        /// Virtual so that subclasses can change how activity is read or stored. An unreadable
        /// value counts as active.
        /// </summary>
        public virtual bool Active
        {
            get
            {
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
            // A new row gets a GUID key if none was set and is always saved as active, even if
            // Active was cleared beforehand. An existing row gets only the update stamps, which
            // leaves its creation data untouched.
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

            // Stamping comes first so that the base save writes the audit fields in the same call.
            base.Save();
        }

        /// <summary>
        /// Remove Method of Class
        /// </summary>
        public override void Remove()
        {
            // Removal is skipped for rows that are not in the database, so calling it on an
            // unsaved object does nothing.
            if (IsExists)
                base.Remove();
        }

        /// <summary>
        /// Deactivate Method of Classs
        /// </summary>
        public void Deactivate()
        {
            // The row stays in the table but is saved with Active false, which the
            // FloorObjectTable loaders filter out.
            if (IsExists)
            {
                Active = false;
                Save();
            }
        }

        #region Properties

        public FloorObjectProperty GetProperty(string propertyName, bool isGetFromPropertiesCollection)
        {
            // With isGetFromPropertiesCollection true, the cached Properties collection is tried
            // first by this object's Id and the name. Otherwise, or on a miss, a
            // FloorObjectProperty is loaded by FloorId, Id and name. Null comes back only if an
            // exception is raised along the way.
            try
            {
                if (isGetFromPropertiesCollection)
                {
                    FloorObjectProperty p = Properties.GetProperty(this.Id, propertyName);
                    if (p != null)
                        return p;
                }

                return new FloorObjectProperty(this.FloorId, this.Id, propertyName, DBFactory);
            }
            catch { }

            return null;
        }

        public string GetPropertyValue(string propertyName)
        {
            try
            {
                // Returns the stored text as it is, and any failure gives an empty string.
                return GetProperty(propertyName, true).PropertyValue;
            }
            catch { }

            return "";
        }

        public T GetPropertyValue<T>(string propertyName, T defaultValue)
        {
            try
            {
                // Converts the stored text with Convert.ChangeType. For int, "12" returns 12,
                // while an empty value or a failed conversion such as "abc" returns defaultValue.
                string value = GetProperty(propertyName, true).PropertyValue;
                if (!string.IsNullOrEmpty(value))
                    return (T)Convert.ChangeType(value, typeof(T));
            }
            catch { }

            return defaultValue;
        }

        public void SetPropertyValue(string propertyName, string propertyValue)
        {
            // Bypasses the cached collection: it loads or starts a row by FloorId, Id and name,
            // sets the value and saves it. An already loaded Properties entry keeps its old value.
            FloorObjectProperty p = GetProperty(propertyName, false);
            p.PropertyValue = propertyValue;
            p.Save();
        }

        public FloorObjectWall GetWall(string wallId)
        {
            try
            {
                // Loads the wall by this object's floor and Id plus wallId, and returns null only
                // if construction throws.
                return new FloorObjectWall(this.FloorId, this.Id, wallId, DBFactory);
            }
            catch { }

            return null;
        }

        public Color GetColor(string color, Color defaultColor)
        {
            try
            {
                // The text is one packed 32-bit ARGB integer, as Color.FromArgb(int) reads it, so
                // "-16777216" is 0xFF000000, opaque black. Empty text or a value that is not a
                // number gives defaultColor.
                if (!string.IsNullOrEmpty(color))
                    return System.Drawing.Color.FromArgb(Convert.ToInt32(color));
            }
            catch { }

            return defaultColor;
        }
        #endregion

        #region Audit Info Properties

        /// <summary>
        /// Gets or sets CreatedByUserId of row.
        /// </summary>
        public long CreatedByUserId
        {
            get
            {
                // This and the three properties below map to the CREATION_ and UPDATE_ columns
                // that Save fills in.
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
