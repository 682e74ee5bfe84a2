#region Using directives

using System;
using System.Collections.Generic;

using ZenveTo.DataLayer;
using ZenveTo.FloorPlanner.DataUtil;
using ZenveTo.FloorPlanner.ObjectClasses;

#endregion

namespace ZenveTo.MoistureMapping.Utils
{
    /// <summary>
    /// Keeps the moisture areas of one room (its floor, ceiling and wall strips) in step with
    /// the room: CreateMoistureAreas gives a room the areas it lacks (the moisture map), and
    /// after the room changed shape, RecreateMoistureAreas rebuilds its stored areas on the new walls.
    /// </summary>
    public class MoistureMappingManager
    {
        #region Variables

        private List<MoistureArea> _moistureAreas;
        private SortedList<string, List<MoistureArea>> _insideWallAreasList;

        #endregion

        #region Properties

        public string CurrentFloorId { get; set; }

        /// <summary>The room whose moisture areas are managed.</summary>
        public IrregularShape CurrentObject { get; set; }

        public GenericDataFactory DBFactory { get; set; }

        /// <summary>The moisture areas of the current room, as last rebuilt.</summary>
        public List<MoistureArea> MoistureAreas
        {
            get
            {
                if (_moistureAreas == null) _moistureAreas = new List<MoistureArea>();
                return _moistureAreas;
            }
        }

        /// <summary>Set while the moisture areas of the room being drawn are made already; the screens then make none.</summary>
        public static bool IsMoistureAreaPresent { get; set; }

        /// <summary>The kind of moisture map the room is shown as.</summary>
        public MoistureMappingType Type { get; set; }

        /// <summary>The moisture areas on the room's inside (partition) walls, by wall id.</summary>
        public SortedList<string, List<MoistureArea>> InsideWallAreasList
        {
            get
            {
                if (_insideWallAreasList == null) _insideWallAreasList = new SortedList<string, List<MoistureArea>>();
                return _insideWallAreasList;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Rebuilds every stored moisture area of the current room on the room's walls as they
        /// are now: the floor (index 0) and the ceiling (index below 0) on the room's outline,
        /// wall strip n on the room's wall n (its moisture points stay with it). Each keeps its
        /// identity and is saved again.
        /// </summary>
        public void RecreateMoistureAreas()
        {
            try
            {
                MoistureAreas.Clear();
                IrregularShape room = CurrentObject;
                if (room == null || DBFactory == null || string.IsNullOrEmpty(room.UniqueId)) return;

                FloorPlannerDataUtil dataUtil = new FloorPlannerDataUtil { DBFactory = DBFactory };
                foreach (MoistureAreaRow row in new MoistureAreaTable(CurrentFloorId, room.UniqueId, DBFactory))
                {
                    MoistureArea area = CreateMoistureArea(room, row.AreaIndex);
                    if (area == null) continue;
                    area.UniqueId = row.Id;
                    area.IsExists = true;
                    area.FloorId = CurrentFloorId;
                    area.ParentId = room.UniqueId;
                    area.DbFactory = DBFactory;
                    area.DBFactory = DBFactory;
                    dataUtil.SaveFloorObject(area, true);
                    MoistureAreas.Add(area);
                }
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }

        /// <summary>
        /// Gives the stored room <paramref name="roomId"/> of the floor the moisture areas it lacks (its floor,
        /// its ceiling and a strip on each wall, which carry the moisture points) and makes them the current ones.
        /// </summary>
        public void CreateMoistureAreas(string floorId, string roomId)
        {
            try
            {
                FloorPlannerDataUtil dataUtil = new FloorPlannerDataUtil { DBFactory = DBFactory };
                IrregularShape room = dataUtil.CreateShape(roomId, 100f);
                if (room == null) return;

                List<int> stored = new List<int>();
                foreach (MoistureAreaRow row in new MoistureAreaTable(floorId, roomId, DBFactory))
                    stored.Add(row.AreaIndex);
                MoistureAreas.Clear();
                for (int areaIndex = -1; areaIndex <= room.Walls.Count; areaIndex++)
                {
                    if (stored.Contains(areaIndex)) continue;
                    MoistureArea area = CreateMoistureArea(room, areaIndex);
                    area.UniqueId = Guid.NewGuid().ToString();
                    area.FloorId = floorId;
                    area.ParentId = roomId;
                    area.DbFactory = DBFactory;
                    area.DBFactory = DBFactory;
                    dataUtil.SaveFloorObject(area, true);
                    MoistureAreas.Add(area);
                }

                CurrentFloorId = floorId;
                CurrentObject = room;
                if (stored.Count > 0)
                    RecreateMoistureAreas();
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }

        /// <summary>
        /// Gives each inside (partition) wall of the stored room <paramref name="roomId"/> the moisture areas it lacks
        /// (a strip on each of its walls, which carry the wall's moisture points) and lists them by wall id in
        /// InsideWallAreasList.
        /// </summary>
        public void CreateInsideWallMoistureAreas(string roomId, float zoomFactor, GenericDataFactory dbFactory)
        {
            try
            {
                DBFactory = dbFactory;
                FloorPlannerDataUtil dataUtil = new FloorPlannerDataUtil { DBFactory = dbFactory };
                IrregularShape room = dataUtil.CreateShape(roomId, zoomFactor);
                if (room == null) return;

                InsideWallAreasList.Clear();
                foreach (PartitionWallRow row in new PartitionWallTable(room.FloorId, roomId, dbFactory))
                {
                    PartitionWall partition = dataUtil.CreatePartitionWall(room, row, zoomFactor);
                    if (partition == null) continue;

                    List<int> stored = new List<int>();
                    foreach (MoistureAreaRow areaRow in new MoistureAreaTable(room.FloorId, partition.UniqueId, dbFactory))
                        stored.Add(areaRow.AreaIndex);
                    List<MoistureArea> areas = new List<MoistureArea>();
                    for (int areaIndex = 1; areaIndex <= partition.Walls.Count; areaIndex++)
                    {
                        if (stored.Contains(areaIndex)) continue;
                        MoistureArea area = new MoistureArea(areaIndex, partition.Walls[areaIndex - 1], zoomFactor, true);
                        area.UniqueId = Guid.NewGuid().ToString();
                        area.FloorId = room.FloorId;
                        area.ParentId = partition.UniqueId;
                        area.DbFactory = dbFactory;
                        area.DBFactory = dbFactory;
                        dataUtil.SaveFloorObject(area, true);
                        areas.Add(area);
                    }
                    InsideWallAreasList[partition.UniqueId] = areas;
                }
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }

        private static MoistureArea CreateMoistureArea(IrregularShape room, int areaIndex)
        {
            if (areaIndex > 0)
                return areaIndex <= room.Walls.Count ? new MoistureArea(areaIndex, room.Walls[areaIndex - 1], room.ZoomFactor) : null;

            MoistureArea area = new MoistureArea(areaIndex, room.ZoomFactor);
            foreach (Wall wall in room.Walls)
                area.AddPoint(wall.Start.DrawingPoint);
            area.Complete(false);
            area.Dimensions.AreaHeight.Dimension = room.Dimensions.AreaHeight.Dimension;
            return area;
        }

        #endregion
    }
}
