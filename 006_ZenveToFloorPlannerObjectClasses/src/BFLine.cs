#region Using directives

using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;

using ZenveTo.FloorPlanner.DataUtil;

#endregion

namespace ZenveTo.FloorPlanner.ObjectClasses
{
    /// <summary>
    /// A free line drawn on the floor (one wall of no thickness), optionally with an arrow head
    /// at its end. Its start is stored as Left/Top and its end as Width/Length, so that a line
    /// read back from the database keeps its direction.
    /// </summary>
    public class BFLine : FloorObject
    {
        #region Variables

        private bool _showPointer;

        #endregion

        #region Constructor

        /// <summary>A line from (x1, y1) to (x2, y2), in pixels at the zoom.</summary>
        public BFLine(float x1, float y1, float x2, float y2, float zoomFactor)
        {
            ZoomFactor = zoomFactor;
            BackgroundColor = Color.Black;
            Wall wall = new Wall(new BFPoint(x1, y1, zoomFactor), new BFPoint(x2, y2, zoomFactor), WallSide.None, zoomFactor);
            wall.WallWidthInInches = 0;
            AddWall(wall);
            // Closed marks a finished object (the planner saves only those); a template is opened by its placer.
            Closed = true;
            UpdateDimensions(DragType.All);
        }

        #endregion

        #region Properties

        [Browsable(false)]
        public override FloorObjectType ObjectType
        {
            get { return FloorObjectType.Line; }
        }

        [Browsable(false)]
        public override string MenuText
        {
            get { return "Line"; }
        }

        /// <summary>Draws an arrow head at the end of the line.</summary>
        public bool ShowPointer
        {
            get { return _showPointer; }
            set
            {
                _showPointer = value;
                Dirty = true;
            }
        }

        #endregion

        #region Dimensions

        /// <summary>Left/Top hold the start of the line and Width/Length its end.</summary>
        public override void UpdateDimensions(DragType dragType)
        {
            try
            {
                if (Walls.Count == 0) return;
                Wall wall = Walls[0];
                Dimensions.Left.Pixel = wall.Start.X;
                Dimensions.Top.Pixel = wall.Start.Y;
                Dimensions.Width.Pixel = wall.End.X;
                Dimensions.Length.Pixel = wall.End.Y;
                wall.ChangeWidth();
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }

        #endregion

        #region Drawing

        public override void Draw(Graphics gr)
        {
            try
            {
                if (Walls.Count == 0) return;
                Wall wall = Walls[0];
                using (Pen pen = new Pen(Selected ? FloorPlannerCommonUtil.SelectedColor : BackgroundColor, 2))
                {
                    if (ShowPointer)
                        pen.CustomEndCap = new AdjustableArrowCap(4, 4);
                    gr.DrawLine(pen, wall.Start.DrawingPoint, wall.End.DrawingPoint);
                }
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }

        public override void DrawFadedObject(Graphics gr)
        {
            try
            {
                if (Walls.Count == 0) return;
                using (Pen pen = new Pen(Color.Silver, 2))
                    gr.DrawLine(pen, Walls[0].Start.DrawingPoint, Walls[0].End.DrawingPoint);
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }

        /// <summary>A line has no floor to fill.</summary>
        public override void FillWalls(Graphics gr)
        {
        }

        /// <summary>The length of the line, written beside it.</summary>
        public override void DrawWidths(Graphics gr)
        {
            if (Walls.Count > 0 && Selected)
                Walls[0].WriteWidth(gr, true);
        }

        #endregion

        #region Selection

        /// <summary>True when the point lies within a few pixels of the line.</summary>
        public override bool Select(PointF p)
        {
            bool hit = Walls.Count > 0 && Wall.DistanceToSegment(p, Walls[0].Start.DrawingPoint, Walls[0].End.DrawingPoint) <= 4f;
            Selected = hit;
            return hit;
        }

        /// <summary>The move handle sits on the middle of the line, the two resize handles on its ends.</summary>
        public override void AssociateResizableControls()
        {
            try
            {
                AddDragControl();
                HideDragControls();
                if (Walls.Count == 0) return;
                Drag left = ResizeLeftControl, right = ResizeRightControl;
                if (left != null)
                {
                    left.ParentControl = this;
                    left.DragDirection = Direction.Both;
                    left.Points = null;
                    left.Points.Add(Walls[0].Start);
                }
                if (right != null)
                {
                    right.ParentControl = this;
                    right.DragDirection = Direction.Both;
                    right.Points = null;
                    right.Points.Add(Walls[0].End);
                }
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }

        public override void SetControls()
        {
            if (Locked || Walls.Count == 0) return;
            SetDragControl();
            PlaceOn(ResizeLeftControl, Walls[0].Start.DrawingPoint);
            PlaceOn(ResizeRightControl, Walls[0].End.DrawingPoint);
            if (ResizeTopControl != null) ResizeTopControl.Visible = false;
            if (ResizeBottomControl != null) ResizeBottomControl.Visible = false;
        }

        private void PlaceOn(Drag drag, PointF p)
        {
            if (drag == null) return;
            drag.Left = Convert.ToInt32(p.X - drag.Width / 2f);
            drag.Top = Convert.ToInt32(p.Y - drag.Height / 2f);
            drag.Visible = true;
        }

        /// <summary>A line is valid while it has a length.</summary>
        internal override bool ValidatePoints()
        {
            return Walls.Count > 0 && (Math.Abs(Walls[0].Start.X - Walls[0].End.X) >= 1 || Math.Abs(Walls[0].Start.Y - Walls[0].End.Y) >= 1);
        }

        #endregion

        #region Copy

        public override FloorObject Clone(FloorObject parentObject)
        {
            try
            {
                BFLine clone = new BFLine(Walls[0].Start.X, Walls[0].Start.Y, Walls[0].End.X, Walls[0].End.Y, ZoomFactor);
                clone.ShowPointer = ShowPointer;
                return CloneProperties(clone);
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
            return null;
        }

        #endregion
    }
}
