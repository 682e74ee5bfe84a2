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
    /// the room: CreateMoistureAreas makes them for a room that has none (and
    /// CreateInsideWallMoistureAreas on its partition walls), and after the room changed
    /// shape, RecreateMoistureAreas rebuilds its stored areas on the new walls.
    /// </summary>
    public class MoistureMappingManager
    {
        #region Variables

        private List<MoistureArea> _moistureAreas;
        private const float CON_ZOOM = 100f;

        #endregion

        #region Properties

        public string CurrentFloorId { get; set; }

        /// <summary>The room whose moisture areas are managed.</summary>
        public IrregularShape CurrentObject { get; set; }

        public GenericDataFactory DBFactory { get; set; }

        /// <summary>
        /// Set by a screen whose room already has its moisture areas, so that none are made again.
        /// </summary>
        public static bool IsMoistureAreaPresent { get; set; }

        /// <summary>The moisture areas of the current room, as last rebuilt.</summary>
        public List<MoistureArea> MoistureAreas
        {
            get
            {
                if (_moistureAreas == null) _moistureAreas = new List<MoistureArea>();
                return _moistureAreas;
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
        /// Makes the moisture areas of a stored room that has none: the floor (index 0) and the ceiling (index -1) on
        /// the room's outline, and wall strip n on the room's wall n, each saved as a child of the room on its floor.
        /// </summary>
        public void CreateMoistureAreas(string floorId, string roomId)
        {
            try
            {
                MoistureAreas.Clear();
                FloorPlannerDataUtil dataUtil = new FloorPlannerDataUtil { DBFactory = DBFactory };
                IrregularShape room = dataUtil.CreateShape(roomId, CON_ZOOM);
                if (room == null || new MoistureAreaTable(floorId, roomId, DBFactory).Count > 0) return;

                CurrentFloorId = floorId;
                CurrentObject = room;
                for (int areaIndex = -1; areaIndex <= room.Walls.Count; areaIndex++)
                    SaveNewMoistureArea(dataUtil, CreateMoistureArea(room, areaIndex), floorId, roomId);
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }

        /// <summary>
        /// Makes a moisture area on each wall of the partition walls inside a stored room that has none there yet,
        /// numbered after the room's own walls.
        /// </summary>
        public void CreateInsideWallMoistureAreas(string roomId, float zoomFactor, GenericDataFactory dbFactory)
        {
            try
            {
                DBFactory = dbFactory;
                FloorPlannerDataUtil dataUtil = new FloorPlannerDataUtil { DBFactory = dbFactory };
                IrregularShape room = dataUtil.CreateShape(roomId, zoomFactor);
                if (room == null) return;

                List<int> existing = new List<int>();
                foreach (MoistureAreaRow row in new MoistureAreaTable(room.FloorId, roomId, dbFactory))
                    existing.Add(row.AreaIndex);
                int areaIndex = room.Walls.Count;
                foreach (PartitionWallRow row in new PartitionWallTable(room.FloorId, roomId, dbFactory))
                {
                    PartitionWall partition = dataUtil.CreatePartitionWall(room, row, zoomFactor);
                    if (partition == null) continue;
                    foreach (Wall wall in partition.Walls)
                    {
                        areaIndex++;
                        if (!existing.Contains(areaIndex))
                            SaveNewMoistureArea(dataUtil, new MoistureArea(areaIndex, wall, zoomFactor), room.FloorId, roomId);
                    }
                }
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }

        private void SaveNewMoistureArea(FloorPlannerDataUtil dataUtil, MoistureArea area, string floorId, string roomId)
        {
            if (area == null) return;
            area.UniqueId = Guid.NewGuid().ToString();
            area.FloorId = floorId;
            area.ParentId = roomId;
            area.DbFactory = DBFactory;
            area.DBFactory = DBFactory;
            dataUtil.SaveFloorObject(area, true);
            MoistureAreas.Add(area);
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
