/*
 * Draws a door or window opening that sits inside a parent wall, and keeps its own short wall
 * segment, its handles and its property-grid values in step. Draw and DrawFadedObject both go
 * through DrawDoor, which picks a window shape when IsWindow is set and a door shape otherwise.
 * Each shape builds its outline from CurrentWall's endpoints and from points offset to the wall's
 * inner or outer face. The Angle and DoorType setters change the opening, redraw it and then hide
 * the handles. CreateWalls fits a new segment onto ParentWall and Clone uses it to make copies,
 * while drags, resizes and size updates all call AdjustToParent.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using ZenveTo.FloorPlanner.DataUtil;
using System.Drawing;

namespace ZenveTo.FloorPlanner.ObjectClasses
{
    /// <summary>
    /// One opening owns the segment reached as CurrentWall. Width and Height both report that
    /// segment's width, and IsWindow picks between the door and window drawing paths.
    /// </summary>
    public class Door : AreaObjects
    {
        /// <summary>
        /// Holds the style for both doors and windows. DoorType, DrawWindow and Clone read it, and
        /// writing it through Type does not redraw anything.
        /// </summary>
        private DoorAndWindowTypes _type = DoorAndWindowTypes.Standard;

        /// <summary>
        /// Fixes the height at 80 inches and starts as a door. zoomFactor is kept, so every later
        /// FloorObjectDimension converts to pixels at the same scale.
        /// </summary>
        public Door(int parentWallIndex, float zoomFactor)
        {
            ZoomFactor = zoomFactor;
            ParentWallIndex = parentWallIndex;
            Dimensions.AreaHeight.TotalInches = 80;
            IsWindow = false;
        }

        #region overridden Properties

        [Browsable(false)]
        public override FloorObjectType ObjectType { get { return FloorObjectType.Door; } }

        [Category("Appearance")]
        [Browsable(true)]
        [Description("Angle")]
        [DisplayName("Angle")]
        [TypeConverter(typeof(BFEnumConverter))]
        public Angles Angle
        {
            // Reads back the rotation that Rotate stores as Degree, cast straight to the enum. If
            // Degree is not one of the Angles values, the Dutch and standard door switches keep
            // their Angle_0 choices.
            get { return (Angles)Degree; }
            set
            {
                    // The enum value goes to Rotate as an int, and Rotate also runs
                    // UpdateAndRefresh(false). The drag handles are hidden only after that.
                    Rotate(Convert.ToInt32(value));
                    HideDragControls();
            }
        }

        /// <summary>
        /// Hidden from the grid and has no side effects, so Clone and ChangeDoorType can set the
        /// style without it redrawing anything.
        /// </summary>
        [Browsable(false)]
        public DoorAndWindowTypes Type
        {
            get
            {
                return _type;
            }
            set
            {
                _type = value;
            }
        }


        /// <summary>
        /// Grid-facing wrapper over Type. Setting it also runs UpdateAndRefresh(false) and then
        /// hides the handles, in that order.
        /// </summary>
        [Category("Appearance")]
        [Browsable(true)]
        [Description("Door Types")]
        [DisplayName("Door Type")]
        [TypeConverter(typeof(BFEnumConverter))]
        public DoorAndWindowTypes DoorType
        {
            get
            {
                return Type;
            }
            set
            {
                Type = value;
                UpdateAndRefresh(false);
                HideDragControls();
            }
        }

        #endregion
        
        /// <summary>
        /// Chooses the outline from DoorType. French doors reuse the bifold drawing. Any value not
        /// listed here, including the window styles when IsWindow is false, draws the standard
        /// swing door.
        /// </summary>
        private void DrawDoors(Graphics gr, Color penColor)
        {
            switch (DoorType)
            {
                case DoorAndWindowTypes.Dutch:
                    DrawDutchDoor(gr, penColor);
                    break;
                case DoorAndWindowTypes.Overhead:
                    DrawOverheadDoor(gr, penColor);
                    break;
                case DoorAndWindowTypes.Pocket:
                    DrawPocketDoor(gr, penColor);
                    break;
                case DoorAndWindowTypes.Sliding:
                    DrawSlidingDoor(gr, penColor);
                    break;
                case DoorAndWindowTypes.Bifold:
                    DrawBifoldDoor(gr, penColor);
                    break;
                case DoorAndWindowTypes.French:
                    DrawFrenchDoor(gr, penColor);
                    break;
                default:
                    DrawStandardDoor(gr, penColor);
                    break;

            }
        }

        /// <summary>
        /// Shared by Draw and DrawFadedObject, so both get the width check. If the segment has
        /// grown wider than ParentWall, AfterEdit(false) runs before drawing, and the left-distance
        /// marker is drawn last for doors and windows alike.
        /// </summary>
        private void DrawDoor(Graphics gr, Color penColor)
        {
            if (CurrentWall.Width.Dimension > ParentWall.Width.Dimension)
                AfterEdit(false);
            if (IsWindow)
                DrawWindow(gr, penColor);
            else
                DrawDoors(gr, penColor);
            DrawLeftDistance(gr);
        }

        private void DrawFrenchDoor(Graphics gr, Color penColor)
        {
            DrawBifoldDoor(gr, penColor);
        }

        /// <summary>
        /// Draws two panels. One runs along the inner face from the wall start to just past the
        /// centre, and the other runs along the outer face from the wall end to just short of it,
        /// so the two overlap around the centre. The segment's own line is drawn last.
        /// </summary>
        private void DrawSlidingDoor(Graphics gr, Color penColor)
        {
            Pen pen = new Pen(penColor);
            // Both faces are offset by a 0.5 dimension. p1 and p2 are the midpoints of the inner
            // and outer face lines.
            FloorObjectDimension dim = new FloorObjectDimension(0.5f, ZoomFactor);

            BFPoint[] wallInnerPoints = CurrentWall.GetInnerWallPoints(dim.Pixel);
            BFPoint[] wallOuterPoints = CurrentWall.GetOuterWallPoints(dim.Pixel);

            PointF p1 = new PointF((wallInnerPoints[0].X + wallInnerPoints[1].X) / 2, (wallInnerPoints[0].Y + wallInnerPoints[1].Y) / 2);
            PointF p2 = new PointF((wallOuterPoints[0].X + wallOuterPoints[1].X) / 2, (wallOuterPoints[0].Y + wallOuterPoints[1].Y) / 2);
            PointF pc = CurrentWall.CenterPoint;
            PointF P1PL = pc;

            PointF p1PL = p1;
            PointF p2PL = p2;
            PointF ps = CurrentWall.Start.DrawingPoint;
            PointF pe = CurrentWall.End.DrawingPoint;
            PointF inser = wallInnerPoints[0].DrawingPoint;
            PointF outeps = wallOuterPoints[1].DrawingPoint;

            // The overlap is a 0.25 dimension, applied in X or Y by wall direction and then passed
            // through GetPoint. Example: centre (200,100) on a horizontal wall with Pixel 6
            // becomes (206,100). If GetPoint leaves it there, the shift vector is (6,0) and the
            // inner midpoint moves 6 pixels the same way.
            dim.Dimension = 0.25f;
            if (CurrentWall.Direction == Direction.Horizontal)
                P1PL.X += dim.Pixel;
            else
                P1PL.Y += dim.Pixel;

            P1PL = CurrentWall.GetPoint(P1PL);
            var shiftVector = new PointF(P1PL.X - pc.X, P1PL.Y - pc.Y);

            p1PL.X += shiftVector.X;
            p1PL.Y += shiftVector.Y;

            gr.DrawLine(pen, P1PL.X, P1PL.Y, p1PL.X, p1PL.Y);
            gr.DrawLine(pen, p1PL.X, p1PL.Y, inser.X, inser.Y);
            gr.DrawLine(pen, inser.X, inser.Y, ps.X, ps.Y);

            // Starts again from the centre for the outer panel. This shift goes the opposite way,
            // and Convert.ToInt32 rounds it to a whole pixel before it is applied.
            P1PL.X = pc.X;
            P1PL.Y = pc.Y;
            if (CurrentWall.Direction == Direction.Horizontal)
                P1PL.X -= Convert.ToInt32(dim.Pixel);
            else
                P1PL.Y -= Convert.ToInt32(dim.Pixel);

            P1PL = CurrentWall.GetPoint(P1PL);
            shiftVector = new PointF(P1PL.X - pc.X, P1PL.Y - pc.Y);

            p2PL.X += shiftVector.X;
            p2PL.Y += shiftVector.Y;

            gr.DrawLine(pen, pe.X, pe.Y, outeps.X, outeps.Y);
            gr.DrawLine(pen, outeps.X, outeps.Y, p2PL.X, p2PL.Y);
            gr.DrawLine(pen, p2PL.X, p2PL.Y, P1PL.X, P1PL.Y);

            CurrentWall.DrawLine(gr);
            pen.Dispose();

        }


        /// <summary>
        /// Draws a closed box that covers only the second half of the opening, from mid-opening to
        /// its end, between the inner and outer faces a 0.25 offset away. The first half is left
        /// open.
        /// </summary>
        private void DrawPocketDoor(Graphics gr, Color penColor)
        {
            Pen pen = new Pen(penColor);
            FloorObjectDimension dim = new FloorObjectDimension(0.25f, ZoomFactor);

            BFPoint[] wallInnerPoints = CurrentWall.GetInnerWallPoints(dim.Pixel);
            BFPoint[] wallOuterPoints = CurrentWall.GetOuterWallPoints(dim.Pixel);

            PointF p1 = new PointF((wallInnerPoints[0].X + wallInnerPoints[1].X) / 2, (wallInnerPoints[0].Y + wallInnerPoints[1].Y) / 2);
            PointF p2 = new PointF((wallOuterPoints[0].X + wallOuterPoints[1].X) / 2, (wallOuterPoints[0].Y + wallOuterPoints[1].Y) / 2);

            PointF inser = wallInnerPoints[0].DrawingPoint;
            PointF inse = wallInnerPoints[1].DrawingPoint;
            PointF outes = wallOuterPoints[0].DrawingPoint;
            PointF oute = wallOuterPoints[1].DrawingPoint;

            // Cross line at mid-opening from the inner face to the outer face. The next three
            // lines close the box through the end points of both faces.
            gr.DrawLine(pen, p1.X, p1.Y, p2.X, p2.Y);


            gr.DrawLine(pen, p2.X, p2.Y, oute.X, oute.Y);
            gr.DrawLine(pen, oute.X, oute.Y, inse.X, inse.Y);
            gr.DrawLine(pen, inse.X, inse.Y, p1.X, p1.Y);
            pen.Dispose();
        }



        /// <summary>
        /// Both corner sets come from GetOuterWallPoints, one at a 0.25 offset and one at three
        /// times that. The box therefore stands off the outer side by one offset and is two offsets
        /// deep.
        /// </summary>
        private void DrawOverheadDoor(Graphics gr, Color penColor)
        {

            Pen pen = new Pen(penColor);
            FloorObjectDimension dim = new FloorObjectDimension(0.25f, ZoomFactor);
            BFPoint[] wallPoints = CurrentWall.GetOuterWallPoints(dim.Pixel);
            BFPoint[] innerwall = CurrentWall.GetOuterWallPoints(dim.Pixel * 3);

            PointF ip1 = wallPoints[0].DrawingPoint;
            PointF ip2 = wallPoints[1].DrawingPoint;
            PointF op1 = innerwall[0].DrawingPoint;
            PointF op2 = innerwall[1].DrawingPoint;

            gr.DrawLine(pen, ip1.X, ip1.Y, ip2.X, ip2.Y);
            gr.DrawLine(pen, ip1.X, ip1.Y, op1.X, op1.Y);
            gr.DrawLine(pen, op1.X, op1.Y, op2.X, op2.Y);
            gr.DrawLine(pen, ip2.X, ip2.Y, op2.X, op2.Y);
            pen.Dispose();
        }

        /// <summary>
        /// The angle picks the hinge at the segment Start or End, and the leaf tip on the inner or
        /// outer face a 2 offset away. rotateValue turns negative for 180 and 270, so later offsets
        /// run back from End toward Start.
        /// </summary>
        private void DrawDutchDoor(Graphics gr, Color penColor)
        {

            Pen pen = new Pen(penColor);
            FloorObjectDimension dim = new FloorObjectDimension(2f, ZoomFactor);
            int rotateValue = 1;

            BFPoint[] walls = CurrentWall.GetInnerWallPoints(dim.Pixel);
            BFPoint[] outerwalls = CurrentWall.GetOuterWallPoints(dim.Pixel);



            PointF extnIndoor = CurrentWall.Start.DrawingPoint;
            PointF extnOutdoor = walls[1].DrawingPoint;

            switch (Angle)
            {
                case Angles.ZeroDegree:
                    break;
                case Angles.NinetyDegree:
                    extnOutdoor = outerwalls[1].DrawingPoint;
                    break;
                case Angles.OneEightyDegree:
                    rotateValue = -1;
                    extnIndoor = CurrentWall.End.DrawingPoint;
                    extnOutdoor = outerwalls[0].DrawingPoint;
                    break;
                case Angles.TwoSeventyDegree:
                    rotateValue = -1;
                    extnIndoor = CurrentWall.End.DrawingPoint;
                    extnOutdoor = walls[0].DrawingPoint;
                    break;
            }

            gr.DrawLine(pen, extnIndoor.X, extnIndoor.Y, extnOutdoor.X, extnOutdoor.Y);

            // Steps p1 0.75 along the wall from the hinge and passes it through GetPoint. The
            // hinge-to-p1 vector is then copied to the tip, giving the rectangle hinge, p1, p2,
            // tip. Example: hinge (100,50), p1 (109,50) and tip (100,80) give vector (9,0) and p2
            // (109,80).
            PointF p1 = extnIndoor;
            dim.Dimension = 3 * (1 / 4f);
            switch (CurrentWall.Direction)
            {
                case Direction.Vertical:
                    p1.Y += Convert.ToInt32(dim.Pixel * rotateValue);
                    break;
                case Direction.Horizontal:
                    p1.X += Convert.ToInt32(dim.Pixel * rotateValue);
                    break;
            }



            p1 = CurrentWall.GetPoint(p1);





            PointF vector = new PointF(p1.X - extnIndoor.X, p1.Y - extnIndoor.Y);
            PointF p2 = new PointF(extnOutdoor.X + vector.X, extnOutdoor.Y + vector.Y);

            gr.DrawLine(pen, p1.X, p1.Y, p2.X, p2.Y);
            gr.DrawLine(pen, extnIndoor.X, extnIndoor.Y, p1.X, p1.Y);
            gr.DrawLine(pen, extnOutdoor.X, extnOutdoor.Y, p2.X, p2.Y);


            // The same vector, taken once and then twice backwards from the tip, gives op1 and
            // op2. The three lines draw a second panel beside the first. With the example above,
            // op1 is (91,80) and op2 is (82,80).
            PointF op1 = new PointF(extnOutdoor.X + vector.X * -1, extnOutdoor.Y + vector.Y * -1);
            PointF op2 = new PointF(extnOutdoor.X + 2 * vector.X * -1, extnOutdoor.Y + 2 * vector.Y * -1);

            gr.DrawLine(pen, op1.X, op1.Y, op2.X, op2.Y);
            gr.DrawLine(pen, p1.X, p1.Y, op1.X, op1.Y);
            gr.DrawLine(pen, extnIndoor.X, extnIndoor.Y, op2.X, op2.Y);
            pen.Dispose();

        }

        /// <summary>
        /// Uses the same hinge and tip choices as the Dutch door, with faces a 1.5 offset away.
        /// Here the leaf thickness is a quarter of the segment width, and the far leaf corner is
        /// placed by GetDoorPoint.
        /// </summary>
        private void DrawStandardDoor(Graphics gr, Color penColor)
        {
            var pen = new Pen(penColor);
            var dim = new FloorObjectDimension(1.5f, ZoomFactor);
            var rotateValue = 1;

            var walls = CurrentWall.GetInnerWallPoints(dim.Pixel);
            var outerwalls = CurrentWall.GetOuterWallPoints(dim.Pixel);

            var arcStart = CurrentWall.Start.DrawingPoint;
            var arcEnd = walls[1].DrawingPoint;
            PointF newPoint = CurrentWall.End.DrawingPoint;

            switch (Angle)
            {
                case Angles.ZeroDegree:

                    break;
                case Angles.NinetyDegree:

                    arcEnd = outerwalls[1].DrawingPoint;
                    break;
                case Angles.OneEightyDegree:
                    rotateValue = -1;
                    arcStart = CurrentWall.End.DrawingPoint;
                    arcEnd = outerwalls[0].DrawingPoint;
                    newPoint = CurrentWall.Start.DrawingPoint;
                    break;
                case Angles.TwoSeventyDegree:
                    rotateValue = -1;
                    arcStart = CurrentWall.End.DrawingPoint;
                    arcEnd = walls[0].DrawingPoint;
                    newPoint = CurrentWall.Start.DrawingPoint;
                    break;
            }

            gr.DrawLine(pen, arcStart.X, arcStart.Y, arcEnd.X, arcEnd.Y);

            PointF p1 = arcStart;
            // A quarter of the segment width sets how far p1 sits from the hinge along the wall.
            // rotateValue flips it for 180 and 270 before Convert.ToInt32 rounds it.
            dim.Dimension = CurrentWall.Width.Dimension / 4;
            switch (CurrentWall.Direction)
            {
                case Direction.Vertical:
                    p1.Y += Convert.ToInt32(dim.Pixel * rotateValue);
                    break;
                case Direction.Horizontal:
                    p1.X += Convert.ToInt32(dim.Pixel * rotateValue);
                    break;
            }

            p1 = CurrentWall.GetPoint(p1);

            PointF vector = new PointF(p1.X - arcStart.X, p1.Y - arcStart.Y);
            PointF p2 = new PointF(arcEnd.X + vector.X, arcEnd.Y + vector.Y);
            // Moves p2 along the line from p1 until it lines up with arcEnd in X or in Y,
            // whichever way that line runs more. For a line that is exactly vertical on screen, p2
            // comes back unchanged.
            p2 = GetDoorPoint(p1, p2, arcEnd);


            gr.DrawLine(pen, p1.X, p1.Y, p2.X, p2.Y); // line perpendicular to wall
            gr.DrawLine(pen, arcStart.X, arcStart.Y, p1.X, p1.Y);
            gr.DrawLine(pen, arcEnd.X, arcEnd.Y, p2.X, p2.Y);
            pen.Dispose();


        }

        /// <summary>
        /// Draws two leaves, one from the external start point and one from the external end point.
        /// They meet at middle, the midpoint of the inner face for 0 and 180 or of the outer face
        /// for 90 and 270, at a 1 offset.
        /// </summary>
        private void DrawBifoldDoor(Graphics gr, Color penColor)
        {
            var pen = new Pen(penColor);
            var dim = new FloorObjectDimension(1f, ZoomFactor);
         

            BFPoint[] walls = null;
        

            PointF start = CurrentWall.ExternalStartPoint.DrawingPoint;
            PointF end = CurrentWall.ExternalEndPoint.DrawingPoint;

            switch (Angle)
            {
                case Angles.ZeroDegree:
                case Angles.OneEightyDegree:
                    walls = CurrentWall.GetInnerWallPoints(dim.Pixel);
                    break;
                case Angles.NinetyDegree:
                case Angles.TwoSeventyDegree:
                    walls = CurrentWall.GetOuterWallPoints(dim.Pixel);
                    break;
            }

            PointF middle = new PointF((walls[0].DrawingPoint.X + walls[1].DrawingPoint.X) / 2, (walls[0].DrawingPoint.Y + walls[1].DrawingPoint.Y) / 2);
            PointF p1 = start;
            PointF p2 = end;


            // Both ends step inward by a sixth of the width, toward each other, and pass through
            // GetPoint. The step on the start side becomes the vector that carries middle to p3.
            dim.Dimension = CurrentWall.Width.Dimension / 6;
            switch (CurrentWall.Direction)
            {
                case Direction.Vertical:
                    p1.Y += Convert.ToInt32(dim.Pixel);
                    p2.Y -= Convert.ToInt32(dim.Pixel);
                    break;
                case Direction.Horizontal:
                    p1.X += Convert.ToInt32(dim.Pixel);
                    p2.X -= Convert.ToInt32(dim.Pixel);
                    break;
            }

            p1 = CurrentWall.GetPoint(p1);
            p2 = CurrentWall.GetPoint(p2);

            PointF vector = new PointF(p1.X - start.X, p1.Y - start.Y);
            PointF p3 = new PointF(middle.X + vector.X, middle.Y + vector.Y);
            // p3 is the far corner of the first leaf, lined up with middle by GetDoorPoint. The
            // next five lines draw that leaf and the second leaf's edge along the wall.
            p3 = GetDoorPoint(p1, p3, middle);

            gr.DrawLine(pen, start.X, start.Y, middle.X, middle.Y);
            gr.DrawLine(pen, start.X, start.Y, p1.X, p1.Y);
            gr.DrawLine(pen, end.X, end.Y, p2.X, p2.Y);
            gr.DrawLine(pen, middle.X, middle.Y, p3.X, p3.Y);
            gr.DrawLine(pen, p1.X, p1.Y, p3.X, p3.Y);


            // Chooses how the second leaf closes. When middle-to-p3 runs mostly along the wall's
            // own axis (X on a horizontal wall, Y on a vertical one), end joins p3 and p2 joins
            // middle. Otherwise end joins middle and p2 joins p3.
            switch (CurrentWall.Direction)
            {
                case Direction.Horizontal:
                    if (Math.Abs(middle.X - p3.X) >= Math.Abs(middle.Y - p3.Y))
                    {
                        gr.DrawLine(pen, end.X, end.Y, p3.X, p3.Y);
                        gr.DrawLine(pen, p2.X, p2.Y, middle.X, middle.Y);
                    }
                    else
                    {
                        gr.DrawLine(pen, end.X, end.Y, middle.X, middle.Y);
                        gr.DrawLine(pen, p2.X, p2.Y, p3.X, p3.Y);
                    }
                    break;
                case Direction.Vertical:
                    if (Math.Abs(middle.X - p3.X) < Math.Abs(middle.Y - p3.Y))
                    {
                        gr.DrawLine(pen, end.X, end.Y, p3.X, p3.Y);
                        gr.DrawLine(pen, p2.X, p2.Y, middle.X, middle.Y);
                    }
                    else
                    {
                        gr.DrawLine(pen, end.X, end.Y, middle.X, middle.Y);
                        gr.DrawLine(pen, p2.X, p2.Y, p3.X, p3.Y);
                    }
                    break;
            }
            pen.Dispose();
        }

        /// <summary>
        /// Returns p2 moved along the line through p1 and p2 so that it lines up with p3. If the
        /// line is at least as wide as it is tall, X comes from p3; otherwise Y does. The other
        /// coordinate comes from slope and intercept, rounded by Convert.ToInt32. Example: p1
        /// (0,0), p2 (10,2), p3 (20,7) give slope 0.2, intercept 0 and the result (20,4).
        /// </summary>
        private PointF GetDoorPoint(PointF p1, PointF p2, PointF p3)
        {
            try
            {
                Direction direction = Direction.Horizontal;

                if (Math.Abs(p1.X - p2.X) >= Math.Abs(p1.Y - p2.Y))
                    direction = Direction.Horizontal;
                else
                    direction = Direction.Vertical;
                // A vertical line, or p1 equal to p2, makes the slope infinite or NaN.
                // Convert.ToInt32 then throws OverflowException before p2 is changed, and the
                // catch returns p2 as it came in.
                float slope = (p2.Y - p1.Y) / (p2.X - p1.X);
                float yintercept = p1.Y - (slope * p1.X);
                switch (direction)
                {
                    case Direction.Horizontal:
                        p2.Y = Convert.ToInt32((p3.X * slope) + yintercept);
                        p2.X = p3.X;
                        break;
                    case Direction.Vertical:
                        p2.X = Convert.ToInt32((p3.Y - yintercept) / slope);
                        p2.Y = p3.Y;
                        break;
                }
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
            return p2;
        }

        /// <summary>
        /// Full paint: runs the same width check as DrawDoor, fills the segment with
        /// BackgroundColor, draws the shape in WallColor and then the widths. An exception is
        /// logged and stops the remaining steps.
        /// </summary>
        public override void Draw(Graphics gr)
        {
            try
            {
                if (CurrentWall.Width.Dimension > ParentWall.Width.Dimension)
                    AfterEdit(false);
               
                DrawCurrentWall(gr, BackgroundColor);
                DrawDoor(gr, FloorPlannerCommonUtil.WallColor);
                DrawWidths(gr);
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }

        /// <summary>
        /// Silver outline on a transparent segment, with no width labels and no exception handling
        /// of its own.
        /// </summary>
        public override void DrawFadedObject(Graphics gr)
        {
            DrawCurrentWall(gr, Color.Transparent);
            DrawDoor(gr, Color.Silver);
        }

        /// <summary>
        /// dragType is ignored. AdjustToParent runs first, so the copied values reflect whatever it
        /// changes. Width and Height both return CurrentWall.Width, so Dimensions.Width and
        /// Dimensions.Length end up equal.
        /// </summary>
        public override void UpdateDimensions(DragType dragType)
        {
            AdjustToParent();
            Dimensions.Left.Pixel = Left;
            Dimensions.Top.Pixel = Top;
            Dimensions.Width.Dimension = Width.Dimension;
            Dimensions.Length.Dimension = Height.Dimension;
        }

        /// <summary>
        /// All three size hooks share one path, so every stored dimension is recomputed together
        /// whichever one is called.
        /// </summary>
        public override void UpdateLeftTop()
        {
            UpdateDimensions(DragType.DOOR_WIDTH);
        }

        public override void UpdateLength()
        {
            UpdateDimensions(DragType.DOOR_WIDTH);
        }

        public override void UpdateWidth()
        {
            UpdateDimensions(DragType.DOOR_WIDTH);
        }

        /// <summary>
        /// Attaches the drag handle and the two end handles, shows them, and then keeps the right
        /// and bottom handles hidden.
        /// </summary>
        public override void AssociateResizableControls()
        {
            AddDragControl();
            AddResizeLeftControl();
            AddResizeTopControl();
            ShowDragControls();
            SetResizeRightAndBottomControlVisibility(false);
        }

        /// <summary>
        /// The drag handle is limited to the segment's direction and is given both endpoints.
        /// </summary>
        public override void AddDragControl()
        {
            DragControl.ParentControl = this;
            DragControl.DragDirection = CurrentWall.Direction;
            DragControl.Points = null;
            DragControl.Points.Add(CurrentWall.Start);
            DragControl.Points.Add(CurrentWall.End);
        }

        /// <summary>
        /// ResizeLeftControl holds only the segment Start, and ResizeTopControl below holds only
        /// its End. Each is limited to the wall direction.
        /// </summary>
        public override void AddResizeLeftControl()
        {
            ResizeLeftControl.ParentControl = this;
            ResizeLeftControl.DragDirection = CurrentWall.Direction;
            ResizeLeftControl.Points = null;
            ResizeLeftControl.Points.Add(CurrentWall.Start);
        }

        public override void AddResizeTopControl()
        {
            ResizeTopControl.ParentControl = this;
            ResizeTopControl.DragDirection = CurrentWall.Direction;
            ResizeTopControl.Points = null;
            ResizeTopControl.Points.Add(CurrentWall.End);
        }

        /// <summary>
        /// Places the handles only when the door is not Locked: drag at the segment centre, left at
        /// Start and top at End. On an INSIDE face each handle moves up and left by its own size;
        /// on an OUTSIDE face its top-left corner sits on the point. Each placement has its own
        /// try, so one failure still lets the others run.
        /// </summary>
        public override void SetControls()
        {
            try
            {
                if (!Locked)
                {
                    try
                    {
                        PointF centerPoint = CurrentWall.CenterPoint;
                        switch (CurrentWall.Face)
                        {
                            case WallFace.INSIDE:
                                centerPoint.X -= DragControl.Width;
                                centerPoint.Y -= DragControl.Height;
                                break;
                            case WallFace.OUTSIDE:
                                break;
                        }

                        DragControl.Left = Convert.ToInt32(centerPoint.X);
                        DragControl.Top = Convert.ToInt32(centerPoint.Y);
                    }

                    catch (Exception ex)
                    {
                        ex.LogThis();
                    }

                    try
                    {
                        PointF start = CurrentWall.Start.DrawingPoint;
                        switch (CurrentWall.Face)
                        {
                            case WallFace.INSIDE:
                                start.X -= ResizeLeftControl.Width;
                                start.Y -= ResizeLeftControl.Height;
                                break;
                            case WallFace.OUTSIDE:
                                break;
                        }

                        ResizeLeftControl.Left = Convert.ToInt32(start.X);
                        ResizeLeftControl.Top = Convert.ToInt32(start.Y);
                    }
                    catch (Exception ex)
                    {
                        ex.LogThis();
                    }

                    try
                    {
                        PointF end = CurrentWall.End.DrawingPoint;
                        switch (CurrentWall.Face)
                        {
                            case WallFace.INSIDE:
                                end.X -= ResizeTopControl.Width;
                                end.Y -= ResizeTopControl.Height;
                                break;
                            case WallFace.OUTSIDE:
                                break;
                        }

                        ResizeTopControl.Left = Convert.ToInt32(end.X);
                        ResizeTopControl.Top = Convert.ToInt32(end.Y);
                    }
                    catch (Exception ex)
                    {
                        ex.LogThis();
                    }

                    try
                    {
                        SetResizeRightAndBottomControlVisibility(false);
                    }
                    catch (Exception ex)
                    {
                        ex.LogThis();
                    }

                   
                }
            }

            catch (Exception ex)
            {
                ex.LogThis();
            }
        }

        /// <summary>
        /// Reports valid for every state of a door.
        /// </summary>
        [Browsable(false)]
        public override bool IsValidPoints
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// The opening's width is the segment's width. With no segment, a new dimension of 100 is
        /// returned on each call, so writes to it are not kept.
        /// </summary>
        [Browsable(false)]
        public override FloorObjectDimension Width
        {
            get
            {
                if (CurrentWall != null)
                    return CurrentWall.Width;
                else
                    return new FloorObjectDimension(100f);
            }
        }

        /// <summary>
        /// Returns the segment width, the same value as Width, not a separate height.
        /// </summary>
        [Browsable(false)]
        public override FloorObjectDimension Height
        {
            get
            {
                if (CurrentWall != null)
                    return CurrentWall.Width;
                else
                    return new FloorObjectDimension(100f);
            }
        }

        /// <summary>
        /// Builds the single segment from a box. Width and height arrive as dimensions and become
        /// pixels, and the segment runs from the box's top-left corner to its bottom-right.
        /// Example: left 100 and top 50, with 40 by 10 pixels, give (100,50) to (140,60).
        /// </summary>
        public override void CreateWalls(float left, float top, float width, float height)
        {
            FloorObjectDimension dim = new FloorObjectDimension(ZoomFactor);
            dim.Dimension = height;
            height = dim.Pixel;
            dim.Dimension = width;
            width = dim.Pixel;

            float p1X = left;
            float p1Y = top;
            float p2X = left + width;
            float p2Y = top + height;

            // With no side there is no wall to attach to, so nothing is built.
            WallSide side = Side;
            if (side == WallSide.None)
                return;

                // North and south sides keep Y and take X from ParentWall.GetX. East and west
                // sides keep X and take Y from GetY.
                switch (Side)
                {
                    case WallSide.Top:
                    case WallSide.Bottom:
                        p1X = ParentWall.GetX(new PointF(p1X, p1Y));
                        p2X = ParentWall.GetX(new PointF(p2X, p2Y));
                        break;
                    case WallSide.Right:
                    case WallSide.Left:
                        p1Y = ParentWall.GetY(new PointF(p1X, p1Y));
                        p2Y = ParentWall.GetY(new PointF(p2X, p2Y));
                       
                        break;

                }

            Walls.Add(new Wall(new BFPoint(p1X, p1Y, ZoomFactor), new BFPoint(p2X, p2Y, ZoomFactor), Side, ZoomFactor));
            CreateWalls();

            // dim last held the width argument, so the segment width is set from width, not
            // height.
            CurrentWall.Width.Dimension = dim.Dimension;

            // The distance from the parent wall's start is what keeps the door in place when the
            // zoom changes and what is saved.
            CalulateDistanceFromTopLeft();

            AdjustToParent();

        }

        /// <summary>
        /// Runs the base rotation and then a refresh. A failure in either is logged and leaves
        /// whatever state was reached.
        /// </summary>
        public override void Rotate(int degree)
        {
            try
            {
                base.Rotate(degree);
                UpdateAndRefresh(false);
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }

        /// <summary>
        /// These three overrides are empty, so for a door these hooks do nothing.
        /// </summary>
        public override void SetSelectedProperties()
        {

        }

        public override void UpdateChildDimensions(DragType dragType)
        {
            
        }

        public override void SetPixelArea()
        {
            
        }

        /// <summary>
        /// Maps by name from DoorType to DoorAndWindowTypes with a case-sensitive Enum.Parse. A
        /// name with no match throws ArgumentException, which is logged; Type then stays as it was
        /// and AfterEdit does not run.
        /// </summary>
        public void ChangeDoorType(DoorType type)
        {
            try
            {
                Type = (DoorAndWindowTypes)Enum.Parse(typeof(DoorAndWindowTypes), type.ToString());
                AfterEdit(true);
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }

        /// <summary>
        /// Every handle move calls AdjustToParent on the opening and reports true, even when that
        /// call throws.
        /// </summary>
        internal override bool OnMouseMove(IDragControl dragControl)
        {
            try
            {
                AdjustToParent();
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
            return true;
        }

        /// <summary>
        /// Overridden only to show AreaWidth in the grid; the value is the base one.
        /// </summary>
        [Browsable(true)]
        public override Dimension<float> AreaWidth
        {
            get
            {
              
                return base.AreaWidth;
            }
        }

        /// <summary>
        /// Returns null when parentObject is null or any step throws. The copy joins parentObject
        /// before CreateWalls runs, and CreateWalls reads ParentWall. It is built from this door's
        /// first segment start and its stored Width and Length, and Type is set directly, so no
        /// refresh runs before CloneProperties.
        /// </summary>
        public override FloorObject Clone(FloorObject parentObject)
        {
            try
            {
                if (parentObject != null)
                {
                    Door door = new Door(ParentWallIndex, ZoomFactor);
                    parentObject.AddObject(door);
                 
                    door.CreateWalls(Walls[0].Start.X, Walls[0].Start.Y, Dimensions.Width.Dimension, Dimensions.Length.Dimension);
                    door.Type = Type;
                    return CloneProperties(door);
                }
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
            return null;
        }

       /// <summary>
       /// Switches DrawDoor between the window and door shapes; the constructor starts it false.
       /// </summary>
       [Browsable(false)]
       public bool IsWindow { get; set; }

       
       /// <summary>
       /// Chooses from Type. Box, Bay and Bow have their own shapes, and every other value, door
       /// styles included, draws the plain window line.
       /// </summary>
       private void DrawWindow(Graphics gr, Color penColor)
       {
           switch (Type)
           {
               case DoorAndWindowTypes.Box:
                   DrawBoxWindow(gr,penColor);
                   break;
               case DoorAndWindowTypes.Bay:
                   DrawBayWindow(gr,penColor);
                   break;
               case DoorAndWindowTypes.Bow:
                   DrawBowWindow(gr, penColor);
                   break;
               default:
                   DrawStandardWindow(gr,penColor);
                   break;

           }
       }

       private void DrawStandardWindow(Graphics gr, Color penColor)
       {
           Pen pen = new Pen(penColor, 2);
           PointF p1 = CurrentWall.Start.DrawingPoint;
           PointF p2 = CurrentWall.End.DrawingPoint;
           gr.DrawLine(pen,p1.X,p1.Y,p2.X,p2.Y);
           pen.Dispose();
       }

       /// <summary>
       /// Takes the outer points 1 away, on the side given by ParentWall.Side, and draws three
       /// sides of a box reaching out from the segment.
       /// </summary>
       private void DrawBoxWindow(Graphics gr, Color penColor)
       {
           Pen pen = new Pen(penColor, 2);
           FloorObjectDimension dim = new FloorObjectDimension(1,ZoomFactor);
           BFPoint[] walls = CurrentWall.GetOuterWallPoints(dim.Pixel, ZoomFactor, ParentWall.Side);
           PointF p1 = walls[0].DrawingPoint;
           PointF p2 = walls[1].DrawingPoint;
           gr.DrawLine(pen, CurrentWall.Start.DrawingPoint.X, CurrentWall.Start.DrawingPoint.Y, p1.X, p1.Y);
           gr.DrawLine(pen, CurrentWall.End.DrawingPoint.X, CurrentWall.End.DrawingPoint.Y, p2.X, p2.Y);
           gr.DrawLine(pen, p1, p2);
           pen.Dispose();
       }

       private void DrawBayWindow(Graphics gr, Color penColor)
       {
           Pen pen = new Pen(penColor, 2);			
           WallSide side = ParentWall.Side;
           FloorObjectDimension dim = new FloorObjectDimension(1.5f,ZoomFactor);
           BFPoint[] walls = CurrentWall.GetOuterWallPoints(dim.Pixel, ZoomFactor, side);
           Wall w1 = new Wall(walls[0], walls[1], ParentWall.Side, ZoomFactor);
           dim.TotalInches = 8;
           walls = CurrentWall.GetOuterWallPoints(dim.Pixel, ZoomFactor, ParentWall.Side);
           PointF p1 = CurrentWall.Start.DrawingPoint; // inner
           PointF p2 = walls[0].DrawingPoint; // outer
           PointF p4 = CurrentWall.End.DrawingPoint; //innner
           PointF p3 = walls[1].DrawingPoint; // outer
           gr.DrawLine(pen, p1.X, p1.Y, p2.X, p2.Y);
           gr.DrawLine(pen, p3.X, p3.Y, p4.X, p4.Y);
           p1 = walls[0].DrawingPoint;
           p4 = walls[1].DrawingPoint;
            
           // Pulls p2 and p3 in from w1's ends by a quarter of w1's Y span on north and south
           // sides, or its X span on east and west, then passes them through GetPoint. Example: a
           // Y span of 40 moves Start.Y down by 10 and End.Y up by 10. The bay face runs between
           // them, joined to the 8-inch points.
           float value = 0;
           
           switch (side )
           {
               case WallSide.Top:
               case WallSide.Bottom:
                   value = Math.Abs(w1.Start.Y - w1.End.Y) / 4;
                   p2 = w1.GetPoint(new PointF(w1.Start.X, w1.Start.Y + value));
                   p3 = w1.GetPoint(new PointF(w1.End.X, w1.End.Y - value));
                   break;
               case WallSide.Right:
               case WallSide.Left:
                   value = Math.Abs(w1.Start.X - w1.End.X) / 4;
                   p2 = w1.GetPoint(new PointF(w1.Start.X + value, w1.Start.Y));
                   p3 = w1.GetPoint(new PointF(w1.End.X - value, w1.End.Y));
                   break;
           }

           gr.DrawLine(pen, p1.X, p1.Y, p2.X, p2.Y);
           gr.DrawLine(pen, p4.X, p4.Y, p3.X, p3.Y);
           gr.DrawLine(pen, p2.X, p2.Y, p3.X, p3.Y);
           pen.Dispose();
       }

       /// <summary>
       /// Draws a single Bezier curve from Start to End, using the two outer-face points 1.5 away
       /// as control points.
       /// </summary>
       private void DrawBowWindow(Graphics gr, Color penColor)
       {
           Pen pen = new Pen(penColor, 2);         
           FloorObjectDimension dim = new FloorObjectDimension(1.5f, ZoomFactor);
           BFPoint[] walls = CurrentWall.GetOuterWallPoints(dim.Pixel, ZoomFactor, ParentWall.Side);
           PointF p1 = CurrentWall.Start.DrawingPoint; // inner
           PointF p2 = walls[0].DrawingPoint; // outer
           PointF p3 = walls[1].DrawingPoint; // outer
           PointF p4 = CurrentWall.End.DrawingPoint; //innner
           gr.DrawBezier(pen, p1, p2, p3, p4);
           pen.Dispose();
       }
    }
}
