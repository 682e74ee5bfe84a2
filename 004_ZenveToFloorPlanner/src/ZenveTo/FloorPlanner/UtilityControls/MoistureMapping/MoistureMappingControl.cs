using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using ZenveTo.DataLayer;
using ZenveTo.FloorPlanner.DataUtil;
using ZenveTo.FloorPlanner.ObjectClasses;
using ZenveTo.MoistureMapping.Utils;
using ZenveTo.RuleEngine;

namespace ZenveTo.FloorPlanner.UtilityControls.MoistureMapping
{
    /// <summary>
    /// The moisture map of a room: one of its moisture areas (its floor, its ceiling or a wall strip) is shown at a
    /// time; a click in it adds a moisture point or selects the one under the mouse, Delete removes the selected point
    /// (the points after it are numbered down). Points are coloured by their exception in the loss: not decreasing
    /// red, reading missing orange, goal met green, others blue.
    /// </summary>
    public class MoistureMappingControl : Control, IParentControl, IMoistureMappingControl
    {
        #region Variables
        private const int CON_MAP_MARGIN = 20;
        private readonly Drag _dragControl = new Drag(DragType.Normal);
        private readonly Drag _resizeLeft = new Drag(DragType.ResizeLeft);
        private readonly Drag _resizeTop = new Drag(DragType.ResizeTop);
        private readonly Drag _resizeRight = new Drag(DragType.ResizeRight);
        private readonly Drag _resizeBottom = new Drag(DragType.ResizeBottom);
        private readonly List<FloorObject> _floorObjects = new List<FloorObject>();
        private MitigationExceptionUtil _rules;
        #endregion

        public MoistureMappingControl()
        {
            DoubleBuffered = true;
            BackColor = Color.White;
            ZoomFactor = 100;
            MoistureMapManager = new MoistureMappingManager();
        }

        #region Properties
        public GenericDataFactory DBFactory { get; set; }

        /// <summary>The loss whose readings decide the colours of the points.</summary>
        public string LossId { get; set; }

        public float ZoomFactor { get; set; }

        /// <summary>Creates and keeps the moisture areas of the room.</summary>
        public MoistureMappingManager MoistureMapManager { get; private set; }

        public List<MoistureArea> MoistureAreas
        {
            get { return MoistureMapManager.MoistureAreas; }
        }

        /// <summary>The moisture area shown.</summary>
        public MoistureArea CurrentArea { get; private set; }

        /// <summary>
        /// Where the area shown is drawn: it is moved from its place on the floor plan to the top left of the map.
        /// </summary>
        public PointF MapOffset
        {
            get
            {
                if (CurrentArea == null || CurrentArea.Points.Count == 0) return PointF.Empty;
                return new PointF(CON_MAP_MARGIN - CurrentArea.Points.Min(p => p.DrawingPoint.X),
                    CON_MAP_MARGIN - CurrentArea.Points.Min(p => p.DrawingPoint.Y));
            }
        }

        public MoistureMappingPoint CurrentPoint
        {
            get { return CurrentArea == null ? null : CurrentArea.CurrentMoisturePoint; }
        }

        public bool IsDragable { set { } }

        public List<FloorObject> FloorObjects
        {
            get { return _floorObjects; }
        }

        public IDragControl DragControl { get { return _dragControl; } }
        public IDragControl ResizeLeft { get { return _resizeLeft; } }
        public IDragControl ResizeTop { get { return _resizeTop; } }
        public IDragControl ResizeRight { get { return _resizeRight; } }
        public IDragControl ResizeBottom { get { return _resizeBottom; } }

        private MitigationExceptionUtil Rules
        {
            get { return _rules ?? (_rules = new MitigationExceptionUtil(DBFactory)); }
        }
        #endregion

        /// <summary>Raised when a point is added, selected or removed.</summary>
        public event EventHandler PointChanged;

        #region Methods
        /// <summary>
        /// Shows the stored room <paramref name="roomId"/> of the floor, its floor area first; the room gets the
        /// moisture areas it lacks.
        /// </summary>
        public void ShowRoom(string floorId, string roomId)
        {
            try
            {
                MoistureMapManager.DBFactory = DBFactory;
                MoistureMapManager.CreateMoistureAreas(floorId, roomId);
                foreach (MoistureArea area in MoistureAreas)
                {
                    area.ParentControl = this;
                    area.LossId = LossId;
                    area.IsDragable = false;
                }
                ShowArea(0);
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }

        /// <summary>Shows the floor (0), the ceiling (below 0) or the strip of wall n (n) of the room.</summary>
        public void ShowArea(int areaIndex)
        {
            CurrentArea = MoistureAreas.FirstOrDefault(a => areaIndex < 0 ? a.AreaIndex < 0 : a.AreaIndex == areaIndex);
            Invalidate();
        }

        /// <summary>Adds a moisture point at <paramref name="p"/> (on the floor plan) of the area shown; null where one stands already.</summary>
        public MoistureMappingPoint AddPoint(Point p)
        {
            if (CurrentArea == null) return null;
            MoistureMappingPoint point = CurrentArea.AddMoisturePoint(p, LossId);
            RefreshExceptions();
            OnPointChanged();
            return point;
        }

        /// <summary>Shows the area of the point and selects it.</summary>
        public void SelectPoint(MoistureMappingPoint point)
        {
            foreach (MoistureArea area in MoistureAreas)
            {
                if (point != null && area.SetMoisturePoint(point.UniqueId))
                {
                    CurrentArea = area;
                    break;
                }
            }
            Invalidate();
        }

        /// <summary>Removes the selected point; the points numbered after it move down by one.</summary>
        public void RemoveCurrentPoint()
        {
            if (CurrentPoint == null) return;
            CurrentArea.RemoveMoisturePoint(CurrentPoint);
            CurrentArea.CurrentMoisturePoint = null;
            RefreshExceptions();
            OnPointChanged();
        }

        /// <summary>Reads the exceptions of the loss again (after readings changed) and repaints the points.</summary>
        public void RefreshExceptions()
        {
            _rules = null;
            foreach (MoistureArea area in MoistureAreas)
            {
                string current = area.CurrentMoisturePoint == null ? string.Empty : area.CurrentMoisturePoint.UniqueId;
                area.MoisturePoints = null;
                area.SetMoisturePoint(current);
            }
            Invalidate();
        }

        /// <summary>The colour class of a point: MainExceptionMatched (not decreasing), SubExceptionMatched (reading
        /// missing), NotApplicable (goal met) or Other.</summary>
        public MoistureMappingExceptionType GetExceptionType(string pointId)
        {
            switch (Rules.GetMMExceptionType_Point(pointId, LossId ?? string.Empty))
            {
                case MoistureMappingExceptionType.MoistureReadingNotDecreasing:
                case MoistureMappingExceptionType.BothMissingAndNotDecreasing:
                    return MoistureMappingExceptionType.MainExceptionMatched;
                case MoistureMappingExceptionType.MoistureMappingPointReadingMissing:
                    return MoistureMappingExceptionType.SubExceptionMatched;
                case MoistureMappingExceptionType.MetMoistureGoals:
                case MoistureMappingExceptionType.MetEMCValue:
                    return MoistureMappingExceptionType.NotApplicable;
                default:
                    return MoistureMappingExceptionType.Other;
            }
        }

        public void AddToUndoList(List<FloorObject> floorObjects, UnDoTypes undoType) { }

        public void OnSaved(FloorObject floorObject) { }

        private void OnPointChanged()
        {
            Invalidate();
            if (PointChanged != null)
                PointChanged(this, EventArgs.Empty);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (CurrentArea == null) return;
            PointF offset = MapOffset;
            e.Graphics.TranslateTransform(offset.X, offset.Y);
            CurrentArea.Draw(e.Graphics);
            CurrentArea.DrawPoints(e.Graphics);
        }

        protected override void OnMouseClick(MouseEventArgs e)
        {
            base.OnMouseClick(e);
            if (CurrentArea == null || e.Button != MouseButtons.Left) return;
            PointF offset = MapOffset;
            Point location = new Point(e.X - (int)offset.X, e.Y - (int)offset.Y);
            if (CurrentArea.IsExistingMoisturePoint(location))
            {
                CurrentArea.SelectCurrentMoisturePoint();
                OnPointChanged();
            }
            else if (FloorPlannerCommonUtil.IsPointInsideTheArea(CurrentArea.Points, location))
                AddPoint(location);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if (e.KeyCode == Keys.Delete)
                RemoveCurrentPoint();
        }
        #endregion
    }
}
