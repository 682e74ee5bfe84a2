using System.Data;
using ZenveTo.BaseClasses;
using ZenveTo.DataLayer;
using ZenveTo.FloorPlanner.DataUtil.Data;
using System;
using System.Drawing;
using System.Linq;

namespace ZenveTo.FloorPlanner.DataUtil
{
    /// <summary>
    /// Class for Handling Moisture Mapping Points
    /// </summary>
    public class MoistureMappingPoints : BFTableRows<MoistureMappingPoint,
        FloorPlannerDataModel.MoistureMappingPointsDataTable,
        FloorPlannerDataModel.MoistureMappingPointsRow>
    {
        /// <summary>
        /// Constructor of MoistureMappingPoints
        /// </summary>
        /// <param name="parentId">ParentId(MoistureArea of MoistureMappingPoint)</param>
        /// <param name="parentType">Parent Type (Always MoistureMapping)</param>
        /// <param name="dbFactory">DbFactory(Required for Processing Database)</param>
        public MoistureMappingPoints(string parentId, string parentType, float zoomFactor, GenericDataFactory dbfactory)
            : base(dbfactory)
        {
            ZoomFactor = zoomFactor;

            string query = "Select * From MoistureMappingPoints Where ParentId ='" + EscapeSql(parentId) + "' And ParentType ='" + EscapeSql(parentType) + "' And (Active = 1 Or Active Is Null) " + "Order By Cast(Point_Tx As BigInt)";
            FillTable(query);
            ParentId = parentId;
            ParentType = parentType;
        }

        public MoistureMappingPoints(string parentId, string parentType, float zoomFactor, GenericDataFactory dbfactory, string lossid)
            : base(dbfactory)
        {
            ZoomFactor = zoomFactor;

            string query = "Select * From MoistureMappingPoints Where ParentId ='" + EscapeSql(parentId) + "' And ParentType ='" + EscapeSql(parentType) + "' And (Active = 1 Or Active Is Null) " + "Order By Cast(Point_Tx As BigInt)";
            FillTable(query);
            ParentId = parentId;
            ParentType = parentType;
        }

        /// <summary>
        /// Constructor of MoistureMappingPoints
        /// </summary>
        /// <param name="parentId">Parent is MoistureArea</param>
        /// <param name="dbFactory">GeneticDataFactory</param>
        public MoistureMappingPoints(string parentId, GenericDataFactory dbFactory)
            : base(dbFactory)
        {
            string query = "Select * From MoistureMappingPoints Where ParentId ='" + EscapeSql(parentId) + "'  And (Active = 1 Or Active Is Null) " + "Order By Cast(Point_Tx As BigInt)";

            FillTable(query);
            ParentId = parentId;
        }
        /// <summary>
        /// Constructor of MoistureMappingPoints
        /// This Constructor Used to get the MMP's based on Moisture Area Id
        /// </summary>
        /// <param name="parentId">Parent is MoistureArea</param>
        /// <param name="parentWallIndex">To get corresponding MMP's</param>
        /// <param name="dbFactory">GeneticDataFactory</param>
        public MoistureMappingPoints(string parentId, int parentWallIndex, GenericDataFactory dbFactory)
            : base(dbFactory)
        {

            string query = @"Select Distinct MoistureMappingPoints.* 
                                    From 
	                                    FloorObject Inner Join FloorObjectProperties
	                                    On FloorObject.UniqueId = FloorObjectProperties.ParentId
	                                    Inner Join MoistureMappingPoints 
	                                    On FloorObject.UniqueId = MoistureMappingPoints.ParentId
	                                    Inner Join MOISTUREREADING
	                                    On MoistureMappingPoints.UniqueId = MOISTUREREADING.ParentId 
                                    Where 
	                                    IsNull(FloorObject.ACTIVE, 1) = 1
	                                    And IsNull(FloorObjectProperties.ACTIVE, 1) = 1
	                                    And IsNull(MoistureMappingPoints.ACTIVE, 1) = 1
	                                    And IsNull(MOISTUREREADING.ACTIVE, 1) = 1
	                                    And FloorObject.[Type] = 'MoistureArea' 
	                                    And FloorObject.ParentId = '{0}'
	                                    And FloorObjectProperties.PropertyName = 'AreaIndex'
	                                    And Cast(FloorObjectProperties.PropertyValue As Int) = {1}";

            query = string.Format(query, EscapeSql(parentId), parentWallIndex);

            FillTable(query);
        }
        private MoistureMappingPoints(GenericDataFactory dbFactory, string sql)
            : base(dbFactory)
        {
            FillTable(sql);
        }

        private static string EscapeSql(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Get Count of Moisture Points based on ParentId and Parent Type (MoistureMapping)
        /// </summary>
        /// <param name="parentId">Parent Of Moisture Area</param>
        /// <returns>Count of Moisture Mapping Points</returns>
        public int ShowPointCountForThisWall(string parentId)
        {
            string sql = "Select count(*) From MoistureMappingPoints Where ParentId ='" + EscapeSql(parentId) + "' And (Active = 1 Or Active Is Null)";
            return Convert.ToInt32(DBFactory.ExecuteScalar(sql));
        }

        /// <summary>
        /// Get Total Count of MMP Points With Inner Walls Into Account
        /// </summary>
        /// <param name="parentId"></param>
        /// <returns></returns>
        public int GetMoisturePointCount(string parentId)
        {
            string sql = string.Format(
                                        @"Select 
	                                        count(MMP.UniqueId)
                                        From 
                                            FloorObject FO Inner Join MoistureMappingPoints MMP
                                            On FO.UniqueId = MMP.ParentId
                                        Where 
                                            FO.ParentId In 
                                            (
		                                        Select 
			                                        ParentId 
		                                        From FloorObject 
		                                        Where UniqueId = '{0}'
	                                        ) 
                                            And IsNull(FO.Active, 1) = 1"
                                        , EscapeSql(parentId));
            return Convert.ToInt32(DBFactory.ExecuteScalar(sql));
        }

        /// <summary>
        /// Time being we can assume that the Moisture Map is the Floor Plan Landscape Changes
        /// </summary>
        /// <param name="areaId"></param>
        /// <param name="dbFactory"></param>
        /// <returns></returns>
        public static MoistureMappingPoints GetOrphanPoints(string areaId, GenericDataFactory dbFactory)
        {
            string query = string.Format(@"select MMP.* from MoistureMappingPoints MMP
                            Inner join FloorObject FO on FO.UniqueId = MMP.ParentId and FO.Type = 'MoistureArea' AND ISNULL(FO.ACTIVE, 1) = 0
                            INNER JOIN DRY_AREA DA ON DA.GUID_TX = FO.ParentId AND ISNULL(DA.ACTIVE, 1) = 1
                            WHERE IsNull(MMP.ACTIVE, 1) = 1
                            AND DA.GUID_TX = '{0}'", EscapeSql(areaId));

            MoistureMappingPoints moistureMappingPoints = new MoistureMappingPoints(dbFactory, query);
            return moistureMappingPoints;
        }
        /// <summary>
        /// Default Index to get Moisture Point Object
        /// </summary>
        /// <param name="index">Index of Moisture Mapping Point</param>
        /// <returns>Single MMP</returns>
        public new MoistureMappingPoint this[int index]
        {
            get
            {
                MoistureMappingPoint temp = base[index];
                temp.ZoomFactor = ZoomFactor;
                return temp;
            }
        }
        /// <summary>
        /// Returns Current Parent Id
        /// </summary>
        public string ParentId { get; set; }

        /// <summary>
        /// Returns Current Parent Type
        /// </summary>
        public string ParentType { get; set; }

        /// <summary>
        /// Get Next Point Number for Current Moisture Mapping
        /// </summary>
        public int NextPoint
        {
            get
            {
                int dbNext = 0;
                try
                {
                    dbNext = GetMoisturePointCount(ParentId) + 1;
                }
                catch (Exception)
                {
                }

                int pointText = Count;

                try
                {
                    foreach (MoistureMappingPoint p in this)
                    {
                        int pText = Convert.ToInt32(p.PointText);

                        //if empty it would give error
                        if (pointText <= pText)
                            pointText = pText;
                    }
                }
                catch { }

                return Math.Max(dbNext, pointText + 1);
            }
        }

        /// <summary>
        /// Used to check whether We are in Moisture point drawing state or Not. If True it will allow user to draw more moisture points and its labels else it would be in Edit mode
        /// </summary>
        public bool IsInDrawingMode { get; set; }

        /// <summary>
        /// Get New Moisture Mapping Point
        /// </summary>
        public MoistureMappingPoint NewMoisturePoint
        {
            get
            {
                try
                {
                    MoistureMappingPoint mp = GetNewRow();
                    mp.ZoomFactor = ZoomFactor;
                    mp.UniqueId = Guid.NewGuid().ToString();
                    mp.ParentId = ParentId;
                    mp.ParentType = ParentType;
                    mp.PointText = NextPoint.ToString();
                    mp.HeightText = "0'0''";
                    mp.ContentName = "Unspecified";
                    mp.ContentId = 0;
                    mp.Height = 0;
                    mp.MaterialUnit = "Pts";
                    mp.IsExists = false;

                    AddRow(mp);
                    return mp;
                }
                catch (Exception)
                {
                    return null;
                }
            }
        }

        public float ZoomFactor { get; set; } = 100;

        public void Drag(PointF p)
        {
            try
            {
                for (int i = 0; i < Count; i++)
                {
                    this[i].IsInDrawingMode = this.IsInDrawingMode;
                    this[i].Drag(p);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// If While Deleting Parent Node to Check whether Child Exist or No
        /// </summary>
        /// <param name="parentId">Parent Id is the Moisture  Area Id</param>
        /// <param name="dbFactory">GenericDataFactory</param>
        /// <returns>Boolean</returns>
        public static bool HasMoistureReadings(string parentId, GenericDataFactory dbFactory)
        {
            try
            {
                string query = @"Select 
                                            MoistureReading.* 
                                      From 
                                            FloorObject Inner Join MoistureMappingPoints 
                                            On FloorObject.UniqueId = MoistureMappingPoints.ParentId
                                            Inner Join MoistureReading
                                            On MoistureMappingPoints.UniqueId = MoistureReading.ParentId 
                                      Where FloorObject.ParentId = '{0}' 
                                            And FloorObject.Type = 'MoistureArea' 
                                            And IsNull(FloorObject.ACTIVE, 1) = 1	                                       
	                                        And IsNull(MoistureMappingPoints.ACTIVE, 1) = 1
	                                        And IsNull(MoistureReading.ACTIVE, 1) = 1";

                query = string.Format(query, EscapeSql(parentId));
                DataTable dtMoistureReadings = dbFactory.ExecuteTable(query);
                return dtMoistureReadings.Rows.Count > 0;
            }
            catch (Exception)
            {
                //Could Not Find.  Return False
            }
            return false;
        }
    }
}
