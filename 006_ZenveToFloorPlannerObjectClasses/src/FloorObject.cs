#region Using directives

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;

using ZenveTo.DataLayer;
using ZenveTo.FloorPlanner.DataUtil;

#endregion

namespace ZenveTo.FloorPlanner.ObjectClasses
{
    /// <summary>
    /// Base of every object drawn on a floor: a chain of walls (joined at associated points), its
    /// dimensions in feet and pixels, the drag and resize handles of the host control, drawing,
    /// hit tests, moving, rotating and mirroring, and the save hooks.
    /// Points are pixels at the current zoom; a zoom of 100 shows one inch as one pixel.
    /// </summary>
    public abstract class FloorObject
    {
        #region Variables

        private List<Wall> _walls;
        private List<FloorObject> _childObjects;
        private List<BFPoint> _points;
        private FloorObjectDimensions _dimensions;
        private FloorObjectDimension _area;
        private float _zoomFactor = 100f;
        private string _uniqueId = string.Empty;
        private string _text = string.Empty;
        private Color _backgroundColor = Color.White;
        private Font _font;
        private PointF _minimumPoint;
        private PointF _maximumPoint;
        protected bool _selected;

        #endregion

        #region Constructor

        protected FloorObject()
        {
            Active = true;
        }

        #endregion

        #region Identity and state

        [Browsable(false)]
        public abstract FloorObjectType ObjectType { get; }

        [Browsable(false)]
        public virtual string MenuText
        {
            get { return string.IsNullOrEmpty(Text) ? ObjectType.ToString() : Text.Trim(); }
        }

        [Browsable(false)]
        public string UniqueId
        {
            get { return _uniqueId; }
            set { _uniqueId = value; }
        }

        [Browsable(false)]
        public string FloorId { get; set; }

        [Browsable(false)]
        public string ParentId { get; set; }

        [Browsable(false)]
        public virtual string Text
        {
            get { return _text ?? string.Empty; }
            set { _text = value; }
        }

        [Browsable(false)]
        public string Description { get; set; }

        /// <summary>True once the object has a row in the database.</summary>
        [Browsable(false)]
        public bool IsExists { get; set; }

        /// <summary>True for a finished object (the planner saves and deletes only those); an outline being drawn or a template being placed is open.</summary>
        [Browsable(false)]
        public bool Closed { get; set; } = true;

        [Browsable(false)]
        public bool Locked { get; set; }

        /// <summary>True when the object was changed since it was last saved.</summary>
        [Browsable(false)]
        public bool Dirty { get; set; }

        [Browsable(false)]
        public bool Active { get; set; }

        [Browsable(false)]
        public bool IsInZoomMode { get; set; }

        [Browsable(false)]
        public bool DisplayAngles { get; set; }

        [Browsable(false)]
        public int Degree { get; set; }

        /// <summary>An object is valid when it has at least one wall of non-zero length.</summary>
        [Browsable(false)]
        public virtual bool IsValidObject
        {
            get { return Walls.Count > 0 && Walls.Exists(w => w.Width.Pixel > 0); }
        }

        /// <summary>The surface that shows the object; it owns the drag handles.</summary>
        [Browsable(false)]
        public IParentControl ParentControl { get; set; }

        [Browsable(false)]
        public Func<string, EquipmentMaster> GetEquipmentMaster { get; set; }

        [Browsable(false)]
        public Action<EquipmentMaster> SaveEquipmentMaster { get; set; }

        public EquipmentMaster OnGetEquipmentMaster(string barcode)
        {
            try
            {
                if (GetEquipmentMaster != null)
                    return GetEquipmentMaster(barcode);
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
            return null;
        }

        public void OnSaveEquipmentMaster(EquipmentMaster equipmentMaster)
        {
            try
            {
                if (SaveEquipmentMaster != null)
                    SaveEquipmentMaster(equipmentMaster);
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }

        #endregion

        #region Geometry

        [Browsable(false)]
        public List<Wall> Walls
        {
            get
            {
                if (_walls == null) _walls = new List<Wall>();
                return _walls;
            }
        }

        [Browsable(false)]
        public List<FloorObject> ChildObjects
        {
            get
            {
                if (_childObjects == null) _childObjects = new List<FloorObject>();
                return _childObjects;
            }
        }

        /// <summary>
        /// The corners of the object: the start of every wall, and the end of the last one while
        /// the outline is open. Setting null makes the next read collect them again.
        /// </summary>
        [Browsable(false)]
        public List<BFPoint> Points
        {
            get
            {
                if (_points == null)
                {
                    _points = new List<BFPoint>();
                    foreach (Wall wall in Walls)
                        _points.Add(wall.Start);
                    if (Walls.Count > 0 && (!Closed || Walls.Count == 1))
                        _points.Add(Walls[Walls.Count - 1].End);
                }
                return _points;
            }
            set { _points = value; }
        }

        [Browsable(false)]
        public PointF[] PointArray
        {
            get { return Points.Select(p => p.DrawingPoint).ToArray(); }
        }

        [Browsable(false)]
        public FloorObjectDimensions Dimensions
        {
            get
            {
                if (_dimensions == null) _dimensions = new FloorObjectDimensions(ZoomFactor);
                return _dimensions;
            }
        }

        /// <summary>The floor area; Dimension holds square feet.</summary>
        [Browsable(false)]
        public FloorObjectDimension Area
        {
            get
            {
                if (_area == null) _area = new FloorObjectDimension(ZoomFactor);
                return _area;
            }
        }

        [Browsable(false)]
        public virtual float ZoomFactor
        {
            get { return _zoomFactor; }
            set
            {
                _zoomFactor = value;
                try
                {
                    Dimensions.ZoomFactor = value;
                    Area.ZoomFactor = value;
                    foreach (Wall wall in Walls)
                        wall.ZoomFactor = value;
                    foreach (FloorObject child in ChildObjects)
                        child.ZoomFactor = value;
                    if (Walls.Count > 0)
                        ChangePosition();
                }
                catch (Exception ex)
                {
                    ex.LogThis();
                }
            }
        }

        /// <summary>Pixels per inch at the current zoom.</summary>
        [Browsable(false)]
        public float InchFactor
        {
            get { return ZoomFactor / 100f; }
        }

        /// <summary>The least X of the corners (the stored left before there are walls); setting it moves the object.</summary>
        [Browsable(false)]
        public virtual int Left
        {
            get
            {
                if (Walls.Count == 0) return Convert.ToInt32(Dimensions.Left.Pixel);
                CalculateMinAndMaxPoints(false);
                return Convert.ToInt32(MinimumPoint.X);
            }
            set
            {
                if (Walls.Count > 0)
                {
                    CalculateMinAndMaxPoints(false);
                    Drag(new PointF(value - MinimumPoint.X, 0), true);
                }
                Dimensions.Left.Pixel = value;
            }
        }

        /// <summary>The least Y of the corners (the stored top before there are walls); setting it moves the object.</summary>
        [Browsable(false)]
        public virtual int Top
        {
            get
            {
                if (Walls.Count == 0) return Convert.ToInt32(Dimensions.Top.Pixel);
                CalculateMinAndMaxPoints(false);
                return Convert.ToInt32(MinimumPoint.Y);
            }
            set
            {
                if (Walls.Count > 0)
                {
                    CalculateMinAndMaxPoints(false);
                    Drag(new PointF(0, value - MinimumPoint.Y), true);
                }
                Dimensions.Top.Pixel = value;
            }
        }

        [Browsable(false)]
        public virtual FloorObjectDimension Width
        {
            get { return Dimensions.Width; }
        }

        [Browsable(false)]
        public virtual FloorObjectDimension Height
        {
            get { return Dimensions.Length; }
        }

        [Browsable(false)]
        public PointF MinimumPoint
        {
            get { return _minimumPoint; }
        }

        [Browsable(false)]
        public PointF MaximumPoint
        {
            get { return _maximumPoint; }
        }

        /// <summary>Centre of the bounding box of the corners.</summary>
        [Browsable(false)]
        public PointF CenterPoint
        {
            get
            {
                CalculateMinAndMaxPoints(false);
                return new PointF((MinimumPoint.X + MaximumPoint.X) / 2, (MinimumPoint.Y + MaximumPoint.Y) / 2);
            }
        }

        public PointF CreateCenterPoint()
        {
            return CenterPoint;
        }

        [Browsable(false)]
        public Wall TopWall
        {
            get { return FindSideWall(WallSide.Top); }
        }

        [Browsable(false)]
        public Wall BottomWall
        {
            get { return FindSideWall(WallSide.Bottom); }
        }

        [Browsable(false)]
        public Wall LeftWall
        {
            get { return FindSideWall(WallSide.Left); }
        }

        [Browsable(false)]
        public Wall RightWall
        {
            get { return FindSideWall(WallSide.Right); }
        }

        /// <summary>The outermost wall on a side: the least Y for top, the greatest X for right, and so on.</summary>
        private Wall FindSideWall(WallSide side)
        {
            Wall found = null;
            foreach (Wall wall in Walls)
            {
                if (wall.Side != side) continue;
                if (found == null) { found = wall; continue; }
                PointF c = wall.CenterPoint, f = found.CenterPoint;
                switch (side)
                {
                    case WallSide.Top: if (c.Y < f.Y) found = wall; break;
                    case WallSide.Bottom: if (c.Y > f.Y) found = wall; break;
                    case WallSide.Left: if (c.X < f.X) found = wall; break;
                    case WallSide.Right: if (c.X > f.X) found = wall; break;
                }
            }
            return found;
        }

        /// <summary>Index of the wall of a rectangle (top, right, bottom, left) that lies on a side.</summary>
        public static int GetParentWallIndex(WallSide wallSide)
        {
            switch (wallSide)
            {
                case WallSide.Top: return 0;
                case WallSide.Right: return 1;
                case WallSide.Bottom: return 2;
                case WallSide.Left: return 3;
            }
            return 0;
        }

        public void CalculateMinAndMaxPoints(bool includeChildObjects)
        {
            List<BFPoint> points = new List<BFPoint>();
            foreach (Wall wall in Walls)
            {
                points.Add(wall.Start);
                points.Add(wall.End);
            }
            if (includeChildObjects)
                foreach (FloorObject child in ChildObjects)
                    foreach (Wall wall in child.Walls)
                    {
                        points.Add(wall.Start);
                        points.Add(wall.End);
                    }
            CalculateMinAndMaxPoints(points);
        }

        public void CalculateMinAndMaxPoints(List<BFPoint> points)
        {
            if (points == null || points.Count == 0)
            {
                _minimumPoint = _maximumPoint = PointF.Empty;
                return;
            }
            float minX = float.MaxValue, minY = float.MaxValue, maxX = float.MinValue, maxY = float.MinValue;
            foreach (BFPoint p in points)
            {
                minX = Math.Min(minX, p.X);
                minY = Math.Min(minY, p.Y);
                maxX = Math.Max(maxX, p.X);
                maxY = Math.Max(maxY, p.Y);
            }
            _minimumPoint = new PointF(minX, minY);
            _maximumPoint = new PointF(maxX, maxY);
        }

        /// <summary>Sets the bounding box of the corners into Left, Top, Width and Length.</summary>
        public virtual void UpdateDimensions(DragType dragType)
        {
            try
            {
                if (Walls.Count == 0) return;
                CalculateMinAndMaxPoints(false);
                Dimensions.Left.Pixel = MinimumPoint.X;
                Dimensions.Top.Pixel = MinimumPoint.Y;
                Dimensions.Width.Pixel = MaximumPoint.X - MinimumPoint.X;
                Dimensions.Length.Pixel = MaximumPoint.Y - MinimumPoint.Y;
                foreach (Wall wall in Walls)
                    wall.ChangeWidth();
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }

        public virtual void UpdateWidth()
        {
            UpdateDimensions(DragType.ResizeRight);
        }

        public virtual void UpdateLength()
        {
            UpdateDimensions(DragType.ResizeBottom);
        }

        public virtual void UpdateLeftTop()
        {
            UpdateDimensions(DragType.Drag);
        }

        public virtual void UpdateChildDimensions(DragType dragType)
        {
            foreach (FloorObject child in ChildObjects)
            {
                try
                {
                    child.UpdateDimensions(dragType);
                }
                catch (Exception ex)
                {
                    ex.LogThis();
                }
            }
        }

        /// <summary>Computes the floor area (square feet) of a closed outline by the shoelace formula on the corners.</summary>
        public virtual void SetPixelArea()
        {
            try
            {
                Area.Dimension = Closed ? GetArea(Points.Select(p => p.DrawingPointIn100Percent).ToList()) / 144f : 0;
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }

        /// <summary>Area of a polygon (shoelace formula), in the square of the points' unit.</summary>
        internal static float GetArea(IList<PointF> points)
        {
            double sum = 0;
            for (int i = 0; i < points.Count; i++)
            {
                PointF p = points[i], q = points[(i + 1) % points.Count];
                sum += (double)p.X * q.Y - (double)q.X * p.Y;
            }
            return (float)Math.Abs(sum / 2);
        }

        /// <summary>The part of the object that shows on the surface; null when all of it shows.</summary>
        [Browsable(false)]
        public FloorLattice CurrentLattice { get; private set; }

        /// <summary>
        /// Clips the outline to the host surface (Sutherland–Hodgman on its rectangle). Text and
        /// points are then centred on the visible part.
        /// </summary>
        public void FindLattices()
        {
            try
            {
                CurrentLattice = null;
                if (ParentControl == null || Points.Count < 3) return;
                List<PointF> polygon = PointArray.ToList();
                RectangleF bounds = new RectangleF(0, 0, ParentControl.Width, ParentControl.Height);
                if (polygon.TrueForAll(p => bounds.Contains(p))) return;
                polygon = FloorLattice.Clip(polygon, bounds);
                if (polygon.Count < 3) return;
                CurrentLattice = new FloorLattice(polygon.Select(p => new BFPoint(p.X, p.Y, ZoomFactor)).ToList());
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }

        #endregion

        #region Building the outline

        /// <summary>Builds a rectangle of four walls (top, right, bottom, left) from a corner and a size in pixels.</summary>
        public virtual void CreateWalls(float left, float top, float width, float height)
        {
            try
            {
                BFPoint p1 = new BFPoint(left, top, ZoomFactor);
                BFPoint p2 = new BFPoint(left + width, top, ZoomFactor);
                BFPoint p3 = new BFPoint(left + width, top + height, ZoomFactor);
                BFPoint p4 = new BFPoint(left, top + height, ZoomFactor);
                Walls.Add(new Wall(p1, p2, WallSide.Top, ZoomFactor));
                Walls.Add(new Wall(new BFPoint(p2.X, p2.Y, ZoomFactor), p3, WallSide.Right, ZoomFactor));
                Walls.Add(new Wall(new BFPoint(p3.X, p3.Y, ZoomFactor), p4, WallSide.Bottom, ZoomFactor));
                Walls.Add(new Wall(new BFPoint(p4.X, p4.Y, ZoomFactor), new BFPoint(p1.X, p1.Y, ZoomFactor), WallSide.Left, ZoomFactor));
                Closed = true;
                CreateWalls();
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }

        /// <summary>
        /// Joins the walls that are in Walls: each wall gets this object as its parent, the end of
        /// a wall is associated with the start of the next (and the last with the first when
        /// closed), and the dimensions are recomputed.
        /// </summary>
        public virtual void CreateWalls()
        {
            try
            {
                for (int i = 0; i < Walls.Count; i++)
                {
                    Wall wall = Walls[i];
                    wall.ParentObject = this;
                    wall.WallIndex = i;
                    if (i > 0) Associate(Walls[i - 1].End, wall.Start);
                }
                if (Closed && Walls.Count > 2)
                    Associate(Walls[Walls.Count - 1].End, Walls[0].Start);
                Points = null;
                UpdateDimensions(DragType.Drag);
                SetPixelArea();
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }

        internal static void Associate(BFPoint p1, BFPoint p2)
        {
            p1.AddAssociatedPoint(p2);
            p2.AddAssociatedPoint(p1);
        }

        /// <summary>Adds a corner to an open outline: a new wall from the last corner to this one.</summary>
        public virtual void AddPoint(PointF p)
        {
            try
            {
                if (TempPoint == null)
                {
                    TempPoint = new BFPoint(p.X, p.Y, ZoomFactor);
                    Points = null;
                    return;
                }
                BFPoint start = Walls.Count > 0 ? Walls[Walls.Count - 1].End : TempPoint;
                if (Math.Abs(start.X - p.X) < 0.01f && Math.Abs(start.Y - p.Y) < 0.01f) return;
                Wall wall = new Wall(new BFPoint(start.X, start.Y, ZoomFactor), new BFPoint(p.X, p.Y, ZoomFactor), WallSide.None, ZoomFactor);
                wall.Side = Wall.GetSide(wall.Start.DrawingPoint, wall.End.DrawingPoint);
                AddWall(wall);
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }

        /// <summary>Appends a wall to the open outline, joined to the last one.</summary>
        protected void AddWall(Wall wall)
        {
            wall.ParentObject = this;
            wall.WallIndex = Walls.Count;
            if (Walls.Count > 0) Associate(Walls[Walls.Count - 1].End, wall.Start);
            Walls.Add(wall);
            Points = null;
        }

        /// <summary>The first corner of an outline that has no wall yet.</summary>
        internal BFPoint TempPoint { get; set; }

        /// <summary>
        /// Adds a wall read from the database (corners in feet). The last one closes the outline
        /// when its end meets the first start.
        /// </summary>
        public virtual Wall AddPoint(float x1, float y1, float x2, float y2, bool isLast)
        {
            Wall wall = null;
            try
            {
                FloorObjectDimension dim = new FloorObjectDimension(ZoomFactor);
                dim.Dimension = x1; float px1 = dim.Pixel;
                dim.Dimension = y1; float py1 = dim.Pixel;
                dim.Dimension = x2; float px2 = dim.Pixel;
                dim.Dimension = y2; float py2 = dim.Pixel;
                BFPoint start = new BFPoint(px1, py1, ZoomFactor);
                start.XDimension.Dimension = x1; start.YDimension.Dimension = y1;
                BFPoint end = new BFPoint(px2, py2, ZoomFactor);
                end.XDimension.Dimension = x2; end.YDimension.Dimension = y2;
                wall = new Wall(start, end, Wall.GetSide(start.DrawingPoint, end.DrawingPoint), ZoomFactor);
                AddWall(wall);
                if (isLast)
                {
                    BFPoint first = Walls[0].Start;
                    if (Walls.Count > 2 && Math.Abs(first.X - end.X) < 1 && Math.Abs(first.Y - end.Y) < 1)
                        Complete(true);
                    else
                        CreateWalls();
                }
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
            return wall;
        }

        /// <summary>
        /// Closes the outline: a last wall back to the first corner (unless the ends already
        /// meet), sides set from the turning direction, and the walls joined.
        /// </summary>
        public virtual void Complete(bool isLastPointJoined)
        {
            try
            {
                if (Walls.Count == 0) return;
                BFPoint first = Walls[0].Start;
                BFPoint last = Walls[Walls.Count - 1].End;
                if (!isLastPointJoined && (Math.Abs(first.X - last.X) > 0.5f || Math.Abs(first.Y - last.Y) > 0.5f))
                    AddPoint(first.DrawingPoint);
                else
                {
                    last.X = first.X;
                    last.Y = first.Y;
                }
                Closed = true;
                TempPoint = null;
                SetWallSides();
                CreateWalls();
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }

        /// <summary>
        /// Sets the side of each wall from its direction, so that the inside of the outline lies
        /// below a top wall, right of a left wall, and so on, whichever way it was drawn.
        /// </summary>
        protected void SetWallSides()
        {
            bool clockwise = IsClockwise;
            foreach (Wall w in Walls)
            {
                WallSide side = Wall.GetSide(w.Start.DrawingPoint, w.End.DrawingPoint);
                w.Side = clockwise ? side : Wall.OppositeSide(side);
            }
        }

        /// <summary>Adds a door, window, opening or inside wall to this object.</summary>
        public virtual void AddObject(FloorObject floorObject)
        {
            try
            {
                if (floorObject == null || ChildObjects.Contains(floorObject)) return;
                ChildObjects.Add(floorObject);
                AreaObjects areaObject = floorObject as AreaObjects;
                if (areaObject != null) areaObject.ParentObject = this;
                if (floorObject.ParentControl == null) floorObject.ParentControl = ParentControl;
                floorObject.ParentId = UniqueId;
                floorObject.FloorId = FloorId;
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }

        public void AddEquipment(Equipment equipment)
        {
            try
            {
                if (equipment == null || ChildObjects.Contains(equipment)) return;
                ChildObjects.Add(equipment);
                equipment.ParentObject = this;
                equipment.ParentId = UniqueId;
                if (equipment.ParentControl == null) equipment.ParentControl = ParentControl;
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }

        public void RemoveChildObject(FloorObject floorObject)
        {
            try
            {
                ChildObjects.Remove(floorObject);
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }

        /// <summary>Drops walls of no length that deleting corners left, and joins the rest again.</summary>
        public void UpdateAfterWallsDeleted()
        {
            try
            {
                Walls.RemoveAll(w => w.Width.Pixel < 0.5f);
                foreach (Wall wall in Walls)
                {
                    wall.Start.AssociatedPoints.Clear();
                    wall.End.AssociatedPoints.Clear();
                }
                if (Walls.Count < 3) Closed = false;
                CreateWalls();
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }

        /// <summary>Gives the walls their positions in Walls as indices.</summary>
        public void SetWallIndices()
        {
            for (int i = 0; i < Walls.Count; i++)
                Walls[i].WallIndex = i;
        }

        #endregion

        #region Drawing

        [Browsable(false)]
        public virtual Color BackgroundColor
        {
            get { return _backgroundColor; }
            set { _backgroundColor = value; }
        }

        [Browsable(false)]
        public virtual Font Font
        {
            get { return _font; }
            set { _font = value; }
        }

        /// <summary>The font, or the common default when none was set.</summary>
        [Browsable(false)]
        public Font CurrentFont
        {
            get { return Font ?? FloorPlannerCommonUtil.DefaultFont; }
        }

        /// <summary>Fills the outline, draws the walls, and marks a selection.</summary>
        public virtual void Draw(Graphics gr)
        {
            try
            {
                if (Walls.Count == 0) return;
                if (Closed)
                    FillWalls(gr, BackgroundColor);
                DrawWalls(gr);
                if (Selected)
                    DrawObjectLines(gr);
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }

        /// <summary>Draws the object greyed, as it shows under another that is being edited.</summary>
        public virtual void DrawFadedObject(Graphics gr)
        {
            try
            {
                if (Walls.Count == 0) return;
                if (Closed)
                    gr.FillPolygon(new SolidBrush(Color.FromArgb(60, Color.Gray)), PointArray);
                foreach (Wall wall in Walls)
                    wall.DrawWall(gr, Color.Silver);
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }

        /// <summary>Fills the floor inside the walls with a colour.</summary>
        public virtual void FillWalls(Graphics gr, Color color)
        {
            try
            {
                if (!Closed || Walls.Count < 3 || color == Color.Transparent) return;
                using (SolidBrush brush = new SolidBrush(color))
                    gr.FillPolygon(brush, InnerPoints.ToArray());
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }

        /// <summary>Fills the band of every wall (between its inner and outer line).</summary>
        public virtual void FillWalls(Graphics gr)
        {
            foreach (Wall wall in Walls)
                wall.FillWalls(gr);
        }

        public virtual void DrawWalls(Graphics gr)
        {
            foreach (Wall wall in Walls)
                wall.DrawWall(gr, FloorPlannerCommonUtil.WallBorderColor);
        }

        /// <summary>Outlines the object with the selection colour.</summary>
        public virtual void DrawObjectLines(Graphics gr)
        {
            try
            {
                if (Points.Count < 2) return;
                using (Pen pen = new Pen(FloorPlannerCommonUtil.SelectedColor, 1) { DashStyle = DashStyle.Dash })
                {
                    if (Closed) gr.DrawPolygon(pen, PointArray);
                    else gr.DrawLines(pen, PointArray);
                }
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }

        /// <summary>Writes the length of every wall beside it.</summary>
        public virtual void DrawWidths(Graphics gr)
        {
            foreach (Wall wall in Walls)
                wall.WriteWidth(gr, Selected);
        }

        public virtual void DrawText(Graphics gr)
        {
            DrawText(gr, Color.Black, CurrentFont);
        }

        /// <summary>Writes the name centred in the object.</summary>
        public virtual void DrawText(Graphics gr, Color color, Font font)
        {
            try
            {
                if (string.IsNullOrEmpty(Text) || Walls.Count == 0) return;
                PointF center = CenterPoint;
                SizeF size = gr.MeasureString(Text, font);
                using (SolidBrush brush = new SolidBrush(color))
                    gr.DrawString(Text, font, brush, center.X - size.Width / 2, center.Y - size.Height / 2);
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }

        /// <summary>The inner faces of the walls as a closed polygon.</summary>
        internal List<PointF> InnerPoints
        {
            get
            {
                List<PointF> points = new List<PointF>();
                foreach (Wall wall in Walls)
                    points.Add(wall.InnerLine.Start.DrawingPoint);
                return points;
            }
        }

        #endregion

        #region Selection and handles

        [Browsable(false)]
        public virtual bool Selected
        {
            get { return _selected; }
            set
            {
                _selected = value;
                if (value)
                {
                    AssociateResizableControls();
                    Select();
                }
                else
                    DeSelect();
            }
        }

        /// <summary>True when the point falls inside the closed outline or on a wall.</summary>
        public virtual bool Select(PointF p)
        {
            bool hit = (Closed && IsPointInsideTheArea(p)) || Walls.Exists(w => w.Select(p));
            Selected = hit;
            return hit;
        }

        public bool Select(Point p)
        {
            return Select(new PointF(p.X, p.Y));
        }

        /// <summary>Shows the handles of the selected object at their places.</summary>
        public void Select()
        {
            try
            {
                SetControls();
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }

        /// <summary>Hides the handles that this object holds (another object may hold them by now).</summary>
        public void DeSelect()
        {
            foreach (Drag drag in AllDragControls)
                if (drag.ParentControl == this) drag.Visible = false;
        }

        /// <summary>The door, window or other child that a click on the object picked, if any.</summary>
        [Browsable(false)]
        public FloorObject SelectedChildObject { get; set; }

        [Browsable(false)]
        public Drag DragControl
        {
            get { return ParentControl == null ? null : ParentControl.DragControl as Drag; }
        }

        [Browsable(false)]
        public Drag ResizeLeftControl
        {
            get { return ParentControl == null ? null : ParentControl.ResizeLeft as Drag; }
        }

        [Browsable(false)]
        public Drag ResizeTopControl
        {
            get { return ParentControl == null ? null : ParentControl.ResizeTop as Drag; }
        }

        [Browsable(false)]
        public Drag ResizeRightControl
        {
            get { return ParentControl == null ? null : ParentControl.ResizeRight as Drag; }
        }

        [Browsable(false)]
        public Drag ResizeBottomControl
        {
            get { return ParentControl == null ? null : ParentControl.ResizeBottom as Drag; }
        }

        private IEnumerable<Drag> AllDragControls
        {
            get { return new[] { DragControl, ResizeLeftControl, ResizeTopControl, ResizeRightControl, ResizeBottomControl }.Where(d => d != null); }
        }

        /// <summary>Attaches the move handle and the four resize handles to this object.</summary>
        public virtual void AssociateResizableControls()
        {
            try
            {
                AddDragControl();
                AddResizeLeftControl();
                AddResizeTopControl();
                AddResizeRightControl();
                AddResizeBottomControl();
                if (Locked) HideDragControls();
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }

        /// <summary>The move handle takes every corner of the object and of its children.</summary>
        public virtual void AddDragControl()
        {
            Drag drag = DragControl;
            if (drag == null) return;
            drag.ParentControl = this;
            drag.DragDirection = Direction.Both;
            drag.Points = null;
            foreach (Wall wall in Walls)
                AddPointOnce(drag.Points, wall.Start, wall.End);
            foreach (FloorObject child in ChildObjects)
                foreach (Wall wall in child.Walls)
                    AddPointOnce(drag.Points, wall.Start, wall.End);
        }

        public virtual void AddResizeLeftControl()
        {
            AddResizeControl(ResizeLeftControl, LeftWall, Direction.Horizontal);
        }

        public virtual void AddResizeTopControl()
        {
            AddResizeControl(ResizeTopControl, TopWall, Direction.Vertical);
        }

        public virtual void AddResizeRightControl()
        {
            AddResizeControl(ResizeRightControl, RightWall, Direction.Horizontal);
        }

        public virtual void AddResizeBottomControl()
        {
            AddResizeControl(ResizeBottomControl, BottomWall, Direction.Vertical);
        }

        private void AddResizeControl(Drag drag, Wall wall, Direction direction)
        {
            if (drag == null) return;
            drag.ParentControl = this;
            drag.DragDirection = direction;
            drag.Points = null;
            if (wall != null)
                AddWallPointsToDragControl(wall, drag);
        }

        /// <summary>A wall's two ends and the corners joined to them, so that the neighbours follow.</summary>
        public void AddWallPointsToDragControl(Wall wall, Drag drag)
        {
            AddAssociatedPoints(wall, drag.Points);
        }

        public void AddAssociatedPoints(Wall wall, List<BFPoint> points)
        {
            AddPointOnce(points, wall.Start, wall.End);
            AddPointOnce(points, wall.Start.AssociatedPoints.ToArray());
            AddPointOnce(points, wall.End.AssociatedPoints.ToArray());
        }

        private static void AddPointOnce(List<BFPoint> points, params BFPoint[] newPoints)
        {
            foreach (BFPoint p in newPoints)
                if (!points.Contains(p)) points.Add(p);
        }

        /// <summary>Places the handles: the move handle at the centre, each resize handle on the middle of its wall.</summary>
        public virtual void SetControls()
        {
            if (Locked) return;
            SetDragControl();
            PlaceOnWall(ResizeLeftControl, LeftWall);
            PlaceOnWall(ResizeTopControl, TopWall);
            PlaceOnWall(ResizeRightControl, RightWall);
            PlaceOnWall(ResizeBottomControl, BottomWall);
        }

        protected virtual void SetDragControl()
        {
            Drag drag = DragControl;
            if (drag == null || Walls.Count == 0) return;
            PointF c = CenterPoint;
            drag.Left = Convert.ToInt32(c.X - drag.Width / 2f);
            drag.Top = Convert.ToInt32(c.Y - drag.Height / 2f);
            drag.Visible = !Locked;
        }

        private void PlaceOnWall(Drag drag, Wall wall)
        {
            if (drag == null) return;
            if (wall == null) { drag.Visible = false; return; }
            PointF c = wall.CenterPoint;
            drag.Left = Convert.ToInt32(c.X - drag.Width / 2f);
            drag.Top = Convert.ToInt32(c.Y - drag.Height / 2f);
            drag.Visible = !Locked;
        }

        public void ShowDragControls()
        {
            foreach (Drag drag in AllDragControls)
                drag.Visible = !Locked;
        }

        public void HideDragControls()
        {
            foreach (Drag drag in AllDragControls)
                drag.Visible = false;
        }

        public void SetResizeRightAndBottomControlVisibility(bool visible)
        {
            if (ResizeRightControl != null) ResizeRightControl.Visible = visible;
            if (ResizeBottomControl != null) ResizeBottomControl.Visible = visible;
        }

        /// <summary>Called by a handle when the user starts dragging it.</summary>
        public virtual void OnMouseMoveStarted(Drag drag)
        {
            NotifyBeforeChange(UnDoTypes.MOVING);
        }

        /// <summary>Called by a handle while it moves its points; false stops the move.</summary>
        internal virtual bool OnMouseMove(IDragControl dragControl)
        {
            try
            {
                foreach (Wall wall in Walls)
                    wall.ChangeWidth();
                Points = null;
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
            return true;
        }

        /// <summary>Called when a handle is released; false puts the points back.</summary>
        internal virtual bool OnDragComplete(DragType dragType)
        {
            return ValidatePoints();
        }

        /// <summary>
        /// The outline must not cross itself, no wall may shrink to nothing, and no wall of a
        /// closed outline may be turned inside out (run the other way round than its side says).
        /// </summary>
        internal virtual bool ValidatePoints()
        {
            try
            {
                foreach (Wall wall in Walls)
                    if (wall.Width.Pixel < 1f) return false;
                return !IsSelfIntersecting() && !IsTurnedInsideOut();
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
            return false;
        }

        protected virtual bool Validate()
        {
            return ValidatePoints();
        }

        /// <summary>The doors, windows and walls inside must still sit on this object.</summary>
        public bool ValidateChildPoints()
        {
            foreach (FloorObject child in ChildObjects)
                if (!child.ValidatePoints()) return false;
            return true;
        }

        private bool IsTurnedInsideOut()
        {
            if (!Closed || Walls.Count < 3) return false;
            bool clockwise = IsClockwise;
            foreach (Wall wall in Walls)
            {
                if (wall.Side == WallSide.None) continue;
                WallSide side = Wall.GetSide(wall.Start.DrawingPoint, wall.End.DrawingPoint);
                if (!clockwise) side = Wall.OppositeSide(side);
                if (side == Wall.OppositeSide(wall.Side)) return true;
            }
            return false;
        }

        /// <summary>True when the corners run clockwise on the screen (y grows downwards).</summary>
        private bool IsClockwise
        {
            get
            {
                float signed = 0;
                foreach (Wall w in Walls)
                    signed += w.Start.X * w.End.Y - w.End.X * w.Start.Y;
                return signed >= 0;
            }
        }

        private bool IsSelfIntersecting()
        {
            for (int i = 0; i < Walls.Count; i++)
                for (int j = i + 2; j < Walls.Count; j++)
                {
                    if (Closed && i == 0 && j == Walls.Count - 1) continue;
                    if (Wall.SegmentsIntersect(Walls[i].Start.DrawingPoint, Walls[i].End.DrawingPoint,
                        Walls[j].Start.DrawingPoint, Walls[j].End.DrawingPoint))
                        return true;
                }
            return false;
        }

        /// <summary>Hook after the points were moved by code (zoom or load).</summary>
        public virtual void ChangePosition()
        {
        }

        /// <summary>Copies the selection-dependent values into the property view; nothing here.</summary>
        public virtual void SetSelectedProperties()
        {
        }

        #endregion

        #region Editing

        /// <summary>Before a change that the user may undo: hands the object to the host's undo list.</summary>
        public void NotifyBeforeChange(UnDoTypes undoType)
        {
            try
            {
                if (ParentControl != null)
                    ParentControl.AddToUndoList(new List<FloorObject> { this }, undoType);
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }

        /// <summary>Before the sizes change: the object will need saving.</summary>
        public virtual void BeforeDimensionChange()
        {
            Dirty = true;
        }

        /// <summary>After an edit: recomputes sizes and area, marks the object dirty and saves it when asked.</summary>
        public virtual void AfterEdit(bool isSave)
        {
            try
            {
                foreach (Wall wall in Walls)
                    wall.ChangeWidth();
                Points = null;
                UpdateDimensions(DragType.All);
                SetPixelArea();
                Dirty = true;
                if (isSave)
                    Save(true);
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }

        /// <summary>
        /// Marks the object (and the object it sits on) changed and repaints the host; when asked,
        /// the object that owns it is saved at once.
        /// </summary>
        public void UpdateAndRefresh(bool isCallEvent)
        {
            try
            {
                Dirty = true;
                FloorObject owner = OwnerObject;
                if (owner != null) owner.Dirty = true;
                if (isCallEvent)
                {
                    if (owner != null) owner.Save(false);
                    else SaveToDatabase();
                }
                if (ParentControl != null)
                    ParentControl.Refresh();
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }

        /// <summary>The object this one sits on (a room for a door or equipment), or null.</summary>
        [Browsable(false)]
        protected FloorObject OwnerObject
        {
            get
            {
                AreaObjects area = this as AreaObjects;
                if (area != null) return area.ParentObject;
                Equipment equipment = this as Equipment;
                if (equipment != null) return equipment.ParentObject;
                return null;
            }
        }

        /// <summary>The database of the floor; an object that sits on another uses its owner's.</summary>
        [Browsable(false)]
        public GenericDataFactory DBFactory
        {
            get
            {
                if (_dbFactory == null && OwnerObject != null) return OwnerObject.DBFactory;
                return _dbFactory;
            }
            set { _dbFactory = value; }
        }
        private GenericDataFactory _dbFactory;

        /// <summary>Recomputes the sizes and the area and stores the object (with its walls and children) when a database is set.</summary>
        public virtual void Save(bool isCallEvent)
        {
            try
            {
                UpdateDimensions(DragType.All);
                SetPixelArea();
                SaveToDatabase();
                if (isCallEvent && ParentControl != null)
                    ParentControl.Refresh();
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }

        private void SaveToDatabase()
        {
            if (DBFactory == null) return;
            new FloorPlannerDataUtil { DBFactory = DBFactory }.SaveFloorObject(this, Active);
            Dirty = false;
            if (ParentControl != null) ParentControl.OnSaved(this);
        }

        /// <summary>Saves the object only when it changed.</summary>
        public void SaveDirty(bool isCallEvent)
        {
            if (Dirty) Save(isCallEvent);
        }

        /// <summary>Removes the object from its parent and from the database through the save handler.</summary>
        public void Delete()
        {
            try
            {
                Active = false;
                AreaObjects area = this as AreaObjects;
                if (area != null && area.ParentObject != null)
                    area.ParentObject.RemoveChildObject(this);
                SaveToDatabase();
                Dispose();
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }

        /// <summary>Moves every corner (and the children) by a distance.</summary>
        public void Drag(PointF distance, bool dragChildObjects)
        {
            try
            {
                foreach (BFPoint p in AllPoints(dragChildObjects))
                {
                    p.X += distance.X;
                    p.Y += distance.Y;
                }
                Points = null;
                UpdateDimensions(DragType.Drag);
                if (dragChildObjects)
                    UpdateChildDimensions(DragType.Drag);
                Dirty = true;
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }

        /// <summary>The distinct BFPoints of the walls (and of the children's walls).</summary>
        private List<BFPoint> AllPoints(bool withChildren)
        {
            List<BFPoint> points = new List<BFPoint>();
            foreach (Wall wall in Walls)
                AddPointOnce(points, wall.Start, wall.End);
            if (withChildren)
                foreach (FloorObject child in ChildObjects)
                    foreach (Wall wall in child.Walls)
                        AddPointOnce(points, wall.Start, wall.End);
            return points;
        }

        public void ApplyTranslation(PointF distance)
        {
            Drag(distance, true);
        }

        /// <summary>Rotates by whole degrees about the centre.</summary>
        public virtual void Rotate(int degree)
        {
            RotateByPoint(degree, CenterPoint);
            UpdateAndRefresh(false);
        }

        public void RotateByCenterPoint(float theta)
        {
            RotateByPoint(theta, CenterPoint);
        }

        /// <summary>Rotates every corner by theta degrees (clockwise on the screen) about a point, and the children with it.</summary>
        public virtual void RotateByPoint(float theta, PointF point)
        {
            try
            {
                double rad = theta * Math.PI / 180;
                double cos = Math.Cos(rad), sin = Math.Sin(rad);
                foreach (BFPoint p in AllPoints(false))
                {
                    double dx = p.X - point.X, dy = p.Y - point.Y;
                    p.X = (float)Math.Round(point.X + dx * cos - dy * sin, 3);
                    p.Y = (float)Math.Round(point.Y + dx * sin + dy * cos, 3);
                }
                foreach (Wall wall in Walls)
                    wall.Side = Wall.RotateSide(wall.Side, theta);
                foreach (FloorObject child in ChildObjects)
                    child.RotateByPoint(theta, point);
                Points = null;
                UpdateDimensions(DragType.All);
                Dirty = true;
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }

        /// <summary>Mirrors every corner (and the children) on the line through a point: the vertical line for
        /// YAxis or Horizontal, the horizontal line for XAxis or Vertical; Both turns it about the point.</summary>
        public virtual void ApplyReflection(PointF reflectionPoint, Direction direction)
        {
            try
            {
                foreach (BFPoint p in AllPoints(false))
                {
                    if (Wall.FlipsX(direction)) p.X = 2 * reflectionPoint.X - p.X;
                    if (Wall.FlipsY(direction)) p.Y = 2 * reflectionPoint.Y - p.Y;
                }
                foreach (Wall wall in Walls)
                    wall.Side = Wall.ReflectSide(wall.Side, direction);
                foreach (FloorObject child in ChildObjects)
                    child.ApplyReflection(reflectionPoint, direction);
                Points = null;
                UpdateDimensions(DragType.All);
                Dirty = true;
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }

        public void ApplyReflection(Direction direction)
        {
            ApplyReflection(CenterPoint, direction);
        }

        /// <summary>After a rotation: a closed outline gives each wall the side that its new direction shows.</summary>
        public void ResetWallPoisitions(float theta)
        {
            if (Closed) SetWallSides();
        }

        /// <summary>After a reflection: as after a rotation.</summary>
        public void ResetWallPoisitions(Direction direction)
        {
            if (Closed) SetWallSides();
        }

        /// <summary>Resizes a rectangle from its top-left corner to a size in pixels.</summary>
        public void SetWidthHeight(SizeF size)
        {
            try
            {
                Wall top = TopWall;
                if (top == null) return;
                float left = top.ExternalStartPoint.X, topY = top.ExternalStartPoint.Y;
                foreach (Wall wall in Walls)
                {
                    foreach (BFPoint p in new[] { wall.Start, wall.End })
                    {
                        p.X = p.X > left + 0.01f ? left + size.Width : left;
                        p.Y = p.Y > topY + 0.01f ? topY + size.Height : topY;
                    }
                }
                Points = null;
                UpdateDimensions(DragType.All);
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }

        #endregion

        #region Copy

        /// <summary>A new object of the same kind with the same outline and properties.</summary>
        public virtual FloorObject Clone(FloorObject parentObject)
        {
            return null;
        }

        /// <summary>Copies the common properties into a clone (not the identity), and clones the children.</summary>
        public FloorObject CloneProperties(FloorObject cloneObject)
        {
            try
            {
                if (cloneObject == null) return null;
                cloneObject.Text = Text;
                cloneObject.Description = Description;
                cloneObject.FloorId = FloorId;
                cloneObject.BackgroundColor = BackgroundColor;
                cloneObject.Font = Font;
                cloneObject.Degree = Degree;
                cloneObject.Locked = Locked;
                cloneObject.DisplayAngles = DisplayAngles;
                cloneObject.ParentControl = ParentControl;
                cloneObject.Dimensions.AreaHeight.Dimension = Dimensions.AreaHeight.Dimension;
                for (int i = 0; i < Walls.Count && i < cloneObject.Walls.Count; i++)
                {
                    cloneObject.Walls[i].WallWidthInInches = Walls[i].WallWidthInInches;
                    cloneObject.Walls[i].Height.TotalInches = Walls[i].Height.TotalInches;
                }
                foreach (FloorObject child in ChildObjects)
                {
                    FloorObject childClone = child.Clone(cloneObject);
                    if (childClone != null) cloneObject.AddObject(childClone);
                }
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
            return cloneObject;
        }

        /// <summary>A copy for the clipboard: a clone that is new to the database.</summary>
        public FloorObject Copy(FloorObject parentObject)
        {
            FloorObject copy = Clone(parentObject);
            if (copy != null)
            {
                copy.UniqueId = string.Empty;
                copy.IsExists = false;
                foreach (Wall wall in copy.Walls) wall.UniqueId = string.Empty;
                foreach (FloorObject child in copy.ChildObjects)
                {
                    child.UniqueId = string.Empty;
                    child.IsExists = false;
                }
            }
            return copy;
        }

        #endregion

        #region Alignment and overlap

        /// <summary>True when the point lies inside the outline (inner faces of the walls).</summary>
        public bool IsPointInsideTheArea(PointF p)
        {
            if (Walls.Count < 3) return false;
            return FloorPlannerCommonUtil.IsPointInsideTheArea(Points, p);
        }

        /// <summary>
        /// True when the two outlines share floor: a wall of one crosses a wall of the other, or a
        /// corner of one lies inside the other (walls that only touch, shared by neighbours, do not count).
        /// </summary>
        public bool IsOverlaps(FloorObject floorObject)
        {
            try
            {
                if (floorObject == null || floorObject == this || Walls.Count < 3 || floorObject.Walls.Count < 3) return false;
                List<PointF> mine = InnerPoints, other = floorObject.InnerPoints;
                for (int i = 0; i < mine.Count; i++)
                    for (int j = 0; j < other.Count; j++)
                        if (Wall.SegmentsCross(mine[i], mine[(i + 1) % mine.Count], other[j], other[(j + 1) % other.Count]))
                            return true;
                foreach (PointF p in mine)
                    if (FloorPlannerCommonUtil.IsPointInsideTheArea(other, p) && !OnOutline(other, p)) return true;
                foreach (PointF p in other)
                    if (FloorPlannerCommonUtil.IsPointInsideTheArea(mine, p) && !OnOutline(mine, p)) return true;
                PointF centre = Centroid(mine);
                if (FloorPlannerCommonUtil.IsPointInsideTheArea(other, centre) && !OnOutline(other, centre)) return true;
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
            return false;
        }

        private static PointF Centroid(List<PointF> points)
        {
            return new PointF(points.Average(p => p.X), points.Average(p => p.Y));
        }

        private static bool OnOutline(List<PointF> polygon, PointF p)
        {
            for (int i = 0; i < polygon.Count; i++)
                if (Wall.DistanceToSegment(p, polygon[i], polygon[(i + 1) % polygon.Count]) < 1f) return true;
            return false;
        }

        /// <summary>Distance within which walls of two objects snap together, in pixels.</summary>
        internal const float AlignTolerance = 10f;

        /// <summary>
        /// Snaps the walls of this object onto walls of the other objects (those listed and those
        /// on the surface) that run on the opposite side within a few pixels, back to back, and
        /// records the walls that now share a line. Without moveWalls the walls are only recorded.
        /// </summary>
        public void AlignWalls(List<FloorObject> objects, bool moveWalls)
        {
            try
            {
                List<FloorObject> others = new List<FloorObject>();
                if (objects != null) others.AddRange(objects);
                others.AddRange(SurfaceObjects);
                foreach (Wall wall in Walls)
                    AlignWall(wall, others, moveWalls);
                Points = null;
                UpdateDimensions(DragType.All);
                SetPixelArea();
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }

        /// <summary>The objects on the host surface (none without a host).</summary>
        protected IEnumerable<FloorObject> SurfaceObjects
        {
            get
            {
                if (ParentControl == null || ParentControl.FloorObjects == null) return Enumerable.Empty<FloorObject>();
                return ParentControl.FloorObjects;
            }
        }

        /// <summary>Snaps one wall onto the back-to-back walls of other objects (when asked) and records them as aligned.</summary>
        protected void AlignWall(Wall wall, IEnumerable<FloorObject> others, bool moveWall)
        {
            foreach (FloorObject other in others.Distinct())
            {
                if (other == null || other == this || other is DryingChamber) continue;
                foreach (Wall otherWall in other.Walls)
                {
                    if (!wall.IsValidWallToAlign(otherWall) || !wall.Overlaps(otherWall)) continue;
                    float distance = wall.DistanceToLine(otherWall);
                    if (Math.Abs(distance) > AlignTolerance) continue;
                    if (moveWall && Math.Abs(distance) > 0.01f)
                        wall.MoveAcross(distance);
                    wall.AddAlignedWall(otherWall);
                }
            }
        }

        /// <summary>
        /// Adds to the list every wall that shares a line with the wall (recorded, or found back
        /// to back among the objects on the surface), and theirs in turn.
        /// </summary>
        public void GetWallsAligned(Wall wall, List<Wall> walls)
        {
            AlignWall(wall, SurfaceObjects, false);
            foreach (Wall aligned in wall.AlignedWalls.ToList())
            {
                if (walls.Contains(aligned)) continue;
                walls.Add(aligned);
                if (aligned.ParentObject != null)
                    aligned.ParentObject.GetWallsAligned(aligned, walls);
            }
        }

        /// <summary>
        /// The wall of this object that the point lies on (within the snap distance), with the
        /// point moved onto the wall's line; null when it lies on none.
        /// </summary>
        public Wall IsPointAlignWithObjectWalls(ref PointF p)
        {
            Wall nearest = null;
            float best = AlignTolerance;
            foreach (Wall wall in Walls)
            {
                float d = Wall.DistanceToSegment(p, wall.Start.DrawingPoint, wall.End.DrawingPoint);
                if (d <= best)
                {
                    best = d;
                    nearest = wall;
                }
            }
            if (nearest != null)
                p = nearest.GetPoint(p);
            return nearest;
        }

        #endregion

        #region Dispose

        public virtual void Dispose()
        {
            try
            {
                foreach (Drag drag in AllDragControls)
                    if (drag.ParentControl == this) drag.Visible = false;
                foreach (Wall wall in Walls)
                    wall.Dispose();
                Walls.Clear();
                ChildObjects.Clear();
                _points = null;
                ParentControl = null;
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }

        #endregion
    }
}
