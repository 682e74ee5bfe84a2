/*
 * Loads moisture-area floor objects for one floor and parent into typed rows, using one of three
 * query shapes. The first is loading through the base constructor. The second is a union that also
 * pulls in areas nested one level deeper. The third is a join on the AreaIndex property that
 * separates floor, ceiling and inside-wall areas. After loading, DoesWallExists checks whether
 * every row has walls.
 */
using System;
using System.Collections.Generic;
using ZenveTo.DataLayer;

namespace ZenveTo.FloorPlanner.DataUtil
{
    public class MoistureAreaTable : FloorObjectTable<MoistureAreaRow>
    {
        public MoistureAreaTable(string floorId, string parentId, GenericDataFactory dbFactory)
            : base(floorId, parentId, "MoistureArea", dbFactory)
        {
        }

        /// <summary>
        /// With doAddPartition, the query unions two sets: areas directly under parentId, and areas
        /// whose parent is itself an object under parentId on the same floor, with both levels
        /// active. UNION drops duplicates, and the derived table is aliased FLOOROBJECT so that
        /// ORDER BY NAME applies to the combined set. Without doAddPartition, only direct children
        /// are read.
        /// </summary>
        public MoistureAreaTable(string floorId, string parentId, bool doAddPartition, GenericDataFactory dbFactory)
            : base(dbFactory)
        {
            string type = "MoistureArea";

            string sql = string.Empty;

            if (doAddPartition)
            {
                sql = string.Format(@"SELECT * FROM
                                    (
	                                    SELECT * FROM FLOOROBJECT 
	                                    WHERE 
		                                    FLOORID ='{0}' 
		                                    AND PARENTID ='{1}' 
		                                    AND [TYPE] = '{2}' 
		                                    AND ISNULL(ACTIVE, 1) = 1
	                                    UNION
	                                    SELECT FMA.* 
	                                    FROM 
		                                    FLOOROBJECT FMA INNER JOIN FLOOROBJECT FP 
		                                    ON FMA.PARENTID = FP.UNIQUEID
	                                    WHERE 
		                                    FP.FLOORID ='{0}'
		                                    AND ISNULL(FMA.ACTIVE, 1) = 1
		                                    AND ISNULL(FP.ACTIVE, 1) = 1
		                                    AND FP.PARENTID = '{1}' 
		                                    AND FMA.[TYPE] = '{2}' 
                                    ) FLOOROBJECT
                                    ORDER BY NAME", SqlText.Escape(floorId), SqlText.Escape(parentId), type);
            }
            else
            {
                // (Active = 1 Or Active Is Null) follows the same rule as ISNULL(ACTIVE, 1) = 1: a
                // missing flag counts as active.
                sql = "Select * From FloorObject Where FloorId ='" + SqlText.Escape(floorId) + "' And ParentId ='" + SqlText.Escape(parentId) + "' And [Type] = '" + type + "' And (Active = 1 Or Active Is Null) order by Name";
            }

            FillTable(sql);
        }

        public MoistureAreaTable(string floorId, string parentId, MoistureMappingType type, GenericDataFactory dbFactory)
            : base(dbFactory)
        {
            string _type = "MoistureArea";
            //AreaIndex is a type of property added to those FloorObject whose ObjType is MoistureArea
            //AreaIndex indicates whether a FloorObject is a ceiling, floor or one of the walls
            string _partition = "Inner Join FloorObjectProperties On \r\n                               FloorObject.FloorId = FloorObjectProperties.FloorId And \r\n                               FloorObject.UniqueId = FloorObjectProperties.ParentId And \r\n                               FloorObjectProperties.PropertyName = 'AreaIndex' And \r\n                               Cast(FloorObjectProperties.PropertyValue as int) {0}";

            // Floor uses ">=0", so it matches AreaIndex 0 and every positive index, while Ceiling
            // matches only -1. InsideWall drops the join entirely, so it returns every active area
            // under the parent whatever its AreaIndex, including areas that have no AreaIndex
            // property.
            switch (type)
            {
                    //0 is reserverd for a floor
                case MoistureMappingType.Floor:
                    _partition = string.Format(_partition, ">=0");
                    break;

                    //-1 is reserverd for a ceiling
                case MoistureMappingType.Ceiling:
                    _partition = string.Format(_partition, "=-1");
                    break;

                    //Moisture Points measured from inside walls
                    //Values greater than 0 are reserved for inside walls
                    //to gather all moisture points from flooring and inside walls, no extra selection needs to be added, just send it back blank
                    case MoistureMappingType.InsideWall:
                        _partition = string.Empty;
                        break;
            }

            // Unlike the doAddPartition constructor, this query adds no ORDER BY, so rows come
            // back in whatever order the database returns.
            string sql = string.Format("Select FloorObject.* From FloorObject {0} Where FloorObject.FloorId ='{1}' And FloorObject.ParentId ='{2}' And FloorObject.[Type] = '" + _type + "' And (FloorObject.Active = 1 Or FloorObject.Active Is Null)", _partition, SqlText.Escape(floorId), SqlText.Escape(parentId));

            FillTable(sql);
        }

        /// <summary>
        /// Returns true for an empty table. Otherwise it returns false at the first row whose Walls
        /// list is null or empty. For example, rows with 2, 0 and 3 walls stop at the second row
        /// and return false.
        /// </summary>
        public bool DoesWallExists()
        {
            bool result = true;

            using (IEnumerator<MoistureAreaRow> i = GetEnumerator())
            {
                while (i.MoveNext())
                {
                    MoistureAreaRow row = i.Current;
                    if (row.Walls == null || !(row.Walls.Count > 0))
                    {
                        result = false;
                        break;
                    }
                }
            }

            return result;
        }
    }
}
