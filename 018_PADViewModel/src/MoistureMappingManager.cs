using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Threading;
using PredictADry.BizLogic;
using ZenveTo.FloorPlanner.DataUtil;
using ZenveTo.FloorPlanner.ObjectClasses;
using ZenveTo.FloorPlanner.UtilityControls.MoistureMapping;

namespace PADViewModel
{
    /// <summary>
    /// The moisture map of the screens: the Windows Forms map control (MoistureMapControl) showing the moisture areas
    /// of one room (floor, ceiling and walls in their colours, made by 006's ZenveTo.MoistureMapping.Utils
    /// MoistureMappingManager), and the events a screen follows when a point is added, selected or removed.
    /// </summary>
    public class MoistureMappingManager
    {
        #region Variables
        private readonly Color _floorColor;
        private readonly Color _ceilingColor;
        private readonly Color _wallColor;
        #endregion

        public MoistureMappingManager(DataManager manager, Color floorColor, Color ceilingColor, Color wallColor)
        {
            PADDataManager = manager;
            _floorColor = floorColor;
            _ceilingColor = ceilingColor;
            _wallColor = wallColor;
            MoistureMapControl = new MoistureMapControl();
            MoistureMapControl.MoistureMappingObj.DBFactory = manager.DBFactory;
            MoistureMapControl.MoistureMappingObj.PointChanged += MoistureMappingObj_PointChanged;
        }

        #region Properties
        public DataManager PADDataManager { get; private set; }

        /// <summary>The loss whose readings colour the points (the loss explorer's current loss when none is given).</summary>
        public string LossId { get; set; }

        public Dispatcher UIDispatcher { get; set; }

        /// <summary>The map control that the screens host.</summary>
        public MoistureMapControl MoistureMapControl { get; private set; }

        /// <summary>The width of the map's drag handles (option DraggerWidth).</summary>
        public int MoistureMappingControlDragWidth { get; set; }

        /// <summary>The room shown.</summary>
        public Area CurrentArea { get; private set; }

        /// <summary>The selected point of the room shown.</summary>
        public MoistureMappingPoint CurrentPoint
        {
            get { return MoistureMapControl.MoistureMappingObj.CurrentPoint; }
        }

        public List<MoistureArea> FloorAreas
        {
            get { return MoistureMapControl.MoistureMappingObj.MoistureAreas.Where(a => a.AreaIndex == 0).ToList(); }
        }

        public List<MoistureArea> CeilingAreas
        {
            get { return MoistureMapControl.MoistureMappingObj.MoistureAreas.Where(a => a.AreaIndex < 0).ToList(); }
        }

        /// <summary>The names of the floor, ceiling and walls of the room shown.</summary>
        public List<string> Surfaces
        {
            get { return MoistureMapControl.MoistureMappingObj.MoistureAreas.Select(a => a.Text).ToList(); }
        }
        #endregion

        #region Events
        /// <summary>A point was added or selected; FloorObject is the moisture area shown.</summary>
        public event EventHandler<FloorObjectEventArgs> AddReading;

        /// <summary>A point was removed; FloorObject is the moisture area shown.</summary>
        public event EventHandler<FloorObjectEventArgs> TagRemovedClicked;

        /// <summary>The map was clicked on a point; AddedObject is the moisture area shown.</summary>
        public event FloorPlannerHandler LeftClicked;

        private void MoistureMappingObj_PointChanged(object sender, EventArgs e)
        {
            MoistureArea area = MoistureMapControl.MoistureMappingObj.CurrentArea;
            LeftClicked?.Invoke(this, new FloorPlannerEventArgs<FloorObject>(area));
            FloorObjectEventArgs args = new FloorObjectEventArgs { FloorObject = area };
            if (CurrentPoint == null)
                TagRemovedClicked?.Invoke(this, args);
            else
                AddReading?.Invoke(this, args);
        }
        #endregion

        #region Methods
        /// <summary>
        /// Shows the room of the area (a room of the area's level), its floor first, the areas in their colours.
        /// </summary>
        public void ShowMoistureMapping(Area area)
        {
            try
            {
                if (area == null) return;
                CurrentArea = area;
                MoistureMappingControl map = MoistureMapControl.MoistureMappingObj;
                map.LossId = LossId ?? PADDataManager.LossExplorer.CurrentLossId;
                map.ShowRoom(area.ParentId, area.AreaId);
                foreach (MoistureArea moistureArea in map.MoistureAreas)
                    moistureArea.BackgroundColor = moistureArea.AreaIndex == 0 ? _floorColor : moistureArea.AreaIndex < 0 ? _ceilingColor : _wallColor;
                map.Invalidate();
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }

        /// <summary>Shows the floor, ceiling or wall of this name (one of Surfaces) for points to be added or chosen on it.</summary>
        public void ShowSurface(string name)
        {
            MoistureArea area = MoistureMapControl.MoistureMappingObj.MoistureAreas.FirstOrDefault(a => a.Text == name);
            if (area != null)
                MoistureMapControl.MoistureMappingObj.ShowArea(area.AreaIndex);
        }

        /// <summary>Selects the point of this id (and shows its area).</summary>
        public void SetCurrentMoisturePoint(string pointId)
        {
            if (string.IsNullOrEmpty(pointId)) return;
            MoistureMapControl.SelectPoint(new MoistureMappingPoint(pointId, PADDataManager.DBFactory));
        }

        /// <summary>
        /// The material a point starts with: that of the point last saved on the same wall (or floor, ceiling), else
        /// in the same room; empty when none has one.
        /// </summary>
        public string GetDefaultContentId(string areaId, string wallId, string pointId)
        {
            try
            {
                IDbCommand command = PADDataManager.DBFactory.GetCommand(@"SELECT TOP 1 MMP.ContentName FROM MoistureMappingPoints MMP
                    INNER JOIN VW_TB_MM_POINTS P ON P.PointId = MMP.UniqueId
                    WHERE P.AreaId = @AreaId AND MMP.UniqueId <> @PointId AND IsNull(MMP.ContentName, '') <> '' AND IsNull(MMP.Active, 1) = 1
                    ORDER BY CASE WHEN MMP.ParentId = @WallId THEN 0 ELSE 1 END, MMP.UPDATE_DT DESC");
                PADDataManager.DBFactory.AddParameter(command, "@AreaId", DbType.String, areaId ?? string.Empty);
                PADDataManager.DBFactory.AddParameter(command, "@PointId", DbType.String, pointId ?? string.Empty);
                PADDataManager.DBFactory.AddParameter(command, "@WallId", DbType.String, wallId ?? string.Empty);
                return Convert.ToString(PADDataManager.DBFactory.ExecuteScalar(command));
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
            return string.Empty;
        }

        /// <summary>
        /// Removes the points of the room shown that were placed and never given a material or a reading.
        /// </summary>
        public void RemoveOrphanPoints(string franId, string insuranceCompany)
        {
            try
            {
                foreach (MoistureArea area in MoistureMapControl.MoistureMappingObj.MoistureAreas)
                {
                    foreach (MoistureMappingPoint point in area.MoisturePoints.Cast<MoistureMappingPoint>().ToList())
                    {
                        if (point.ContentId <= 0 && !PADDataManager.MoistureMappingUtil.IsPrevReadingsPresent(point.UniqueId))
                            area.RemoveMoisturePoint(point);
                    }
                }
                MoistureMapControl.MoistureMappingObj.RefreshExceptions();
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }

        /// <summary>Removes every point of the room shown.</summary>
        public void ResetMoistureMap()
        {
            try
            {
                foreach (MoistureArea area in MoistureMapControl.MoistureMappingObj.MoistureAreas)
                {
                    foreach (MoistureMappingPoint point in area.MoisturePoints.Cast<MoistureMappingPoint>().ToList())
                        area.RemoveMoisturePoint(point);
                    area.CurrentMoisturePoint = null;
                }
                MoistureMapControl.MoistureMappingObj.RefreshExceptions();
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }

        /// <summary>Reads the exceptions of the loss again and repaints the points in their colours.</summary>
        public void ValidateDirty()
        {
            MoistureMapControl.MoistureMappingObj.RefreshExceptions();
        }
        #endregion
    }
}
