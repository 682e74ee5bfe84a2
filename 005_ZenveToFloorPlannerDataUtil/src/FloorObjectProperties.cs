/*
 * Stores name/value settings attached to floor objects in the FloorObjectProperties table.
 * FloorObjectProperties loads sets of these rows by floor, by owning object, or by a matching name
 * and value across the levels of a given lossId, and finds one entry by owner and name.
 * FloorObjectProperty wraps one row keyed by ParentId and PropertyName, loads the owning
 * FloorObjectDataRow on demand and stamps audit user and time on save. FloorObjectDataRow reads
 * and writes its settings through these types.
 */
using System;
using ZenveTo.BaseClasses;
using ZenveTo.FloorPlanner.DataUtil.Data;
using ZenveTo.DataLayer;

namespace ZenveTo.FloorPlanner.DataUtil
{
    /// <summary>
    /// FloorObjectProperties Class
    /// </summary>
    public class FloorObjectProperties : BFTableRows<FloorObjectProperty, FloorPlannerDataModel.FloorObjectPropertiesDataTable, FloorPlannerDataModel.FloorObjectPropertiesRow>
    {

        public FloorObjectProperties(GenericDataFactory dbFactory, string floorId)
            : base(dbFactory)
        {
            // All active settings on one floor, ordered by ParentId so that each object's entries
            // sit together.
            string sql = string.Format("Select * From FloorObjectProperties Where FloorId ='{0}' And IsNull(Active, 1) = 1 Order By ParentId", SqlLiteral.Escape(floorId));
            FillTable(sql);
        }

        public FloorObjectProperties(string parentId, GenericDataFactory dbFactory)
            : base(dbFactory)

        {
            // Active settings of one object, where a NULL Active counts as active.
            string sql = "Select * From FloorObjectProperties Where ParentId ='" + SqlLiteral.Escape(parentId) + "' And IsNull(Active, 1) = 1";
            FillTable(sql);
        }

        public FloorObjectProperties(string parentId, bool activeItems, GenericDataFactory dbFactory)
            : base(dbFactory)

        {
            // With activeItems true, active rows are kept, NULL included. With false, only rows
            // stored with Active 0 are kept.
            string sql = string.Format("Select * From FloorObjectProperties Where ParentId ='{0}' And IsNull(Active, 1) = {1}", SqlLiteral.Escape(parentId), activeItems ? "1" : "0");
            FillTable(sql);
        }


        public FloorObjectProperties(string propertyName, string propertyValue, string lossId, GenericDataFactory dbFactory)
            : base(dbFactory)
        {

            // Joins dry_level on guid_tx equal to FloorId so that only floors whose parent_id_tx
            // equals lossId are searched. The newest matches come first, and the result carries
            // the dry_level columns alongside the property columns.
            string sql = string.Format(@"Select dry_level.*,FloorObjectProperties.* From FloorObjectProperties
                                        inner join dry_level on dry_level.guid_tx=FloorObjectProperties.floorid and dry_level.parent_id_tx='{2}'
                                        Where PropertyName ='{0}' And PropertyValue = '{1}' 
                                        And IsNull(FloorObjectProperties.Active, 1) = 1 
                                        Order By FloorObjectProperties.CREATION_DT DESC", SqlLiteral.Escape(propertyName), SqlLiteral.Escape(propertyValue), SqlLiteral.Escape(lossId));
            FillTable(sql);
        }

        /// <summary>
        /// Gets Property of Floor Object
        /// </summary>
        /// <param name="parentId"></param>
        /// <param name="propertyName"></param>
        /// <returns></returns>
        public FloorObjectProperty GetProperty(string parentId, string propertyName)
        {
            try
            {
                // Uses the two-part indexer that matches the ParentId and PropertyName keys, and
                // any exception from the lookup gives null instead.
                return this[parentId, propertyName];
            }
            catch
            { }

            return null;
        }

    }

    /// <summary>
    /// FloorObjectProperty Class
    /// </summary>
    public class FloorObjectProperty : BFTableRow<FloorPlannerDataModel.FloorObjectPropertiesRow, FloorPlannerDataModel.FloorObjectPropertiesDataTable>
    {
        /// <summary>
        /// Owning object, loaded on first use of Parent.
        /// </summary>
        private FloorObjectDataRow _parent = null;

        #region Constructors
        public override void initialize()
        {
            // The key is the pair ParentId and PropertyName, and FloorId is not part of it.
            AddKeys("ParentId,PropertyName");
            TableName = "FloorObjectProperties";
            MaintainTransactionLog = false;
            IsMaintainUpdateAndCreationUserInfo = true;
        }
        public FloorObjectProperty()
            : base()
        { }

        public FloorObjectProperty(FloorPlannerDataModel.FloorObjectPropertiesRow dr, GenericDataFactory dbfactory)
            : base(dr, dbfactory)
        { }
        public FloorObjectProperty(string parentId, string propertyName, GenericDataFactory dbFactory)
            : base(dbFactory)
        {
            string sql = "Select * From FloorObjectProperties Where ParentId ='" + SqlLiteral.Escape(parentId) + "' And PropertyName='" + SqlLiteral.Escape(propertyName) + "'";
            SetRow(sql);
            // The keys are assigned after SetRow, so whichever row SetRow leaves, loaded or new,
            // carries them.
            ParentId = parentId;
            PropertyName = propertyName;
        }

        public FloorObjectProperty(string floorId, string parentId, string propertyName, GenericDataFactory dbFactory)
            : base(dbFactory)
        {
            // Works like the constructor above but also filters by FloorId, which is set on the
            // row as well. FloorObjectDataRow.GetProperty uses this form.
            string sql = "Select * From FloorObjectProperties Where FloorId ='" + SqlLiteral.Escape(floorId) + "' And ParentId ='" + SqlLiteral.Escape(parentId) + "' And PropertyName='" + SqlLiteral.Escape(propertyName) + "'";
            SetRow(sql);
            FloorId = floorId;
            ParentId = parentId;
            PropertyName = propertyName;
        }
        #endregion

        /// <summary>
        /// Gets Parent ObjectRow
        /// </summary>
        public FloorObjectDataRow Parent
        {
            get
            {
                // Loaded by ParentId on first access and then kept, so changing ParentId
                // afterwards does not reload it.
                if (_parent == null)
                    _parent = new FloorObjectDataRow(ParentId, DBFactory);
                return _parent;
            }
        }

        /// <summary>
        /// Gets is Parent object is a vlid equipment
        /// </summary>
        public bool IsParentIsAnEquipment
        {
            // True only when the parent row exists and its Type parses to Equipment. Reading this
            // loads the parent if it was not loaded yet.
            get { return Parent.IsExists && Parent.ObjectType == FloorObjectType.Equipment; }
        }

        #region Properties

        /// <summary>
        /// Gets Parent Object ID
        /// </summary>
        public string ParentId
        {
            get { return Row.ParentId; } set { Row.ParentId = value; }
        }

        /// <summary>
        /// Gets Property Name
        /// </summary>
        public string PropertyName
        {
            get { return Row.PropertyName; } set { Row.PropertyName = value; }
        }

        /// <summary>
        /// Gets property Value
        /// </summary>
        public string PropertyValue
        {
            get { return Row.PropertyValue; }
            set { Row.PropertyValue = value; }
        }

        /// <summary>
        /// Gets Floor ID
        /// </summary>
        public string FloorId
        {
            get { return Row.FloorId; } set { Row.FloorId = value; }
        }

        /// <summary>
        /// Gets or Sets Is Active Property
        /// </summary>
        public bool Active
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
            // No key is generated here because the key is the ParentId and PropertyName the caller
            // sets. New rows are forced active and get creation stamps, while existing rows get
            // update stamps.
            if (NewRow)
            {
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
