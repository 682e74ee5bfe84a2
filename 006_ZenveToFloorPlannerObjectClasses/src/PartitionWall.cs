/*
 * A single straight wall placed inside a parent floor object, drawn as a filled wall with end caps
 * and width labels. CreateWalls builds the wall from two coordinates; when the end falls outside
 * the parent area, it pulls the end back to where the line meets one of the parent's walls.
 * UpdateDimensions then copies the wall's position and width into Dimensions. Dragging uses three
 * handles: one carrying both endpoints, and two carrying the start or the end alone. When a drag
 * completes, AdjustToParent snaps endpoints lying within 10 units of a matching parent wall onto
 * it before the base completion runs, and Validate requires both endpoints to be inside the parent
 * area.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using System.ComponentModel;

using ZenveTo.FloorPlanner.DataUtil;


namespace ZenveTo.FloorPlanner.ObjectClasses
{
    public class PartitionWall : AreaObjects
    {
        /// <summary>
        /// Stores the parent used for clipping, validation and snapping, and the zoom factor passed
        /// to every point and wall built later.
        /// </summary>
        public PartitionWall(FloorObject parentObject, float zoomFactor)
        {
            ParentObject = parentObject;
            ZoomFactor = zoomFactor;
        }

        public override FloorObjectType ObjectType
        {
            get
            {
                return FloorObjectType.PartitionWall;
            }
        }

        public override void Draw(Graphics gr)
        {
            try
            {
                // Makes sure the wall points back to this object before drawing, in case it was
                // built without that link.
                if (CurrentWall.ParentObject == null)
                    CurrentWall.ParentObject = this;

                CurrentWall.DrawWall(gr, FloorPlannerCommonUtil.WallColor);
                CurrentWall.FillWalls(gr);

                Wall innerLine = CurrentWall.InnerLine;
                Wall outerLine = CurrentWall.OuterLine;
                using (Pen pen = new Pen(FloorPlannerCommonUtil.WallColor, 2))
                {
                    // These two lines close the wall's ends by joining the inner and outer lines
                    // at the start and at the end.
                    gr.DrawLine(pen, innerLine.Start.DrawingPoint, outerLine.Start.DrawingPoint);
                    gr.DrawLine(pen, innerLine.End.DrawingPoint, outerLine.End.DrawingPoint);
                }

                DrawWidths(gr);
            }
            catch (Exception er)
            {
                er.LogThis();
            }
        }

        /// <summary>
        /// With clearWalls true, the old walls are discarded, but the first one's UniqueId is
        /// carried over to the new wall so the replacement keeps the same identity.
        /// </summary>
        public void CreateWalls(float x1, float y1, float x2, float y2, bool clearWalls)
        {
            BFPoint p1 = new BFPoint(x1, y1, ZoomFactor);
            BFPoint p2 = new BFPoint(x2, y2, ZoomFactor);

            string wallId = string.Empty;
            if (Walls.Count > 0)
                wallId = Walls[0].UniqueId;

            if (clearWalls)
            {
                Walls.Clear();
            }

            Wall wall = new Wall(p1, p2, WallSide.None, ZoomFactor);
            if (!string.IsNullOrEmpty(wallId))
                wall.UniqueId = wallId;

            Walls.Add(wall);

            if (string.IsNullOrEmpty(Text))
                Text = "Inside Wall " + Index.ToString();

            // If the end lies outside the parent area, each parent wall is tested for an
            // intersection with the segment, and a result with both coordinates at -99 counts as
            // none. The first intersection to the right of the start (larger X) becomes the new
            // end, and later walls are not checked.
            if (!IsEndPointInsideTheParentObject)
            {
                foreach (Wall parentWall in ParentObject.Walls)
                {
                    PointF intersectionPoint = parentWall.GetInterSectionPoint(p1, p2);
                    if (!(-99f).Equals(intersectionPoint.X) || !(-99f).Equals(intersectionPoint.Y))
                    {
                        if (intersectionPoint.X > p1.X)
                        {
                            p2.X = intersectionPoint.X;
                            p2.Y = intersectionPoint.Y;
                            break;
                        }
                    }
                }
            }

            UpdateDimensions(DragType.Drag);
            CurrentWall.ParentObject = this;
        }

        /// <summary>
        /// Appends a new wall to any existing walls instead of replacing them; clipping to the
        /// parent works as in the overload above.
        /// </summary>
        public override void CreateWalls(float x1, float y1, float x2, float y2)
        {
            BFPoint p1 = new BFPoint(x1, y1, ZoomFactor);
            BFPoint p2 = new BFPoint(x2, y2, ZoomFactor);

            string wallId = string.Empty;
            if (Walls.Count > 0)
                wallId = Walls[0].UniqueId;

            Wall wall = new Wall(p1, p2, WallSide.None, ZoomFactor);
            Walls.Add(wall);

            if (string.IsNullOrEmpty(Text))
                Text = "Inside Wall" + Index.ToString();

            if (!IsEndPointInsideTheParentObject)
            {
                foreach (Wall parentWall in ParentObject.Walls)
                {
                    PointF intersectionPoint = parentWall.GetInterSectionPoint(p1, p2);
                    if (!(-99f).Equals(intersectionPoint.X) || !(-99f).Equals(intersectionPoint.Y))
                    {
                        if (intersectionPoint.X > p1.X)
                        {
                            p2.X = intersectionPoint.X;
                            p2.Y = intersectionPoint.Y;
                            break;
                        }
                    }
                }
            }

            UpdateDimensions(DragType.Drag);
            CurrentWall.ParentObject = this;
        }

        public override bool Select(PointF p)
        {
            // Selection is a hit test on the current wall alone, and the result goes through the
            // Selected setter, which attaches or removes the handles.
            Selected = CurrentWall.Select(p);
            return Selected;
        }

        public override void SetSelectedProperties()
        {
            
        }

        [Browsable(false)]
        public override bool IsValidPoints
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Snaps endpoints onto nearby parent walls. A vertical partition is compared only with top
        /// and bottom walls, using Y distance; a horizontal one only with left and right walls,
        /// using X distance. GetPoint gives the matching point on each parent wall for the start
        /// and for the end.
        /// </summary>
        public override void AdjustToParent()
        {
            try
            {
                Wall CurrentWall = this.CurrentWall;
                Direction direction = CurrentWall.Direction;
                List<Wall> parentWalls = ParentObject.Walls;
                PointF pStart = CurrentWall.Start.DrawingPoint;
                PointF pEnd = CurrentWall.End.DrawingPoint;
                // Snap tolerance, in the same units as DrawingPoint.
                float max = 10f;
                foreach (Wall parentWall in parentWalls)
                {
                    PointF wallPStart = parentWall.GetPoint(pStart);
                    PointF wallPEnd = parentWall.GetPoint(pEnd);
                    float distanceFromStart = Math.Abs(wallPStart.X - pStart.X);
                    float distanceFromEnd = Math.Abs(wallPEnd.X - pEnd.X);

                    switch (direction)
                    {
                        case Direction.Vertical:
                            if (parentWall.Side != WallSide.Top &&
                                parentWall.Side != WallSide.Bottom)
                                continue;
                            distanceFromStart = Math.Abs(wallPStart.Y - pStart.Y);
                            distanceFromEnd = Math.Abs(wallPEnd.Y - pEnd.Y);
                            break;
                        case Direction.Horizontal:
                            if (parentWall.Side != WallSide.Left &&
                                parentWall.Side != WallSide.Right)
                                continue;
                            break;
                    }

                    // For each wall, the end snaps if it is farther than the start but still
                    // within 10; otherwise the start snaps if it is within 10. Example: with start
                    // 4 and end 8 away, the end snaps; with start 4 and end 30 away, the start
                    // snaps. Distances use the positions read before the loop, and a later wall
                    // can move a point again.
                    if (distanceFromEnd > distanceFromStart && distanceFromEnd <= max)
                    {
                        CurrentWall.End.X = wallPEnd.X;
                        CurrentWall.End.Y = wallPEnd.Y;
                    }
                    else if (distanceFromStart <= max)
                    {
                        CurrentWall.Start.X = wallPStart.X;
                        CurrentWall.Start.Y = wallPStart.Y;
                    }
                }
            }
            catch (Exception er)
            {
                er.LogThis();
            }
        }

        internal override bool ValidatePoints()
        {
            return Validate();
        }

        /// <summary>
        /// With a parent, both endpoints must lie inside its area or validation fails. A wall
        /// thinner than one foot is widened to one foot and still counts as valid.
        /// </summary>
        protected override bool Validate()
		{

			if (ParentObject != null)
			{
				if (!IsStartPointInsideTheParentObject || !IsEndPointInsideTheParentObject)
					return false;
			}
            if (CurrentWall.Width.Feet < 1)
                CurrentWall.ChangeWidth(1f, false);
			return true;
		}

        /// <summary>
        /// Any exception, including one from a missing ParentObject, is logged and reported as
        /// outside.
        /// </summary>
        private bool IsStartPointInsideTheParentObject
        {
            get
            {
                try
                {
                    return ParentObject.IsPointInsideTheArea(CurrentWall.Start.DrawingPoint);
                }
                catch (Exception er)
                {
                    er.LogThis();
                }
                return false;
            }
        }

        /// <summary>
        /// Number used in the default name "Inside Wall N".
        /// </summary>
        public int Index { get; set; }
        private bool IsEndPointInsideTheParentObject 
        {
            get
            {
                try
                {
                    return ParentObject.IsPointInsideTheArea(CurrentWall.End.DrawingPoint);
                }
                catch (Exception er)
                {
                    er.LogThis();
                }
                return false;
            } 
        }
        [Browsable(false)]
        public override FloorObjectDimension Width
        {
            get
            {
                return CurrentWall.Width;
            }
        }

        /// <summary>
        /// Width and Height both report the wall's Width, so UpdateDimensions writes the same value
        /// into Dimensions.Width and Dimensions.Length.
        /// </summary>
        [Browsable(false)]
        public override FloorObjectDimension Height
        {
            get
            {
                return CurrentWall.Width;
            }
        }

        public override void UpdateDimensions(DragType dragType)
        {
            // Left and Top come from the wall's external start point, in pixels.
            Dimensions.Left.Pixel = CurrentWall.ExternalStartPoint.X;
            Dimensions.Top.Pixel = CurrentWall.ExternalStartPoint.Y;

            Dimensions.Width.Dimension = Width.Dimension;
            Dimensions.Length.Dimension = Height.Dimension;
        }

        /// <summary>
        /// Each of the three update hooks recomputes every dimension from the wall, because
        /// position and size come from the same source.
        /// </summary>
        public override void UpdateLeftTop()
        {
            UpdateDimensions(DragType.Drag);
        }

        public override void UpdateLength()
        {
            UpdateDimensions(DragType.Drag);
        }

        public override void UpdateWidth()
        {
            UpdateDimensions(DragType.Drag);
        }

        /// <summary>
        /// The left-resize control serves as the start handle and the top-resize control as the end
        /// handle; the right and bottom resize handles are hidden, leaving two endpoint handles
        /// plus the drag handle.
        /// </summary>
        public override void AssociateResizableControls()
        {
            AddDragControl();
            AddResizeLeftControl();
            AddResizeTopControl();
            ShowDragControls();
            SetResizeRightAndBottomControlVisibility(false);
        }

        public override void AddDragControl()
        {
            DragControl.ParentControl = this;
            DragControl.DragDirection = Direction.Both;
            DragControl.Points = null;
            DragControl.Points.Add(CurrentWall.Start);
            DragControl.Points.Add(CurrentWall.End);
        }

        public override void AddResizeLeftControl()
        {
            ResizeLeftControl.ParentControl = this;
            ResizeLeftControl.DragDirection = Direction.Both;
            ResizeLeftControl.Points = null;
            ResizeLeftControl.Points.Add(CurrentWall.Start);
        }

        public override void AddResizeTopControl()
        {
            ResizeTopControl.ParentControl = this;
            ResizeTopControl.DragDirection = Direction.Both;
            ResizeTopControl.Points = null;
            ResizeTopControl.Points.Add(CurrentWall.End); 	
        }

        /// <summary>
        /// Places handles only when the object is not locked: the drag handle at the wall centre
        /// and the resize handles at the start and end. For a Height-faced wall, each handle is
        /// shifted up and left by its own size. Each placement has its own try, so one failure
        /// doesn't stop the rest.
        /// </summary>
        public override void SetControls()
        {
            try
            {
                if (Locked == false)
                {
                    try
                    {
                        PointF p = CurrentWall.CenterPoint;
                        switch (CurrentWall.Face)
                        {
                            case WallFace.Height:
                                p.X -= DragControl.Width;
                                p.Y -= DragControl.Height;
                                break;
                            default:
                                break;
                        }
                        // Convert.ToInt32 rounds the float position to the nearest integer.
                        DragControl.Left = Convert.ToInt32(p.X);
                        DragControl.Top = Convert.ToInt32(p.Y);
                    }
                    catch(Exception er)
                    {
                        er.LogThis();
                    }

                    try
                    {
                        PointF p1 = CurrentWall.Start.DrawingPoint;
                        switch (CurrentWall.Face)
                        {
                            case WallFace.Height:
                                p1.X -= ResizeLeftControl.Width;
                                p1.Y -= ResizeLeftControl.Height;
                                break;
                            default:
                                break;
                        }
                        ResizeLeftControl.Left = Convert.ToInt32(p1.X);
                        ResizeLeftControl.Top = Convert.ToInt32(p1.Y);
                    }
                    catch (Exception er)
                    {
                        er.LogThis();
                    }

                    try
                    {
                        PointF p2 = CurrentWall.End.DrawingPoint;
                        switch (CurrentWall.Face)
                        {
                            case WallFace.Height:
                                p2.X -= ResizeTopControl.Width;
                                p2.Y -= ResizeTopControl.Height;
                                break;
                            default:
                                break;
                        }
                        ResizeTopControl.Left = Convert.ToInt32(p2.X);
                        ResizeTopControl.Top = Convert.ToInt32(p2.Y);
                    }
                    catch (Exception er)
                    {
                        er.LogThis();
                    }

                    try
                    {
                        SetResizeRightAndBottomControlVisibility(false);
                    }
                    catch (Exception er)
                    {
                        er.LogThis();
                    }
                }
            }
            catch (Exception er)
            {
                er.LogThis();
            }
        }

        public override void DrawFadedObject(Graphics gr)
        {
            // The faded copy draws only the current wall, in a transparent colour.
            DrawCurrentWall(gr, Color.Transparent);
        }

        public override void UpdateChildDimensions(DragType dragType)
        {
        }

        public override void SetPixelArea()
        {
        }

        public override void CalulateDistanceFromTopLeft()
        {
        }

        internal override bool OnMouseMove(IDragControl dragControl)
        {
            try
            {
            }
            catch (Exception er)
            {
                er.LogThis();
            }
            return true;
        }

        #region Public Properties

        /// <summary>
        /// Overridden to show AreaWidth in the property grid.
        /// </summary>
        [Browsable(true)]
        public override Dimension<float> AreaWidth
        {
            get
            {
                return base.AreaWidth;
            }
        }

        [Category("Appearance")]
        [Browsable(true)]
        [Description("Name of the area")]
        [DisplayName("Name")]
        public string Name
        {
            get
            {
                return base.Text;
            }
            // Stores the name as Text and refreshes so the label updates.
            set
            {
                base.Text = value;
                UpdateAndRefresh(true);
            }
        }

        internal int WallThickness
        {
            get
            {
                return CurrentWall.WallWidthInInches;
            }
            set
            {
                CurrentWall.WallWidthInInches = value;
                UpdateAndRefresh(false);
            }
        }

        #endregion
    
        public override FloorObject Clone(FloorObject parentObject)
        {
            try
            {
            }
            catch (Exception er)
            {
                er.LogThis();
            }
            return null;
        }

        public override bool Selected
        {
            get
            {
                return base.Selected;
            }
            // Writes the backing field directly instead of using the base setter, then either
            // attaches the handles and selects, or deselects.
            set
            {
                _selected = value;
                if (value == true)
                {
                    AssociateResizableControls();
                    Select();
                }
                else
                    DeSelect();
            }
        }

        [Browsable(false)]
        public override int Left
        {
            // Reads the first wall's external start; with no walls the index throws and 0 is
            // returned.
            get
            {
                try
                {
                    return Convert.ToInt32(Walls[0].ExternalStartPoint.X);
                }
                catch
                {
                }
                return 0;
            }
            set
            {
                Walls[0].ExternalStartPoint.X = value;
            }
        }

        [Browsable(false)]
        public override int Top
        {
            get
            {
                try
                {
                    // Same as Left, using Y.
                    return Convert.ToInt32(Walls[0].ExternalStartPoint.Y);
                }
                catch
                {
                }
                return 0;
            }
            set
            {
                Walls[0].ExternalStartPoint.Y = value;
            }
        }


        /// <summary>
        /// Snaps to parent walls first, so the base completion sees the adjusted endpoints.
        /// </summary>
        internal override bool OnDragComplete(DragType dragType)
        {
            AdjustToParent();
            return base.OnDragComplete(dragType);
        }
    }
}
