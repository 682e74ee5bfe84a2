#region Using directives

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;

using ZenveTo.FloorPlanner.DataUtil;

#endregion

namespace ZenveTo.FloorPlanner.ObjectClasses
{
    /// <summary>
    /// One wall of a floor object. Start and End lie on its outer face; the inner face lies
    /// WallWidthInInches further inside the object (for a wall with no side, the thickness is
    /// split on both sides of the line). Width is the length of the wall, Height its height.
    /// </summary>
    public class Wall : IDimension
    {
        #region Variables

        private BFPoint _start;
        private BFPoint _end;
        private float _zoomFactor = 100f;
        private FloorObjectDimension _width;
        private Dimension<float> _height;
        private Dimension<float> _length;
        private int _wallWidthInInches = DefaultWallWidthInInches;
        private string _uniqueId = string.Empty;
        private List<Wall> _alignedWalls;

        /// <summary>Thickness of a new wall, in inches.</summary>
        public const int DefaultWallWidthInInches = 6;

        #endregion

        #region Constructor

        public Wall(BFPoint start, BFPoint end, WallSide side, float zoomFactor)
        {
            _zoomFactor = zoomFactor;
            _start = start;
            _end = end;
            Side = side;
            start.ParentWall = this;
            end.ParentWall = this;
            IsChangeOppositeWallWidth = true;
            ChangeWidth();
        }

        #endregion

        #region Properties

        [Browsable(false)]
        public BFPoint Start
        {
            get { return _start; }
        }

        [Browsable(false)]
        public BFPoint End
        {
            get { return _end; }
        }

        [Browsable(false)]
        public WallSide Side { get; set; }

        [Browsable(false)]
        public FloorObject ParentObject { get; set; }

        [Browsable(false)]
        public string UniqueId
        {
            get { return _uniqueId; }
            set { _uniqueId = value; }
        }

        [Browsable(false)]
        public int WallIndex { get; set; }

        [Browsable(false)]
        public string Text
        {
            get { return "Wall" + (WallIndex + 1).ToString(); }
        }

        /// <summary>The face of the parent wall that an object on the wall shows on.</summary>
        [Browsable(false)]
        public WallFace Face { get; set; }

        /// <summary>The wall of another object that this one meets (set while a room is drawn).</summary>
        [Browsable(false)]
        public Wall IntersectingWall { get; set; }

        [Browsable(false)]
        public bool IsChangeOppositeWallWidth { get; set; }

        [Browsable(false)]
        public float ZoomFactor
        {
            get { return _zoomFactor; }
            set
            {
                _zoomFactor = value;
                Start.ZoomFactor = value;
                End.ZoomFactor = value;
                Width.ZoomFactor = value;
                ChangeWidth();
            }
        }

        /// <summary>The length of the wall.</summary>
        [Browsable(false)]
        public FloorObjectDimension Width
        {
            get
            {
                if (_width == null) _width = new FloorObjectDimension(ZoomFactor);
                return _width;
            }
        }

        /// <summary>The length, editable in feet and inches.</summary>
        [Browsable(false)]
        public Dimension<float> Length
        {
            get
            {
                if (_length == null) _length = new Dimension<float>(this, 0);
                _length.TotalInches = Convert.ToInt32(Width.TotalInches);
                return _length;
            }
        }

        /// <summary>The height of the wall (8 feet unless set).</summary>
        [Browsable(false)]
        public Dimension<float> Height
        {
            get
            {
                if (_height == null)
                {
                    _height = new Dimension<float>(this, 0, "HEIGHT");
                    _height.TotalInches = 96;
                }
                return _height;
            }
        }

        /// <summary>Thickness of the wall in inches.</summary>
        [Browsable(false)]
        public int WallWidthInInches
        {
            get { return _wallWidthInInches; }
            set { _wallWidthInInches = value; }
        }

        [Browsable(false)]
        public etWallWidths WallWidth
        {
            get { return (etWallWidths)WallWidthInInches; }
            set
            {
                WallWidthInInches = Math.Max(0, (int)value);
                if (ParentObject != null) ParentObject.UpdateAndRefresh(true);
            }
        }

        /// <summary>Thickness in pixels at the current zoom.</summary>
        internal float Thickness
        {
            get { return WallWidthInInches * ZoomFactor / 100f; }
        }

        [Browsable(false)]
        public Direction Direction
        {
            get
            {
                return Math.Abs(End.X - Start.X) >= Math.Abs(End.Y - Start.Y) ? Direction.Horizontal : Direction.Vertical;
            }
        }

        /// <summary>Of the two ends, the left one of a horizontal wall or the upper one of a vertical wall.</summary>
        [Browsable(false)]
        public BFPoint ExternalStartPoint
        {
            get { return IsReversed ? End : Start; }
        }

        /// <summary>Of the two ends, the right one of a horizontal wall or the lower one of a vertical wall.</summary>
        [Browsable(false)]
        public BFPoint ExternalEndPoint
        {
            get { return IsReversed ? Start : End; }
        }

        private bool IsReversed
        {
            get { return Direction == Direction.Horizontal ? End.X < Start.X : End.Y < Start.Y; }
        }

        [Browsable(false)]
        public PointF CenterPoint
        {
            get { return new PointF((Start.X + End.X) / 2, (Start.Y + End.Y) / 2); }
        }

        [Browsable(false)]
        public IEnumerable<PointF> Points
        {
            get
            {
                yield return Start.DrawingPoint;
                yield return End.DrawingPoint;
            }
        }

        /// <summary>
        /// The inner face: the line moved inwards by the thickness and cut where it meets the
        /// inner faces of the joined walls.
        /// </summary>
        [Browsable(false)]
        public Wall InnerLine
        {
            get { return CreateOffsetWall(Side == WallSide.None ? Thickness / 2 : Thickness, true); }
        }

        /// <summary>The outer face: the line itself, or half the thickness outwards for a wall with no side.</summary>
        [Browsable(false)]
        public Wall OuterLine
        {
            get { return CreateOffsetWall(Side == WallSide.None ? -Thickness / 2 : 0, false); }
        }

        /// <summary>The inner face as at a zoom of 100.</summary>
        [Browsable(false)]
        public Wall InnerLineIn100Percent
        {
            get
            {
                Wall wall = InnerLine;
                PointF s = wall.Start.DrawingPointIn100Percent, e = wall.End.DrawingPointIn100Percent;
                return new Wall(new BFPoint(s.X, s.Y, 100f), new BFPoint(e.X, e.Y, 100f), Side, 100f) { ParentObject = ParentObject, WallWidthInInches = WallWidthInInches };
            }
        }

        /// <summary>The inner face (as <see cref="InnerLine"/>).</summary>
        [Browsable(false)]
        public Wall InnerWall
        {
            get { return InnerLine; }
        }

        internal List<Wall> AlignedWalls
        {
            get
            {
                if (_alignedWalls == null) _alignedWalls = new List<Wall>();
                return _alignedWalls;
            }
        }

        #endregion

        #region Geometry

        /// <summary>Unit normal that points into the object (right of the direction for a wall with no side).</summary>
        internal PointF InwardNormal
        {
            get
            {
                float dx = End.X - Start.X, dy = End.Y - Start.Y;
                float len = (float)Math.Sqrt(dx * dx + dy * dy);
                if (len < 0.0001f)
                    return SideVector(Side);
                PointF n = new PointF(-dy / len, dx / len);
                PointF s = SideVector(Side);
                if (n.X * s.X + n.Y * s.Y < 0) n = new PointF(-n.X, -n.Y);
                return n;
            }
        }

        private static PointF SideVector(WallSide side)
        {
            switch (side)
            {
                case WallSide.Top: return new PointF(0, 1);
                case WallSide.Bottom: return new PointF(0, -1);
                case WallSide.Left: return new PointF(1, 0);
                case WallSide.Right: return new PointF(-1, 0);
            }
            return PointF.Empty;
        }

        private PointF Offset(PointF p, float distance)
        {
            PointF n = InwardNormal;
            return new PointF(p.X + n.X * distance, p.Y + n.Y * distance);
        }

        private Wall CreateOffsetWall(float distance, bool cutAtJoinedWalls)
        {
            PointF s = Offset(Start.DrawingPoint, distance);
            PointF e = Offset(End.DrawingPoint, distance);
            if (cutAtJoinedWalls && Side != WallSide.None)
            {
                Wall previous = Start.AssociatedPointWall;
                Wall next = End.AssociatedPointWall;
                PointF p;
                if (previous != null && previous != this && previous.Side != WallSide.None &&
                    LineIntersection(s, e, previous.Offset(previous.Start.DrawingPoint, previous.Thickness), previous.Offset(previous.End.DrawingPoint, previous.Thickness), out p))
                    s = p;
                if (next != null && next != this && next.Side != WallSide.None &&
                    LineIntersection(s, e, next.Offset(next.Start.DrawingPoint, next.Thickness), next.Offset(next.End.DrawingPoint, next.Thickness), out p))
                    e = p;
            }
            Wall wall = new Wall(new BFPoint(s.X, s.Y, ZoomFactor), new BFPoint(e.X, e.Y, ZoomFactor), Side, ZoomFactor);
            wall.ParentObject = ParentObject;
            wall.WallWidthInInches = WallWidthInInches;
            wall.WallIndex = WallIndex;
            return wall;
        }

        /// <summary>The two ends moved inwards by a distance in pixels.</summary>
        public BFPoint[] GetInnerWallPoints(float distance)
        {
            PointF s = Offset(Start.DrawingPoint, distance), e = Offset(End.DrawingPoint, distance);
            return new[] { new BFPoint(s.X, s.Y, ZoomFactor), new BFPoint(e.X, e.Y, ZoomFactor) };
        }

        /// <summary>The two ends moved outwards by a distance in pixels.</summary>
        public BFPoint[] GetOuterWallPoints(float distance)
        {
            return GetInnerWallPoints(-distance);
        }

        /// <summary>The two ends moved outwards, away from the inside of an object whose wall is on the given side.</summary>
        public BFPoint[] GetOuterWallPoints(float distance, float zoomFactor, WallSide side)
        {
            PointF n = SideVector(side);
            if (n.IsEmpty) n = InwardNormal;
            PointF s = new PointF(Start.X - n.X * distance, Start.Y - n.Y * distance);
            PointF e = new PointF(End.X - n.X * distance, End.Y - n.Y * distance);
            return new[] { new BFPoint(s.X, s.Y, zoomFactor), new BFPoint(e.X, e.Y, zoomFactor) };
        }

        /// <summary>The foot of the perpendicular from a point to the wall's line.</summary>
        public PointF GetPoint(PointF p)
        {
            float dx = End.X - Start.X, dy = End.Y - Start.Y;
            float len2 = dx * dx + dy * dy;
            if (len2 < 0.0001f) return Start.DrawingPoint;
            float t = ((p.X - Start.X) * dx + (p.Y - Start.Y) * dy) / len2;
            return new PointF(Start.X + t * dx, Start.Y + t * dy);
        }

        public float GetX(PointF p)
        {
            return GetPoint(p).X;
        }

        public float GetY(PointF p)
        {
            return GetPoint(p).Y;
        }

        /// <summary>The other end of the wall.</summary>
        public BFPoint GetOppsitePoint(BFPoint point)
        {
            return point == Start ? End : Start;
        }

        /// <summary>Where the line through two points crosses this wall; (-99, -99) when it does not.</summary>
        public PointF GetInterSectionPoint(BFPoint p1, BFPoint p2)
        {
            PointF p;
            if (LineIntersection(p1.DrawingPoint, p2.DrawingPoint, Start.DrawingPoint, End.DrawingPoint, out p) &&
                DistanceToSegment(p, Start.DrawingPoint, End.DrawingPoint) < 0.5f)
                return p;
            return new PointF(-99f, -99f);
        }

        /// <summary>True when the point lies on the wall (within its thickness, at least a few pixels).</summary>
        public bool Select(PointF p)
        {
            return DistanceToSegment(p, Start.DrawingPoint, End.DrawingPoint) <= Math.Max(Thickness, 4f);
        }

        /// <summary>True when the point lies on the wall, within its thickness, between its ends.</summary>
        public bool IsPointInsideThisWall(PointF p)
        {
            return DistanceToSegment(p, Start.DrawingPoint, End.DrawingPoint) <= Math.Max(Thickness, 1f);
        }

        /// <summary>True when the point lies near the wall's line (or its inner face), between its ends.</summary>
        public bool IsPointInside(BFPoint point, bool useInnerLine)
        {
            Wall wall = useInnerLine ? InnerLine : this;
            return DistanceToSegment(point.DrawingPoint, wall.Start.DrawingPoint, wall.End.DrawingPoint) <= FloorObject.AlignTolerance;
        }

        /// <summary>
        /// True when a wall of another object runs the same way on the opposite side and lies on
        /// (or within a wall's thickness and the snap distance of) this wall's line, so that the
        /// two stand back to back.
        /// </summary>
        public bool IsValidWallToAlign(Wall wall)
        {
            if (wall == null || wall == this) return false;
            if (wall.ParentObject != null && wall.ParentObject == ParentObject) return false;
            if (wall.Direction != Direction) return false;
            if (Side != WallSide.None && wall.Side != WallSide.None && wall.Side != OppositeSide(Side)) return false;
            return Math.Abs(DistanceToLine(wall)) <= FloorObject.AlignTolerance + Math.Max(Thickness, wall.Thickness);
        }

        /// <summary>Distance from this wall's line to another's, measured along this wall's inward normal.</summary>
        internal float DistanceToLine(Wall wall)
        {
            PointF n = InwardNormal;
            PointF c = wall.GetPoint(CenterPoint);
            return (c.X - CenterPoint.X) * n.X + (c.Y - CenterPoint.Y) * n.Y;
        }

        /// <summary>True when the two walls cover a common stretch along this wall's axis.</summary>
        internal bool Overlaps(Wall wall)
        {
            bool horizontal = Direction == Direction.Horizontal;
            float a1 = horizontal ? ExternalStartPoint.X : ExternalStartPoint.Y;
            float a2 = horizontal ? ExternalEndPoint.X : ExternalEndPoint.Y;
            float b1 = horizontal ? wall.ExternalStartPoint.X : wall.ExternalStartPoint.Y;
            float b2 = horizontal ? wall.ExternalEndPoint.X : wall.ExternalEndPoint.Y;
            return Math.Min(a2, b2) - Math.Max(a1, b1) > 0.5f;
        }

        /// <summary>Moves the wall (and the corners joined to it) across by a distance along its inward normal.</summary>
        internal void MoveAcross(float distance)
        {
            PointF n = InwardNormal;
            foreach (BFPoint p in new[] { Start, End })
            {
                p.X += n.X * distance;
                p.Y += n.Y * distance;
                p.ChangeAssociatedPoint(false);
            }
            ChangeWidth();
            foreach (BFPoint p in new[] { Start, End })
                foreach (BFPoint a in p.AssociatedPoints)
                    if (a.ParentWall != null) a.ParentWall.ChangeWidth();
        }

        internal void AddAlignedWall(Wall wall)
        {
            if (!AlignedWalls.Contains(wall)) AlignedWalls.Add(wall);
            if (!wall.AlignedWalls.Contains(this)) wall.AlignedWalls.Add(this);
        }

        #endregion

        #region Editing

        /// <summary>Sets the length from the distance between the ends.</summary>
        public void ChangeWidth()
        {
            float dx = End.X - Start.X, dy = End.Y - Start.Y;
            Width.Pixel = (float)Math.Sqrt(dx * dx + dy * dy);
        }

        /// <summary>Sets the length in feet by moving the end (and, when asked, the corners joined to it).</summary>
        public void ChangeWidth(float feet, bool changeAssociatedPoints)
        {
            FloorObjectDimension dimension = new FloorObjectDimension(ZoomFactor);
            dimension.Dimension = feet;
            ChangeWidth(dimension, changeAssociatedPoints);
        }

        /// <summary>
        /// Sets the length by moving the end along the wall. When asked, the corners joined to the
        /// end follow, and with IsChangeOppositeWallWidth the wall beyond keeps its direction.
        /// </summary>
        public void ChangeWidth(FloorObjectDimension dimension, bool changeAssociatedPoints)
        {
            try
            {
                ChangeWidth();
                float length = Width.Pixel;
                FloorObjectDimension target = new FloorObjectDimension(ZoomFactor);
                target.TotalInches = dimension.TotalInches;
                float newLength = target.Pixel;
                float dx = End.X - Start.X, dy = End.Y - Start.Y;
                if (length < 0.0001f)
                {
                    dx = Direction == Direction.Vertical ? 0 : 1;
                    dy = Direction == Direction.Vertical ? 1 : 0;
                    length = 1;
                }
                PointF move = new PointF(dx / length * newLength - dx, dy / length * newLength - dy);
                if (changeAssociatedPoints)
                {
                    Wall opposite = End.ChangePoisition(move, IsChangeOppositeWallWidth);
                    if (opposite != null) opposite.ChangeWidth();
                    foreach (BFPoint a in End.AssociatedPoints)
                        if (a.ParentWall != null) a.ParentWall.ChangeWidth();
                }
                else
                {
                    End.X += move.X;
                    End.Y += move.Y;
                }
                ChangeWidth();
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }

        /// <summary>Makes the wall straight (horizontal or vertical) by moving its external end in line with its external start.</summary>
        public void MakeStraightToExternalStartPoint()
        {
            MakeStraight(ExternalStartPoint, ExternalEndPoint);
        }

        /// <summary>Makes the wall straight by moving its external start in line with its external end.</summary>
        public void MakeStraightToExternalEndPoint()
        {
            MakeStraight(ExternalEndPoint, ExternalStartPoint);
        }

        private void MakeStraight(BFPoint fixedPoint, BFPoint movingPoint)
        {
            if (Direction == Direction.Horizontal)
                movingPoint.Y = fixedPoint.Y;
            else
                movingPoint.X = fixedPoint.X;
            movingPoint.ChangeAssociatedPoint(false);
            ChangeWidth();
            foreach (BFPoint a in movingPoint.AssociatedPoints)
                if (a.ParentWall != null) a.ParentWall.ChangeWidth();
        }

        /// <summary>Puts the ends back where another wall (a copy taken before a change) has them.</summary>
        public void ResetWallPoints(Wall wall)
        {
            Start.X = wall.Start.X;
            Start.Y = wall.Start.Y;
            End.X = wall.End.X;
            End.Y = wall.End.Y;
            ChangeWidth();
        }

        #region IDimension Members

        /// <summary>An edit of the length moves the end; an edit of the height is kept in Height.</summary>
        public void OnDimensionChange<tagType>(Dimension<tagType> obj)
        {
            try
            {
                if (!string.IsNullOrEmpty(obj.Code)) return;
                FloorObjectDimension dimension = new FloorObjectDimension(ZoomFactor);
                dimension.TotalInches = obj.TotalInches;
                if (ParentObject != null) ParentObject.NotifyBeforeChange(UnDoTypes.Edit);
                ChangeWidth(dimension, true);
                if (ParentObject != null) ParentObject.AfterEdit(true);
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }

        #endregion

        #endregion

        #region Drawing

        /// <summary>Draws the line of the wall.</summary>
        public void DrawLine(Graphics gr)
        {
            using (Pen pen = new Pen(FloorPlannerCommonUtil.WallBorderColor, 2))
                gr.DrawLine(pen, Start.DrawingPoint, End.DrawingPoint);
        }

        /// <summary>Draws the outer and inner faces of the wall in a colour.</summary>
        public void DrawWall(Graphics gr, Color color)
        {
            try
            {
                using (Pen pen = new Pen(color))
                {
                    Wall outer = OuterLine, inner = InnerLine;
                    gr.DrawLine(pen, outer.Start.DrawingPoint, outer.End.DrawingPoint);
                    if (Thickness >= 1f)
                        gr.DrawLine(pen, inner.Start.DrawingPoint, inner.End.DrawingPoint);
                }
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }

        /// <summary>Fills the band between the faces with the wall colour.</summary>
        public void FillWalls(Graphics gr)
        {
            FillBand(gr, FloorPlannerCommonUtil.WallColor, 0);
        }

        /// <summary>Covers the band of the wall with a colour (an opening in the wall), a pixel wider on each face.</summary>
        public void DrawBlankWall(Graphics gr, Color color)
        {
            FillBand(gr, color, 1f);
        }

        private void FillBand(Graphics gr, Color color, float margin)
        {
            try
            {
                if (color == Color.Transparent) return;
                Wall outer = OuterLine, inner = InnerLine;
                PointF n = InwardNormal;
                PointF[] band =
                {
                    new PointF(outer.Start.X - n.X * margin, outer.Start.Y - n.Y * margin),
                    new PointF(outer.End.X - n.X * margin, outer.End.Y - n.Y * margin),
                    new PointF(inner.End.X + n.X * margin, inner.End.Y + n.Y * margin),
                    new PointF(inner.Start.X + n.X * margin, inner.Start.Y + n.Y * margin)
                };
                using (SolidBrush brush = new SolidBrush(color))
                    gr.FillPolygon(brush, band);
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }

        /// <summary>
        /// Writes the length (feet and inches) at the middle of the wall, outside the object;
        /// inside as well when asked.
        /// </summary>
        public void WriteWidth(Graphics gr, bool bothSides)
        {
            try
            {
                if (Width.Pixel < 1f) return;
                Font font = FloorPlannerCommonUtil.DefaultFont;
                string text = Width.ToString();
                SizeF size = gr.MeasureString(text, font);
                PointF n = InwardNormal;
                float gap = Direction == Direction.Horizontal ? size.Height / 2 + 2 : size.Width / 2 + 2;
                PointF c = CenterPoint;
                using (SolidBrush brush = new SolidBrush(FloorPlannerCommonUtil.WidthLinePen.Color))
                {
                    gr.DrawString(text, font, brush, c.X - n.X * gap - size.Width / 2, c.Y - n.Y * gap - size.Height / 2);
                    if (bothSides)
                    {
                        Wall inner = InnerLine;
                        string innerText = inner.Width.ToString();
                        SizeF innerSize = gr.MeasureString(innerText, font);
                        PointF ic = inner.CenterPoint;
                        gr.DrawString(innerText, font, brush, ic.X + n.X * gap - innerSize.Width / 2, ic.Y + n.Y * gap - innerSize.Height / 2);
                    }
                }
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }

        #endregion

        #region Static helpers

        /// <summary>
        /// The side of a wall drawn from a to b when the outline runs clockwise on the screen:
        /// rightwards along the top, down the right, leftwards along the bottom, up the left.
        /// </summary>
        internal static WallSide GetSide(PointF a, PointF b)
        {
            float dx = b.X - a.X, dy = b.Y - a.Y;
            if (Math.Abs(dx) >= Math.Abs(dy))
                return dx >= 0 ? WallSide.Top : WallSide.Bottom;
            return dy >= 0 ? WallSide.Right : WallSide.Left;
        }

        internal static WallSide OppositeSide(WallSide side)
        {
            switch (side)
            {
                case WallSide.Top: return WallSide.Bottom;
                case WallSide.Bottom: return WallSide.Top;
                case WallSide.Left: return WallSide.Right;
                case WallSide.Right: return WallSide.Left;
            }
            return side;
        }

        /// <summary>The side after a clockwise turn of the object by theta degrees (rounded to quarter turns).</summary>
        internal static WallSide RotateSide(WallSide side, float theta)
        {
            if (side == WallSide.None) return side;
            WallSide[] order = { WallSide.Top, WallSide.Right, WallSide.Bottom, WallSide.Left };
            int quarter = (int)Math.Round(theta / 90.0);
            int index = Array.IndexOf(order, side);
            return order[(((index + quarter) % 4) + 4) % 4];
        }

        /// <summary>The side after mirroring across a vertical line (YAxis, Horizontal), a horizontal one (XAxis, Vertical), or both.</summary>
        internal static WallSide ReflectSide(WallSide side, Direction direction)
        {
            if (FlipsX(direction) && (side == WallSide.Left || side == WallSide.Right))
                side = OppositeSide(side);
            if (FlipsY(direction) && (side == WallSide.Top || side == WallSide.Bottom))
                side = OppositeSide(side);
            return side;
        }

        /// <summary>Whether a mirror in this direction turns left into right (a mirror across the vertical line, the Y axis).</summary>
        internal static bool FlipsX(Direction direction)
        {
            return direction == Direction.YAxis || direction == Direction.Horizontal || direction == Direction.Both;
        }

        /// <summary>Whether a mirror in this direction turns top into bottom (a mirror across the horizontal line, the X axis).</summary>
        internal static bool FlipsY(Direction direction)
        {
            return direction == Direction.XAxis || direction == Direction.Vertical || direction == Direction.Both;
        }

        internal static float DistanceToSegment(PointF p, PointF a, PointF b)
        {
            float dx = b.X - a.X, dy = b.Y - a.Y;
            float len2 = dx * dx + dy * dy;
            float t = len2 < 0.0001f ? 0 : Math.Max(0, Math.Min(1, ((p.X - a.X) * dx + (p.Y - a.Y) * dy) / len2));
            float x = a.X + t * dx - p.X, y = a.Y + t * dy - p.Y;
            return (float)Math.Sqrt(x * x + y * y);
        }

        /// <summary>Where the lines through a-b and c-d meet; false when they are parallel.</summary>
        internal static bool LineIntersection(PointF a, PointF b, PointF c, PointF d, out PointF p)
        {
            p = PointF.Empty;
            double d1x = b.X - a.X, d1y = b.Y - a.Y, d2x = d.X - c.X, d2y = d.Y - c.Y;
            double den = d1x * d2y - d1y * d2x;
            if (Math.Abs(den) < 1e-6) return false;
            double t = ((c.X - a.X) * d2y - (c.Y - a.Y) * d2x) / den;
            p = new PointF((float)(a.X + t * d1x), (float)(a.Y + t * d1y));
            return true;
        }

        private static double Cross(PointF o, PointF a, PointF b)
        {
            return (double)(a.X - o.X) * (b.Y - o.Y) - (double)(a.Y - o.Y) * (b.X - o.X);
        }

        /// <summary>True when the segments cross at a point inside both (touching ends or lying along each other does not count).</summary>
        internal static bool SegmentsCross(PointF a, PointF b, PointF c, PointF d)
        {
            const double e = 0.01;
            double d1 = Cross(c, d, a), d2 = Cross(c, d, b), d3 = Cross(a, b, c), d4 = Cross(a, b, d);
            return ((d1 > e && d2 < -e) || (d1 < -e && d2 > e)) && ((d3 > e && d4 < -e) || (d3 < -e && d4 > e));
        }

        /// <summary>True when the segments cross or touch.</summary>
        internal static bool SegmentsIntersect(PointF a, PointF b, PointF c, PointF d)
        {
            if (SegmentsCross(a, b, c, d)) return true;
            return DistanceToSegment(a, c, d) < 0.5f || DistanceToSegment(b, c, d) < 0.5f ||
                   DistanceToSegment(c, a, b) < 0.5f || DistanceToSegment(d, a, b) < 0.5f;
        }

        #endregion

        public void Dispose()
        {
            try
            {
                if (_alignedWalls != null)
                {
                    foreach (Wall wall in _alignedWalls)
                        wall.AlignedWalls.Remove(this);
                    _alignedWalls.Clear();
                }
                IntersectingWall = null;
                ParentObject = null;
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }
    }
}
