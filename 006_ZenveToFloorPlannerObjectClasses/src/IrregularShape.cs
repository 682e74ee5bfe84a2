#region Using directives

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.Linq;

using ZenveTo.DataLayer;
using ZenveTo.FloorPlanner.DataUtil;

#endregion

namespace ZenveTo.FloorPlanner.ObjectClasses
{
    /// <summary>
    /// A room (and the base of a drying chamber): an outline drawn wall by wall and closed, or a
    /// rectangle from the toolbox. Walls can be selected, split, straightened, offset with a
    /// square bracket and aligned with the walls of the neighbouring rooms.
    /// </summary>
    public class IrregularShape : RoomObject, IDimension
    {
        #region Variables

        private Dimension<string> _ceilingHeight;
        private PointF? _currentWallLastPoint;

        #endregion

        #region Constructors

        public IrregularShape(float zoomFactor)
        {
            ZoomFactor = zoomFactor;
            Closed = false;
            Font = new Font("Verdana", 8, FontStyle.Bold);
            BackgroundColor = Color.White;
            AreaType = string.Empty;
        }

        /// <summary>A closed rectangle at a corner (pixels) with a width and length written as feet.inches (12.3 is 12'3").</summary>
        public IrregularShape(int left, int top, float width, float length, string caption, float zoomFactor)
            : this(zoomFactor)
        {
            Text = caption;
            float widthPixels = new FloorObjectDimension(width.ToString(CultureInfo.InvariantCulture), zoomFactor).Pixel;
            float lengthPixels = new FloorObjectDimension(length.ToString(CultureInfo.InvariantCulture), zoomFactor).Pixel;
            CreateWalls(left, top, widthPixels, lengthPixels);
        }

        #endregion

        #region Properties

        [Browsable(false)]
        public override FloorObjectType ObjectType
        {
            get { return FloorObjectType.IrregularShape; }
        }

        [Browsable(false)]
        public override string MenuText
        {
            get { return string.IsNullOrEmpty(Text.Trim()) ? "Room" : Text.Trim(); }
        }

        [Browsable(false)]
        public string AreaType { get; set; }

        /// <summary>Height of the room, editable in feet and inches.</summary>
        public Dimension<string> CeilingHeight
        {
            get
            {
                if (_ceilingHeight == null)
                    _ceilingHeight = new Dimension<string>(this, string.Empty, "HEIGHT");
                _ceilingHeight.Initialize(Dimensions.AreaHeight.Feet, Dimensions.AreaHeight.Inch);
                return _ceilingHeight;
            }
        }

        [Browsable(false)]
        public Wall FirstWall
        {
            get { return Walls.Count > 0 ? Walls[0] : null; }
        }

        [Browsable(false)]
        public Wall LastWall
        {
            get { return Walls.Count > 0 ? Walls[Walls.Count - 1] : null; }
        }

        /// <summary>The corners of the inner faces of the walls.</summary>
        [Browsable(false)]
        public List<PointF> InnerWallPoints
        {
            get { return InnerPoints; }
        }

        #endregion

        #region IDimension Members

        /// <summary>An edit of the ceiling height is stored as the room's height and saved.</summary>
        public void OnDimensionChange<tagType>(Dimension<tagType> obj)
        {
            try
            {
                if (obj.Code == "HEIGHT")
                {
                    Dimensions.AreaHeight.TotalInches = obj.TotalInches;
                    foreach (Wall wall in Walls)
                        wall.Height.TotalInches = obj.TotalInches;
                    UpdateAndRefresh(true);
                }
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }

        #endregion

        #region Drawing a room wall by wall

        /// <summary>
        /// A click while the room is drawn: the first click starts a wall of no length, the next
        /// gives it its end, and each later click adds a wall from the last corner.
        /// </summary>
        public void AddWallPoint(PointF p)
        {
            try
            {
                if (Closed) return;
                if (Walls.Count == 0)
                {
                    Wall first = new Wall(new BFPoint(p.X, p.Y, ZoomFactor), new BFPoint(p.X, p.Y, ZoomFactor), WallSide.None, ZoomFactor);
                    AddWall(first);
                }
                else if (Walls.Count == 1 && LastWall.Width.Pixel < 0.5f)
                {
                    LastWall.End.X = p.X;
                    LastWall.End.Y = p.Y;
                    LastWall.ChangeWidth();
                    LastWall.Side = Wall.GetSide(LastWall.Start.DrawingPoint, LastWall.End.DrawingPoint);
                    Points = null;
                }
                else
                    AddWall(p);
                _currentWallLastPoint = null;
                UpdateDimensions(DragType.Drag);
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }

        /// <summary>Adds a wall from the last corner to a point.</summary>
        public void AddWall(PointF p)
        {
            if (Walls.Count == 0)
            {
                AddWallPoint(p);
                return;
            }
            BFPoint last = LastWall.End;
            if (Math.Abs(last.X - p.X) < 0.5f && Math.Abs(last.Y - p.Y) < 0.5f) return;
            Wall wall = new Wall(new BFPoint(last.X, last.Y, ZoomFactor), new BFPoint(p.X, p.Y, ZoomFactor), WallSide.None, ZoomFactor);
            wall.Side = Wall.GetSide(wall.Start.DrawingPoint, wall.End.DrawingPoint);
            AddWall(wall);
        }

        /// <summary>Where the mouse is while the room is drawn; the wall being drawn runs there.</summary>
        public void AddCurrentWallLastPoint(Point p)
        {
            _currentWallLastPoint = new PointF(p.X, p.Y);
        }

        /// <summary>While the room is drawn: removes the last wall.</summary>
        public void RemoveSelectedWall()
        {
            try
            {
                if (Closed || Walls.Count == 0) return;
                Wall wall = SelectedWall ?? LastWall;
                if (wall != LastWall) return;
                Walls.Remove(wall);
                if (LastWall != null) LastWall.End.AssociatedPoints.Remove(wall.Start);
                wall.Dispose();
                SelectedWall = null;
                Points = null;
                UpdateDimensions(DragType.Drag);
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }

        /// <summary>
        /// Closes the outline: walls of no length go, a last wall back to the first corner is
        /// added when asked (else the last corner is moved onto the first), the sides are set
        /// and the walls joined. False when fewer than three walls remain or the walls cross.
        /// </summary>
        public bool CompleteShape(bool isAddLastWall)
        {
            try
            {
                _currentWallLastPoint = null;
                if (Walls.Count == 0) return false;
                RemoveZeroLengthWalls();
                if (Walls.Count < 2) return false;
                BFPoint first = FirstWall.Start, last = LastWall.End;
                bool joined = Math.Abs(first.X - last.X) < 0.5f && Math.Abs(first.Y - last.Y) < 0.5f;
                if (!joined && (isAddLastWall || Walls.Count < 3))
                    AddWall(first.DrawingPoint);
                else
                {
                    last.X = first.X;
                    last.Y = first.Y;
                }
                if (Walls.Count < 3) return false;
                Closed = true;
                TempPoint = null;
                SetWallSides();
                CreateWalls();
                return ValidatePoints();
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
            return false;
        }

        private void RemoveZeroLengthWalls()
        {
            List<Wall> zero = Walls.FindAll(w => { w.ChangeWidth(); return w.Width.Pixel < 0.5f; });
            foreach (Wall wall in zero)
            {
                Walls.Remove(wall);
                wall.Dispose();
            }
            if (zero.Count > 0) ReassociateWalls();
        }

        /// <summary>Joins each wall's end to the next wall's start again (after walls were added or removed).</summary>
        public void AssociateWalls()
        {
            ReassociateWalls();
        }

        private void ReassociateWalls()
        {
            foreach (Wall wall in Walls)
            {
                wall.Start.AssociatedPoints.Clear();
                wall.End.AssociatedPoints.Clear();
            }
            CreateWalls();
        }

        /// <summary>Sets the thickness of every wall, in inches.</summary>
        public void SetWallThickness(int thicknessInInches)
        {
            foreach (Wall wall in Walls)
                wall.WallWidthInInches = thicknessInInches;
        }

        /// <summary>Drops walls of no length and walls that run back over the previous one.</summary>
        public void RemoveInvalidWalls()
        {
            try
            {
                bool removed = false;
                RemoveZeroLengthWalls();
                for (int i = 0; i < Walls.Count && Walls.Count > 3; i++)
                {
                    Wall wall = Walls[i], next = Walls[(i + 1) % Walls.Count];
                    if (IsReversal(wall, next))
                    {
                        // the two walls fold back on each other: keep one wall from the start of the first to the end of the second
                        next.Start.X = wall.Start.X;
                        next.Start.Y = wall.Start.Y;
                        Walls.Remove(wall);
                        wall.Dispose();
                        removed = true;
                        i = -1;
                    }
                }
                if (removed) ReassociateWalls();
                RemoveZeroLengthWalls();
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }

        private static bool IsReversal(Wall wall, Wall next)
        {
            float ax = wall.End.X - wall.Start.X, ay = wall.End.Y - wall.Start.Y;
            float bx = next.End.X - next.Start.X, by = next.End.Y - next.Start.Y;
            float cross = ax * by - ay * bx, dot = ax * bx + ay * by;
            return Math.Abs(cross) < 0.5f * Math.Max(1f, wall.Width.Pixel) && dot < 0;
        }

        /// <summary>
        /// Joins neighbouring walls that run in one straight line into one wall. With a database,
        /// the walls that went are deactivated there. True when any were joined.
        /// </summary>
        public bool RemoveStraightWalls(GenericDataFactory dbFactory)
        {
            List<Wall> removed = JoinStraightWalls();
            if (dbFactory != null)
            {
                foreach (Wall wall in removed.Where(w => !string.IsNullOrEmpty(w.UniqueId)))
                {
                    try
                    {
                        IDbCommand command = dbFactory.CreateCommand("Update FloorObjectWalls Set Active = 0 Where UniqueId = @UniqueId");
                        dbFactory.AddParameter(command, "@UniqueId", DbType.String, wall.UniqueId);
                        dbFactory.ExecuteNonQuery(command);
                    }
                    catch (Exception ex)
                    {
                        ex.LogThis();
                    }
                }
                if (removed.Count > 0) Save(false);
            }
            return removed.Count > 0;
        }

        /// <summary>Joins neighbouring walls that run in one straight line; saves the room when asked. True when any were joined.</summary>
        public bool RemoveStraightWalls(bool isSave)
        {
            bool changed = JoinStraightWalls().Count > 0;
            if (changed && isSave) Save(false);
            return changed;
        }

        private List<Wall> JoinStraightWalls()
        {
            List<Wall> removed = new List<Wall>();
            try
            {
                bool found = true;
                while (found && Walls.Count > 3)
                {
                    found = false;
                    int count = Closed ? Walls.Count : Walls.Count - 1;
                    for (int i = 0; i < count; i++)
                    {
                        Wall wall = Walls[i], next = Walls[(i + 1) % Walls.Count];
                        if (!IsStraightContinuation(wall, next)) continue;
                        // the next wall now starts where this one starts
                        next.Start.X = wall.Start.X;
                        next.Start.Y = wall.Start.Y;
                        next.WallWidthInInches = Math.Max(next.WallWidthInInches, wall.WallWidthInInches);
                        Walls.Remove(wall);
                        foreach (FloorObject child in ChildObjects)
                        {
                            AreaObjects area = child as AreaObjects;
                            if (area != null && area.ParentWall == wall) area.ParentWall = next;
                        }
                        removed.Add(wall);
                        found = true;
                        break;
                    }
                }
                if (removed.Count > 0)
                {
                    ReassociateWalls();
                    foreach (FloorObject child in ChildObjects)
                    {
                        AreaObjects area = child as AreaObjects;
                        if (area != null && area.ParentWall != null) area.ParentWallIndex = area.ParentWall.WallIndex;
                    }
                }
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
            return removed;
        }

        private static bool IsStraightContinuation(Wall wall, Wall next)
        {
            float ax = wall.End.X - wall.Start.X, ay = wall.End.Y - wall.Start.Y;
            float bx = next.End.X - next.Start.X, by = next.End.Y - next.Start.Y;
            float la = (float)Math.Sqrt(ax * ax + ay * ay), lb = (float)Math.Sqrt(bx * bx + by * by);
            if (la < 0.5f || lb < 0.5f) return true;
            float sin = (ax * by - ay * bx) / (la * lb), cos = (ax * bx + ay * by) / (la * lb);
            return Math.Abs(sin) < 0.01f && cos > 0;
        }

        /// <summary>Makes every wall straight (horizontal or vertical) from its external start.</summary>
        public void StraightAllWalls()
        {
            foreach (Wall wall in Walls)
                wall.MakeStraightToExternalStartPoint();
            Points = null;
        }

        /// <summary>Splits a wall in two at its middle.</summary>
        public void SplitWall(Wall wall)
        {
            try
            {
                int index = Walls.IndexOf(wall);
                if (index < 0) return;
                PointF c = wall.CenterPoint;
                BFPoint oldEnd = wall.End;
                Wall second = new Wall(new BFPoint(c.X, c.Y, ZoomFactor), new BFPoint(oldEnd.X, oldEnd.Y, ZoomFactor), wall.Side, ZoomFactor);
                second.WallWidthInInches = wall.WallWidthInInches;
                second.Height.TotalInches = wall.Height.TotalInches;
                oldEnd.X = c.X;
                oldEnd.Y = c.Y;
                Walls.Insert(index + 1, second);
                ReassociateWalls();
                SelectedWall = null;
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }

        /// <summary>Puts the doors, windows and openings back onto their walls after the walls moved.</summary>
        public void AdjustChildToParent()
        {
            foreach (FloorObject child in ChildObjects)
            {
                try
                {
                    AreaObjects area = child as AreaObjects;
                    if (area != null) area.AdjustToParent();
                }
                catch (Exception ex)
                {
                    ex.LogThis();
                }
            }
        }

        #endregion

        #region Square bracket (offset)

        /// <summary>
        /// Cuts the selected wall at a point and puts a connecting wall of no length there, so
        /// that the part between the cut and the given end of the wall can be pushed in or out.
        /// Returns that part.
        /// </summary>
        public Wall AddSqureBracket(BFPoint wallEndPoint, PointF centerPoint)
        {
            try
            {
                Wall wall = wallEndPoint.ParentWall;
                if (wall == null || wall.ParentObject != this) return null;
                int index = Walls.IndexOf(wall);
                PointF c = wall.GetPoint(centerPoint);
                BFPoint oldEnd = wall.End;
                Wall connector = new Wall(new BFPoint(c.X, c.Y, ZoomFactor), new BFPoint(c.X, c.Y, ZoomFactor), WallSide.None, ZoomFactor);
                Wall second = new Wall(new BFPoint(c.X, c.Y, ZoomFactor), new BFPoint(oldEnd.X, oldEnd.Y, ZoomFactor), wall.Side, ZoomFactor);
                connector.WallWidthInInches = second.WallWidthInInches = wall.WallWidthInInches;
                oldEnd.X = c.X;
                oldEnd.Y = c.Y;
                Walls.Insert(index + 1, connector);
                Walls.Insert(index + 2, second);
                ReassociateWalls();
                // the connector has no length yet, so no side; it gets one when the drag is done
                return wallEndPoint == wall.Start ? wall : second;
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
            return null;
        }

        /// <summary>Removes the square-bracket helper from the room, and the connecting walls of no length it left.</summary>
        public void RemoveSquareBracket()
        {
            ChildObjects.RemoveAll(c => c is SquareBracket);
            if (Closed && Walls.Exists(w => w.Width.Pixel < 0.5f))
            {
                RemoveZeroLengthWalls();
                RemoveStraightWalls(false);
            }
        }

        /// <summary>Puts the square-bracket helper on the middle third of a wall.</summary>
        private SquareBracket AddSquareBracketHelper(Wall wall)
        {
            try
            {
                ChildObjects.RemoveAll(c => c is SquareBracket);
                SquareBracket bracket = new SquareBracket(Walls.IndexOf(wall), ZoomFactor);
                bracket.ParentObject = this;
                bracket.ParentControl = ParentControl;
                PointF a = wall.ExternalStartPoint.DrawingPoint, b = wall.ExternalEndPoint.DrawingPoint;
                bracket.CreateWalls(a.X + (b.X - a.X) / 3, a.Y + (b.Y - a.Y) / 3, a.X + 2 * (b.X - a.X) / 3, a.Y + 2 * (b.Y - a.Y) / 3);
                ChildObjects.Add(bracket);
                return bracket;
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
            return null;
        }

        #endregion

        #region Selection

        [Browsable(false)]
        public override bool Selected
        {
            get { return base.Selected; }
            set
            {
                if (!value) SelectedWall = null;
                base.Selected = value;
            }
        }

        /// <summary>
        /// Hit test: a door, window or other child on the point is selected first (when asked),
        /// then a wall, then the floor inside. A wall is selected in the object, which stays the
        /// selected object (its menu offers the wall's entries, Split among them); a wall of a
        /// room (when children are asked for) also gets the square-bracket helper, which takes the
        /// handles but is not the selected child.
        /// </summary>
        public bool Select(Point p, bool selectChildObjects)
        {
            try
            {
                PointF point = new PointF(p.X, p.Y);
                SelectedChildObject = null;
                SelectedWall = null;
                if (selectChildObjects)
                {
                    foreach (FloorObject child in ChildObjects)
                    {
                        if (child.Select(point))
                        {
                            SelectedChildObject = child;
                            return true;
                        }
                    }
                }
                Wall wall = Walls.FirstOrDefault(w => w.Select(point));
                if (wall != null)
                {
                    SelectedWall = wall;
                    Selected = true;
                    SquareBracket bracket = selectChildObjects && Closed && !Locked && !(this is DryingChamber) ? AddSquareBracketHelper(wall) : null;
                    // the helper's handles live on the host surface
                    if (bracket != null && ParentControl != null) bracket.Selected = true;
                    return true;
                }
                if (Closed && IsPointInsideTheArea(point))
                {
                    Selected = true;
                    return true;
                }
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
            return false;
        }

        /// <summary>With a wall selected, the move handle moves that wall (and the corners joined to it) across.</summary>
        public override void AddDragControl()
        {
            if (SelectedWall == null)
            {
                base.AddDragControl();
                return;
            }
            Drag drag = DragControl;
            if (drag == null) return;
            drag.ParentControl = this;
            drag.Points = null;
            drag.DragDirection = SelectedWall.Direction == Direction.Horizontal ? Direction.Vertical : Direction.Horizontal;
            AddWallPointsToDragControl(SelectedWall, drag);
        }

        /// <summary>With a wall selected, only the move handle shows, on the middle of the wall.</summary>
        public override void SetControls()
        {
            if (SelectedWall == null)
            {
                base.SetControls();
                return;
            }
            Drag drag = DragControl;
            if (drag == null || Locked) return;
            PointF c = SelectedWall.CenterPoint;
            drag.Left = Convert.ToInt32(c.X - drag.Width / 2f);
            drag.Top = Convert.ToInt32(c.Y - drag.Height / 2f);
            drag.Visible = true;
            foreach (Drag resize in new[] { ResizeLeftControl, ResizeTopControl, ResizeRightControl, ResizeBottomControl })
                if (resize != null) resize.Visible = false;
        }

        /// <summary>The moved corners must keep the outline valid; then the walls get their sides again and the children go back onto their walls.</summary>
        internal override bool OnDragComplete(DragType dragType)
        {
            bool valid = ValidatePoints();
            if (valid)
            {
                if (Closed) SetWallSides();
                AdjustChildToParent();
            }
            return valid;
        }

        #endregion

        #region Alignment

        /// <summary>Aligns every wall with the walls of the other objects on the surface.</summary>
        public void AlignWithOtherObjects()
        {
            foreach (Wall wall in Walls.ToList())
                AlignWithOtherObjects(wall, false);
        }

        /// <summary>
        /// Snaps one wall onto a parallel wall of another object on the surface that lies within
        /// a few pixels, back to back, and records the two as aligned. A wall that was only moved
        /// along with its neighbour (isAssociatedWall) is recorded but not moved.
        /// </summary>
        public void AlignWithOtherObjects(Wall wall, bool isAssociatedWall)
        {
            try
            {
                if (wall == null) return;
                AlignWall(wall, SurfaceObjects, !isAssociatedWall);
                Points = null;
                UpdateDimensions(DragType.All);
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }

        #endregion

        #region Drawing

        /// <summary>Draws the room in its floor colour, with its name.</summary>
        public override void Draw(Graphics gr)
        {
            Draw(gr, BackgroundColor);
            if (Closed) DrawText(gr);
            foreach (SquareBracket bracket in ChildObjects.OfType<SquareBracket>())
                bracket.Draw(gr);
        }

        /// <summary>Draws the room with a floor colour: floor, wall bands and faces, and while it is drawn the wall being drawn.</summary>
        public virtual void Draw(Graphics gr, Color backColor)
        {
            try
            {
                if (Walls.Count == 0) return;
                if (Closed)
                {
                    FillWalls(gr, backColor);
                    FillWalls(gr);
                    DrawWalls(gr);
                    if (Selected) DrawObjectLines(gr);
                    if (SelectedWall != null)
                        SelectedWall.DrawWall(gr, FloorPlannerCommonUtil.SelectedColor);
                    if (DisplayAngles) DrawAngles(gr);
                }
                else
                {
                    foreach (Wall wall in Walls)
                    {
                        wall.DrawLine(gr);
                        wall.WriteWidth(gr, false);
                    }
                    if (_currentWallLastPoint.HasValue)
                        using (Pen pen = new Pen(Color.Red))
                            gr.DrawLine(pen, LastWall.End.DrawingPoint, _currentWallLastPoint.Value);
                }
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }

        /// <summary>Writes the inside angle at every corner.</summary>
        private void DrawAngles(Graphics gr)
        {
            for (int i = 0; i < Walls.Count; i++)
            {
                Wall wall = Walls[i], previous = Walls[(i + Walls.Count - 1) % Walls.Count];
                double a1 = Math.Atan2(previous.Start.Y - wall.Start.Y, previous.Start.X - wall.Start.X);
                double a2 = Math.Atan2(wall.End.Y - wall.Start.Y, wall.End.X - wall.Start.X);
                double angle = Math.Abs((a1 - a2) * 180 / Math.PI) % 360;
                if (angle > 180) angle = 360 - angle;
                gr.DrawString(Math.Round(angle).ToString(CultureInfo.InvariantCulture) + "°", FloorPlannerCommonUtil.DefaultFont,
                    Brushes.DarkGreen, wall.InnerLine.Start.DrawingPoint);
            }
        }

        #endregion

        #region Area and copy

        /// <summary>The floor area inside the walls, in square feet.</summary>
        public override void SetPixelArea()
        {
            try
            {
                if (!Closed || Walls.Count < 3) { Area.Dimension = 0; return; }
                List<PointF> inner = InnerPoints;
                float inchesPerPixel = 100f / ZoomFactor;
                Area.Dimension = GetArea(inner) * inchesPerPixel * inchesPerPixel / 144f;
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }

        public override FloorObject Clone(FloorObject parentObject)
        {
            try
            {
                IrregularShape clone = (IrregularShape)Activator.CreateInstance(GetType(), ZoomFactor);
                foreach (Wall wall in Walls)
                    clone.AddPoint(wall.Start.DrawingPoint);
                if (Closed) clone.CompleteShape(true);
                clone.AreaType = AreaType;
                CloneRoomProperties(clone);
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
