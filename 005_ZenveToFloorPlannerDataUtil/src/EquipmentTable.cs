/*
 * Loads equipment floor objects into a typed table. The simple constructors pass the floor id, an
 * optional parent id and the type "Equipment" to the base constructor. The other constructors
 * build a SELECT here and hand it to FillTable. Those queries share one pattern: an optional join
 * on FloorObjectProperties keeps only objects that carry a matching property, an optional active
 * filter is added, and the result is limited to one parent and the Equipment type and sorted by
 * Name. GetAirMovers is a shortcut that fixes the property to EquipmentType = AIRMOVER.
 */
using System;
using ZenveTo.DataLayer;

namespace ZenveTo.FloorPlanner.DataUtil
{
	/// <summary>
	/// Summary description for EquipmentTable.
	/// </summary>
	public class EquipmentTable : FloorObjectTable<EquipmentRow>
	{
		public EquipmentTable(string floorId, GenericDataFactory dbFactory) 
            : base(floorId, "Equipment", dbFactory)
		{

		}

        public EquipmentTable(string floorId, string parentId, GenericDataFactory dbFactory)
            : base(floorId, parentId, "Equipment", dbFactory)
		{
		}

        /// <summary>
        /// Selects equipment under parentId, optionally narrowed to one EquipmentType value and to
        /// active rows. A null or empty equipmentType skips the join, so every equipment type is
        /// returned.
        /// </summary>
        public EquipmentTable(string parentId, bool activeOnly, string equipmentType, GenericDataFactory dbFactory)
            : base(dbFactory)
        {
            string sActiveSQL = string.Empty;
            string sEquipmentTypeSQL = string.Empty;
            
            // A null Active counts as active, so rows that never had the flag set still pass the
            // filter.
            if (activeOnly)
                sActiveSQL = "And IsNull(FloorObject.Active, 1) = 1";

            if (!string.IsNullOrEmpty(equipmentType))
            {
                sEquipmentTypeSQL = @"Inner Join FloorObjectProperties On 
                                        FloorObject.UniqueId = FloorObjectProperties.ParentId
                                        And FloorObjectProperties.PropertyName = 'EquipmentType'
                                        And FloorObjectProperties.PropertyValue = '{0}'";
                // With activeOnly the property row must also be active, so an object whose
                // EquipmentType property was deactivated drops out even if the object itself is
                // active.
                if (activeOnly)
                    sEquipmentTypeSQL += " And IsNull(FloorObjectProperties.Active, 1) = 1";

                sEquipmentTypeSQL = string.Format(sEquipmentTypeSQL, SqlText.Escape(equipmentType));                
            }

            // Distinct keeps an object from appearing once per matching property row. The
            // placeholders are {0} for the join text, {1} for the escaped parent id and {2} for
            // the active clause. For example, parentId "R1" with activeOnly false and no type
            // gives "... From FloorObject  Where FloorObject.ParentId ='R1' And FloorObject.[Type]
            // = 'Equipment'  Order By Name".
            string sSelectSql = @"Select Distinct FloorObject.* From FloorObject {0} 
                                  Where FloorObject.ParentId ='{1}' 
                                  And FloorObject.[Type] = 'Equipment' {2} Order By Name";

            sSelectSql = string.Format(sSelectSql, sEquipmentTypeSQL, SqlText.Escape(parentId), sActiveSQL);

            FillTable(sSelectSql);
        }

        /// <summary>
        /// Same query shape, but with any property name and value instead of EquipmentType. When
        /// propertyName is null or empty, propertyValue is ignored and no property filter applies.
        /// </summary>
        public EquipmentTable(string parentId, bool activeOnly, string propertyName, string propertyValue, GenericDataFactory dbFactory)
            : base(dbFactory)
        {
            string sActiveSQL = string.Empty;
            string sEquipmentTypeSQL = string.Empty;

            if (activeOnly)
                sActiveSQL = "And IsNull(FloorObject.Active, 1) = 1";

            if (!string.IsNullOrEmpty(propertyName))
            {
                sEquipmentTypeSQL = @"Inner Join FloorObjectProperties On 
                                        FloorObject.UniqueId = FloorObjectProperties.ParentId
                                        And FloorObjectProperties.PropertyName = '{0}'
                                        And FloorObjectProperties.PropertyValue = '{1}'";
                if (activeOnly)
                    sEquipmentTypeSQL += " And IsNull(FloorObjectProperties.Active, 1) = 1";

                sEquipmentTypeSQL = string.Format(sEquipmentTypeSQL, SqlText.Escape(propertyName), SqlText.Escape(propertyValue));
            }

            string sSelectSql = @"Select Distinct FloorObject.* From FloorObject {0} 
                                  Where FloorObject.ParentId ='{1}' 
                                  And FloorObject.[Type] = 'Equipment' {2} Order By Name";

            sSelectSql = string.Format(sSelectSql, sEquipmentTypeSQL, SqlText.Escape(parentId), sActiveSQL);

            FillTable(sSelectSql);
        }

        /// <summary>
        /// Builds the same query as the (parentId, activeOnly, equipmentType) overload; only the
        /// parameter order differs, and that is what lets the two exist side by side as overloads.
        /// </summary>
        public EquipmentTable(string parentId, string equipmentType, bool activeOnly, GenericDataFactory dbFactory)
            : base(dbFactory)
        {
            string sActiveSQL = string.Empty;
            string sEquipmentTypeSQL = string.Empty;

            if (activeOnly)
                sActiveSQL = "And IsNull(FloorObject.Active, 1) = 1";

            if (!string.IsNullOrEmpty(equipmentType))
            {
                sEquipmentTypeSQL = @"Inner Join FloorObjectProperties On 
                                        FloorObject.UniqueId = FloorObjectProperties.ParentId
                                        And FloorObjectProperties.PropertyName = 'EquipmentType'
                                        And FloorObjectProperties.PropertyValue = '{0}'";
                if (activeOnly)
                    sEquipmentTypeSQL += " And IsNull(FloorObjectProperties.Active, 1) = 1";

                sEquipmentTypeSQL = string.Format(sEquipmentTypeSQL, SqlText.Escape(equipmentType));
            }
            string sSelectSql = @"Select Distinct FloorObject.* From FloorObject {0} 
                                  Where FloorObject.ParentId ='{1}' 
                                  And FloorObject.[Type] = 'Equipment' {2} Order By Name";
            sSelectSql = string.Format(sSelectSql, sEquipmentTypeSQL, SqlText.Escape(parentId), sActiveSQL);
            FillTable(sSelectSql);
        }

        /// <summary>
        /// Fills the table from a command the caller has already prepared, for queries that none of
        /// the other constructors build.
        /// </summary>
        public EquipmentTable(System.Data.IDbCommand command, GenericDataFactory dbFactory)
            :base(dbFactory)
        {
            FillTable(command);
        }

        /// <summary>
        /// Includes inactive air movers, because activeOnly is passed as false here.
        /// </summary>
        public static EquipmentTable GetAirMovers(string parentId, GenericDataFactory dbFactory)
        {
            return GetAirMovers(parentId, false, dbFactory);
        }

        /// <summary>
        /// "AIRMOVER" is the same text as FloorPlannerConstants.CON_AIRMOVER.
        /// </summary>
        public static EquipmentTable GetAirMovers(string parentId, bool activeOnly, GenericDataFactory dbFactory)
        {
            return new EquipmentTable(parentId, "AIRMOVER", activeOnly, dbFactory);
        }
	}
}
