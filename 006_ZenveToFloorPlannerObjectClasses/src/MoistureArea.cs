/*
 * Models one surface of a moisture map (floor, ceiling or a numbered wall) as a polygon that holds
 * a lazily loaded set of moisture reading points. The sign of the area index picks the surface and
 * its label. A wall-backed area is built from four corner points of one wall, and only
 * positive-index, draggable areas get a drag handle centred on their outer wall. Points are added,
 * located, selected and removed through a hit test that also sets CurrentMoisturePoint, which
 * DrawPoints reads to highlight the chosen point. Point colours come from the parent control's
 * exception type for each point id and are cached until the point set is recreated.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using ZenveTo.FloorPlanner.DataUtil;
using System.ComponentModel;
using System.Collections;
using ZenveTo.RuleEngine;
using ZenveTo.DataLayer;

namespace ZenveTo.FloorPlanner.ObjectClasses
{
    /// <summary>
    /// A surface whose outline is drawn from its own points and walls, with moisture points and
    /// optional child objects painted and dragged on top of it.
    /// </summary>
    public class MoistureArea : FloorObject
    {
        /// <summary>
        /// Its sign selects the surface reported by Type: zero is the floor, negative is the
        /// ceiling and positive is a wall.
        /// </summary>
        private int _areaIndex;
        /// <summary>
        /// Set by IsExistingMoisturePoint, AddMoisturePoint and SetMoisturePoint(string), and read
        /// by DrawPoints to decide which point gets the selection and move markers.
        /// </summary>
        private MoistureMappingPoint _currentMoisturePoint;
        /// <summary>
        /// Null until the MoisturePoints getter first runs; Dispose nulls it again, so a later read
        /// builds a fresh collection.
        /// </summary>
        private MoistureMappingPoints _moisturePoints;
        private GenericDataFactory _dbfactory;
        /// <summary>
        /// Colour per point id, filled by GetPointColor and cleared whenever the point collection
        /// is recreated so colours are looked up again.
        /// </summary>
        private SortedList<string, Color> _pointColors;
        /// <summary>
        /// Built on the first read of Rules with whatever DbFactory holds at that moment; later
        /// changes to DbFactory do not reach it.
        /// </summary>
        private MitigationExceptionUtil _mutil;
        /// <summary>
        /// Created once by PointTextFont and shared by every point drawn; Dispose releases it.
        /// </summary>
        private Font _pointTextFont;

        /// <summary>
        /// Cleanup runs in a fixed order: children, then the points' table, then the cached font.
        /// The outer finally makes base.Dispose run even when an earlier step throws.
        /// </summary>
        public override void Dispose()
        {
            try
            {
                
                ChildObject.Dispose(Childs);
                // The inner try lets _moisturePoints be cleared, and the rest of the cleanup
                // continue, even when disposing the table fails.
                try
                {
                    MoisturePoints.Table.Dispose();
                    MoisturePoints.Table = null;
                }
                catch (System.Exception ex)
                {
                    ex.LogThis();
                }
                finally
                {
                    _moisturePoints = null;
                }
                    
                _currentMoisturePoint = null;
                _dbfactory = null;
                if (_pointTextFont != null)
                {
                    _pointTextFont.Dispose();
                    _pointTextFont = null;
                }
            }
            catch (System.Exception ex)
            {
                ex.LogThis();
            }
            finally
            {
                base.Dispose();
            }
        }

        private SortedList<string, Color> PointColors
        {
            get
            {
                if (_pointColors == null)
                    _pointColors = new SortedList<string, Color>();
                return _pointColors;
            }
        }

        public GenericDataFactory DbFactory
        {
            get { return _dbfactory; }
            set { _dbfactory = value; }
        }

        /// <summary>
        /// Set DbFactory before the first read, because the rule helper keeps the factory it
        /// received when it was created.
        /// </summary>
        public MitigationExceptionUtil Rules
        {
            get
            {
                _mutil = _mutil ?? new MitigationExceptionUtil(DbFactory);
                return _mutil;
            }
        }

        /// <summary>
        /// Index 0 makes this area the floor.
        /// </summary>
        public MoistureArea(float zoomFactor) : this(0, zoomFactor) { }

        private bool _isDragable = true;

        private string _lossId = string.Empty;

        /// <summary>
        /// ZoomFactor is set before AreaIndex, and the AreaIndex setter at once relabels the area
        /// from the new index.
        /// </summary>
        public MoistureArea(int areaIndex, float zoomFactor)
        {
            this.ZoomFactor = zoomFactor;
            this.AreaIndex = areaIndex;
        }

        /// <summary>
        /// The chained constructor has already set the zoom and index, so Create adds wall points
        /// at the right scale.
        /// </summary>
        public MoistureArea(int areaIndex, Wall w, float zoomFactor)
            : this(areaIndex, zoomFactor)
        {
            this.ZoomFactor = zoomFactor;
            Create(w);
        }

        /// <summary>
        /// IsUseInnerWallPoints has to be assigned before Create, which reads it to choose inner or
        /// outer wall points.
        /// </summary>
        public MoistureArea(int areaIndex, Wall w, float zoomFactor, bool isUseInnerWallPoints)
            : this(areaIndex, zoomFactor)
        {
            this.IsUseInnerWallPoints = isUseInnerWallPoints;
            Create(w);
        }

        public MoistureMappingPoint CurrentMoisturePoint
        {
            get { return _currentMoisturePoint; }
            set { _currentMoisturePoint = value; }
        }

        public MoistureMappingPoints MoisturePoints
        {
            // On first access the collection is built from UniqueId, the area index as text, the
            // zoom and DbFactory, so all of these must already be set. The current point is
            // dropped, the non-draggable state is pushed to the parent, and the colour cache is
            // emptied so it cannot hold colours for stale ids.
            get
            {
                if (_moisturePoints == null)
                {
                    this.CurrentMoisturePoint = null;
                    _moisturePoints = new MoistureMappingPoints(this.UniqueId, this.AreaIndex.ToString(), this.ZoomFactor,this.DbFactory);
                    SetParentDragable();
                    this.PointColors.Clear();
                }
                return _moisturePoints;
            }
            set { _moisturePoints = value; }
        }

        /// <summary>
        /// Only a false value is pushed to the parent control; a draggable area never changes it.
        /// When the parent is not a moisture mapping control, MoistureControl yields null and the
        /// resulting exception is logged.
        /// </summary>
        public void SetParentDragable()
        {
            try
            {
                if (!this.IsDragable)
                    this.MoistureControl.IsDragable = this.IsDragable;

            }
            catch (System.Exception ex)
            {
                ex.LogThis();
            }
        }

        public override FloorObjectType ObjectType
        {
            get { return FloorObjectType.MoistureArea; }
        }

        public bool IsDragable
        {
            get { return _isDragable; }
            set { _isDragable = value; }
        }

        public int AreaIndex
        {
            get { return _areaIndex; }
            // Type reads the value just stored, so the label follows it: 3 gives "Wall3", -1 gives
            // "Ceiling" and 0 gives "Floor".
            set 
            {
                _areaIndex = value;
                
                if (this.Type.Equals("F"))
                    this.Text = "Floor";
                else if (this.Type.Equals("C"))
                    this.Text = "Ceiling";
                else
                    this.Text = "Wall" + value.ToString();
            }
        }

        /// <summary>
        /// Derived only from the sign of AreaIndex.
        /// </summary>
        public string Type
        {
            get
            {
                if (this.AreaIndex > 0)
                    return "W";
                else if (this.AreaIndex < 0)
                    return "C";
                else
                    return "F";
            }
        }

        private bool IsUseInnerWallPoints { get; set; }

        /// <summary>
        /// Fills the polygon with BackgroundColor and outlines it blue when selected and black
        /// otherwise. Children are drawn outside the try, so they still appear if drawing the
        /// polygon throws.
        /// </summary>
        public override void Draw(Graphics gr)
        {
            try
            {
                PointF[] pts = this.PointArray;
                Color c = Color.LightBlue;
                if (AreaIndex.Equals(0))
                    c = Color.Silver;
                using (SolidBrush fillBrush = new SolidBrush(this.BackgroundColor))
                    gr.FillPolygon(fillBrush, pts);
                if (Selected)
                    gr.DrawPolygon(Pens.Blue, pts);
                else
                    gr.DrawPolygon(Pens.Black, pts);
            }
            catch (System.Exception ex)
            {
                ex.LogThis();
            }
            DrawChilds(gr);
        }

        [Browsable(false)]
        public bool IsValidWalls
        {
            // True only when there is at least one wall and every wall has a positive width.
            get
            {
                if (this.Walls.Count.Equals(0)) return false;

                foreach (Wall w in this.Walls)
                    if (w.Width.Dimension <= 0)
                        return false;

                return true;
            }
        }

        [Browsable(false)]
        public bool IsZeroLengthWalls
        {
            // True when there are no walls or every width is zero or less. It is not the negation
            // of IsValidWalls: widths 5 and 0 make both properties false.
            get
            {
                if (this.Walls.Count.Equals(0)) return true;

                foreach (Wall w in this.Walls)
                    if (w.Width.Dimension > 0)
                        return false;

                return true;
            }
        }

        public override void DrawText(Graphics gr)
        {
            // The outer finally draws the moisture points even when placing the label fails.
            try
            {
                try
                {
                    // Bounds come from the current lattice's points when one exists, and otherwise
                    // from the area's own points.
                    if (this.CurrentLattice != null)
                        CalculateMinAndMaxPoints(this.CurrentLattice.Points);
                    else
                        CalculateMinAndMaxPoints(this.Points);

                    // Centre of the bounding box; for example, a minimum of (10,20) and a maximum
                    // of (110,60) give (60,40), and a 40×12 label is then drawn at (40,34).
                    PointF centerPoint = new PointF((this.MinimumPoint.X + this.MaximumPoint.X) / 2, (this.MinimumPoint.Y + this.MaximumPoint.Y) / 2);
                    using (Font f = new Font("Verdana", 8, FontStyle.Bold))
                    {
                        SizeF sz = gr.MeasureString(this.Text, f);
                        float x = centerPoint.X - (sz.Width / 2);
                        float y = centerPoint.Y - (sz.Height / 2);
                        // The label is skipped when its top-left corner would be at or beyond the
                        // left or top edge.
                        if (x > 0 && y > 0)
                            gr.DrawString(this.Text, f, Brushes.Black, x, y);
                    }
                }
                catch (System.Exception ex)
                {
                    ex.LogThis();
                }
            }
            finally
            {
                DrawPoints(gr);    
            }
        }

        private Font PointTextFont
        {
            get
            {
                if (_pointTextFont == null)
                    _pointTextFont = new Font("Calibri", 10, FontStyle.Bold);
                return _pointTextFont;
            }
        }

        /// <summary>
        /// Paints each point's text at its stored location in layers: selection highlight, move
        /// marker, coloured box, white text, and a red X after the text when the point is removed.
        /// </summary>
        public void DrawPoints(Graphics gr)
        {
            try
            {
                int count = this.MoisturePoints.Count;

                for (int i = 0; i < count; i++)
                {
                    MoistureMappingPoint p = this.MoisturePoints[i];
                    PointF textP = p.MoisturePoint;

                    // A point still at (0,0) is treated as having no location and is not drawn.
                    if (textP == default(PointF)) continue;

                    Color c = GetPointColor(p.UniqueId);

                    SizeF sz = gr.MeasureString(p.PointText, PointTextFont);
                    // Two lime rectangles offset by a few pixels frame the coloured box, but only
                    // for the current point while it is selected.
                    if (CurrentMoisturePoint != null && CurrentMoisturePoint.UniqueId.Equals(p.UniqueId) && CurrentMoisturePoint.IsSelected)
                    {
                        using (Brush selBrush = GetSelectionBrush())
                        {
                            gr.FillRectangle(selBrush, textP.X - 4,  textP.Y - 2, sz.Width + 5, sz.Height + 5);
                            gr.FillRectangle(selBrush, textP.X - 2, textP.Y, sz.Width + 5, sz.Height + 3);
                        }
                    }

                    // A translucent red X (alpha 100) sits 15 pixels to the left of the current
                    // point while it is being moved.
                    if (CurrentMoisturePoint != null && CurrentMoisturePoint.UniqueId.Equals(p.UniqueId) && CurrentMoisturePoint.IsMoveSelected)
                    {
                        using (SolidBrush moveBrush = new SolidBrush(Color.FromArgb(100, Color.Red)))
                            gr.DrawString("X", PointTextFont, moveBrush, textP.X - 15, textP.Y);
                    }

                    using (SolidBrush pointBrush = new SolidBrush(c))
                        gr.FillRectangle(pointBrush, textP.X - 2, textP.Y, sz.Width + 2, sz.Height);
                    gr.DrawString(p.PointText, PointTextFont, Brushes.White, textP.X, textP.Y);
                    if (p.Removed)
                    {
                        // The removal X starts where the measured text ends.
                        textP.X += sz.Width;
                        gr.DrawString("X", PointTextFont, Brushes.Red, textP.X, textP.Y);
                    }
                            
                }
            }
            catch (System.Exception ex)
            {
                ex.LogThis();
            }
        }

        /// <summary>
        /// Returns a new brush that the caller owns; DrawPoints disposes it through using.
        /// </summary>
        private Brush GetSelectionBrush()
        {
            Color c = Color.Lime;
            SolidBrush b = new SolidBrush(c);
            return b;
        }

        /// <summary>
        /// A cached colour is returned first. Otherwise the parent control's exception type is
        /// mapped to red, orange, dark blue or dark green, and any other value keeps dark grey;
        /// whichever colour results is cached. If the lookup throws, dark grey is returned without
        /// caching, so the next paint asks again.
        /// </summary>
        private Color GetPointColor(string pointId)
        {
            Color c = Color.DarkGray;

            try
            {
                if (PointColors.ContainsKey(pointId))
                    return PointColors[pointId];

                MoistureMappingExceptionType mType = this.MoistureControl.GetExceptionType(pointId);

                switch (mType)
                {
                    case MoistureMappingExceptionType.MainExceptionMatched:
                        c = Color.Red;
                        break;
                    case MoistureMappingExceptionType.SubExceptionMatched:
                        c = Color.Orange;
                        break;
                    case MoistureMappingExceptionType.Other:
                        c = Color.DarkBlue;
                        break;
                    case MoistureMappingExceptionType.NotApplicable:
                        c = Color.DarkGreen;
                        break;
                }
                PointColors.Add(pointId,c);
            }
            catch (System.Exception)
            {
                
            }
            return c;
        }

        public override void SetControls()
        {
            // Only walls (positive index) that are draggable get a drag handle.
            if (AreaIndex > 0 && IsDragable)
                SetDragControl();
        }

        public override void AssociateResizableControls()
        {
            if (AreaIndex > 0 && IsDragable)
                AddDragControl();
        }

        /// <summary>
        /// A null parent gives null, and a parent that is not a moisture mapping control fails the
        /// cast, which is also turned into null.
        /// </summary>
        private IMoistureMappingControl MoistureControl
        {
            get
            {
                try
                {
                    return (IMoistureMappingControl)this.ParentControl;
                }
                catch
                {
                    return null; ;
                }
            }
        }

        /// <summary>
        /// Null when there is no moisture mapping parent, because reading the member of a null
        /// control throws and is caught.
        /// </summary>
        private List<MoistureArea> MoistureAreas
        {
            get
            {
                try
                {
                    return this.MoistureControl.MoistureAreas;
                }
                catch
                {
                    return null; ;
                }
            }
        }

        /// <summary>
        /// The handle controls four points: both ends of the outer wall and the first associated
        /// point of each end. An end without associated points throws, which is logged.
        /// </summary>
        public override void AddDragControl()
        {
            try
            {
                if (AreaIndex > 0 && IsDragable)
                {
                    DragControl.ParentControl = this;
                    DragControl.Points = null;
                    DragControl.DragDirection = Direction.Both;
                    DragControl.Points.Add(ExternalWall.Start);
                    DragControl.Points.Add(ExternalWall.End);
                    DragControl.Points.Add(ExternalWall.Start.AssociatedPoints[0]);
                    DragControl.Points.Add(ExternalWall.End.AssociatedPoints[0]);
                }
            }
            catch (System.Exception ex)
            {
                ex.LogThis();
            }
        }

        /// <summary>
        /// The area height is taken in pixels. Corners are added as the wall's two offset points,
        /// then the wall end, then the wall start, before Complete(false) finishes the shape.
        /// </summary>
        private void Create(Wall wall)
        {
            try
            {
                float areaHeight = Convert.ToSingle(wall.ParentObject.Dimensions.AreaHeight.Pixel);
                BFPoint[] bfPoints = null;
                if (IsUseInnerWallPoints)
                    bfPoints = wall.GetInnerWallPoints(areaHeight);
                else
                    bfPoints = wall.GetOuterWallPoints(areaHeight);

                AddPoint(bfPoints[0].DrawingPoint);
                AddPoint(bfPoints[1].DrawingPoint);
                AddPoint(wall.End.DrawingPoint);
                AddPoint(wall.Start.DrawingPoint);
                Complete(false);
            }
            catch (System.Exception ex)
            {
                ex.LogThis();
            }
        }

        /// <summary>
        /// Refreshes the start and end points of every wall after the area moves.
        /// </summary>
        public override void ChangePosition()
        {
            try
            {
                foreach (Wall wall in Walls)
                {
                    wall.Start.Update();
                    wall.End.Update();
                }
            }
            catch (System.Exception ex)
            {
                ex.LogThis();
            }
        }

        /// <summary>
        /// The first wall; throws when the area has no walls.
        /// </summary>
        public Wall ExternalWall
        {
            get
            {
                return Walls[0];
            }
        }

        /// <summary>
        /// The last wall; it is the same as ExternalWall when there is only one wall.
        /// </summary>
        public Wall InternalWall
        {
            get
            {
                return Walls[Walls.Count - 1];
            }
        }

        /// <summary>
        /// Centres the handle on the outer wall's midpoint. For example, ends at (100,50) and
        /// (300,50) with a 20×20 handle give left 190 and top 40.
        /// </summary>
        protected override void SetDragControl()
        {
            try
            {
                if (Selected && IsDragable && AreaIndex > 0)
                {
                    DragControl.Visible = true;
                    DragControl.Left = Convert.ToInt32((ExternalWall.Start.X + ExternalWall.End.X) / 2 - (DragControl.Width / 2));
                    DragControl.Top = Convert.ToInt32((ExternalWall.Start.Y + ExternalWall.End.Y) / 2 - (DragControl.Height / 2));
                }
            }
            catch (System.Exception ex)
            {
                ex.LogThis();
            }
        }

        /// <summary>
        /// Rejects a drag that leaves the bounds more than 10 pixels beyond the parent on any side.
        /// For example, with a parent 800 wide, a maximum X of 811 is refused. If the check throws,
        /// the drag is accepted.
        /// </summary>
        internal override bool OnDragComplete(DragType dragType)
        {
            try
            {
                CalculateMinAndMaxPoints(this.Points);
                if (MinimumPoint.X < -10 || MinimumPoint.Y < -10)
                    return false;

                else if (MaximumPoint.X > this.ParentControl.Width + 10 || MaximumPoint.Y > this.ParentControl.Height + 10)
                    return false;

            }
            catch (System.Exception ex)
            {
                ex.LogThis();
            }

            return true;
        }

        /// <summary>
        /// Recomputes the bounding box that selection and drag checks rely on.
        /// </summary>
        public override void SetSelectedProperties()
        {
            try
            {
                CalculateMinAndMaxPoints(this.Points);
            }
            catch (System.Exception ex)
            {
                ex.LogThis();
            }
        }

        /// <summary>
        /// Moves and saves mPoint only when p does not hit an existing point. The hit test also
        /// replaces CurrentMoisturePoint, even when mPoint is null.
        /// </summary>
        public void SetMoisturePoint(MoistureMappingPoint mPoint, Point p)
        {
            try
            {
                if (!IsExistingMoisturePoint(p))
                {
                    if (mPoint != null)
                    {
                        FloorObjectDimension fObj = new FloorObjectDimension(this.ZoomFactor);
                        fObj.Pixel = p.X;

                        mPoint.X = fObj.Dimension;
                        fObj.Pixel = p.Y;
                        mPoint.Y = fObj.Dimension;

                        mPoint.Save();
                    }
                }
            }
            catch (System.Exception ex)
            {
                ex.LogThis();
            }
        }

        /// <summary>
        /// When p hits an existing point, null is returned and that point is left as
        /// CurrentMoisturePoint. Otherwise a new point is located at p, saved, marked as existing
        /// and made current, and the drag handle is hidden. Any exception also yields null.
        /// </summary>
        public MoistureMappingPoint AddMoisturePoint(Point p)
        {
            try
            {
                if (!IsExistingMoisturePoint(p))
                {
                    MoistureMappingPoint mPoint = this.MoisturePoints.NewMoisturePoint;
                    SetPointLocation(mPoint, p);
                    
                    mPoint.Save();
                    mPoint.IsExists = true;
                    this.CurrentMoisturePoint = mPoint;
                    SetParentDragable();
                    this.DragControl.Visible = false;
                    return mPoint;
                }
            }
            catch (System.Exception ex)
            {
                ex.LogThis();
            }

            return null;
        }

        /// <summary>
        /// Same as the other overload, except that the loss id is stamped on the new point before
        /// its first save.
        /// </summary>
        public MoistureMappingPoint AddMoisturePoint(Point p, string lossid)
        {
            try
            {
                if (!IsExistingMoisturePoint(p))
                {
                    MoistureMappingPoint mPoint = this.MoisturePoints.NewMoisturePoint;
                    mPoint.LossID = lossid;
                    SetPointLocation(mPoint, p);

                    mPoint.Save();
                    mPoint.IsExists = true;
                    this.CurrentMoisturePoint = mPoint;
                    SetParentDragable();
                    this.DragControl.Visible = false;
                    return mPoint;
                }
            }
            catch (System.Exception ex)
            {
                ex.LogThis();
            }

            return null;
        }

        /// <summary>
        /// Converts pixel coordinates to dimension units at the current zoom through
        /// FloorObjectDimension; the point is not saved here.
        /// </summary>
        public void SetPointLocation(MoistureMappingPoint pt,Point p)
        {
            FloorObjectDimension fObj = new FloorObjectDimension(this.ZoomFactor);
            fObj.Pixel = p.X;

            pt.X = fObj.Dimension;
            fObj.Pixel = p.Y;
            pt.Y = fObj.Dimension;
        }

        /// <summary>
        /// Clears the current point and makes the first point whose hit area contains p current;
        /// the result says whether one was found. If the loop throws, the result reflects only the
        /// points checked before the failure.
        /// </summary>
        public bool IsExistingMoisturePoint(Point p)
        {
            try
            {
                this.CurrentMoisturePoint = null;
                int count = this.MoisturePoints.Count;

                for (int i = 0; i < count; i++)
                {
                    MoistureMappingPoint mPoint = this.MoisturePoints[i];
                    if (mPoint.IsPointInsideThisPoint(p))
                    {
                        CurrentMoisturePoint = mPoint;
                        break;
                    }
                }
            }
            catch (System.Exception ex)
            {
                ex.LogThis();
            }

            return CurrentMoisturePoint != null;
        }

        /// <summary>
        /// Deactivates and saves the point, drops its row from the table, then closes the numbering
        /// gap. Removing point 2 from 1 to 4 relabels 3 as "2" and 4 as "3". Renumbering is skipped
        /// when the removed value is zero or less. Returns true for any non-null point, even if row
        /// removal or renumbering failed.
        /// </summary>
        public bool RemoveMoisturePoint(MoistureMappingPoint point)
        {
            if (point != null)
            {
                int pt = point.PointValue;
                point.Active = false;
                point.Save();
                try
                {
                    MoisturePoints.Table.Rows.Remove(point.Row);
                }
                catch (System.Exception ex)
                {
                    ex.LogThis();
                }

                try
                {
                    for (int i = 0; i < MoisturePoints.Count; i++)
                    {
                        if (pt > 0 && MoisturePoints[i].PointValue > 0)
                        {
                            if (MoisturePoints[i].PointValue > pt)
                            {
                                MoisturePoints[i].PointText =
                                    Convert.ToString(MoisturePoints[i].PointValue - 1);
                                MoisturePoints[i].Save();
                            }
                        }
                    }
                }
                catch (System.Exception ex)
                {
                    ex.LogThis();
                }
                return true;
            }
            else return false;
        }

        /// <summary>
        /// Same row removal and renumbering as RemoveMoisturePoint, but it uses the point's own
        /// Remove and leaves CurrentMoisturePoint pointing at the removed point.
        /// </summary>
        public void RemoveCurrentMoisturePoint()
        {
            try
            {
                if (CurrentMoisturePoint != null)
                {
                    int pt = CurrentMoisturePoint.PointValue;
                    CurrentMoisturePoint.Remove();
                    try
                    {
                        MoisturePoints.Table.Rows.Remove(CurrentMoisturePoint.Row);
                    }
                    catch (System.Exception ex)
                    {
                        ex.LogThis();
                    }

                    try
                    {
                        for (int i = 0; i < MoisturePoints.Count; i++)
                        {
                            if (pt > 0 && MoisturePoints[i].PointValue > 0)
                            {
                                if (MoisturePoints[i].PointValue > pt)
                                {
                                    MoisturePoints[i].PointText =
                                        Convert.ToString(MoisturePoints[i].PointValue - 1);
                                    MoisturePoints[i].Save();
                                }
                            }
                        }
                    }
                    catch (System.Exception ex)
                    {
                        ex.LogThis();
                    }
                }
            }
            catch (System.Exception ex)
            {
                ex.LogThis();
            }
        }

        /// <summary>
        /// Reaches the point collection only when ZoomFactor is set while the points are loaded.
        /// </summary>
        public bool IsInDrawingMode { get; set; }

        public override float ZoomFactor
        {
            get { return base.ZoomFactor; }
            set
            {
                base.ZoomFactor = value;
                // Reading the field instead of the property keeps a zoom change from creating the
                // collection. This matters in the constructors, where ZoomFactor is set before
                // AreaIndex.
                if (this._moisturePoints != null)
                {
                    this.MoisturePoints.IsInDrawingMode = this.IsInDrawingMode;
                    this.MoisturePoints.ZoomFactor = value;
                }

                try
                {
                    if (Childs != null)
                    {
                        foreach (ChildObject c in Childs)
                            c.ZoomFactor = value;
                    }
                }
                catch (System.Exception ex)
                {
                    ex.LogThis();
                }
            }
        }

        /// <summary>
        /// Writes the base field directly. Selecting attaches the drag handle before Select runs;
        /// clearing calls DeSelect.
        /// </summary>
        public override bool Selected
        {
            get { return base.Selected; }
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

        /// <summary>
        /// Applies the shoelace formula to the wall start points in dimension units. For the square
        /// (0,0), (4,0), (4,3), (0,3), the sums are 24 and 0, so the area is 12. Abs makes the
        /// result independent of winding direction, and with no walls the area becomes 0.
        /// </summary>
        public override void SetPixelArea()
        {
            try
            {
                float polygonArea = 0;
                float area1 = 0;
                float area2 = 0;
                BFPoint[] bfp = new BFPoint[Walls.Count];
                for (int i = 0; i < Walls.Count; i++)
                {
                    Wall w = Walls[i];
                    bfp[i] = w.Start;
                }
                for (int i = 0; i < bfp.Length; i++)
                {
                    BFPoint p = bfp[i];
                    BFPoint pNext = bfp[(i + 1) % bfp.Length];
                    area1 += p.XDimension.Dimension * pNext.YDimension.Dimension;
                    area2 += pNext.XDimension.Dimension * p.YDimension.Dimension;
                }
                polygonArea = Math.Abs(area1 - area2) / 2;
                this.Area.Dimension = polygonArea;
            }
            catch (System.Exception ex)
            {
                ex.LogThis();
            }
        }

        /// <summary>
        /// Moves the area through the base drag, then moves every child by the same offset.
        /// </summary>
        public void Drag(PointF p)
        {
            base.Drag(p,true);
            DragChilds(p);
        }

        public override FloorObject Clone(FloorObject parentObject)
        {
            return null;
        }

        /// <summary>
        /// Marks every point removed and saves it while keeping it in the collection, so DrawPoints
        /// shows its red X. An exception stops the loop, leaving later points untagged.
        /// </summary>
        public void TagMoisturePointsAsRemoved()
        {
            try
            {
                foreach (MoistureMappingPoint point in MoisturePoints)
                {
                    point.Removed = true;
                    point.Save();
                }
                    
            }
            catch (System.Exception ex)
            {
                ex.LogThis();
            }
        }

        public string LossId
        {
            get { return _lossId; }
            set { _lossId = value; }
        }

        /// <summary>
        /// Selects the point with a matching id and clears IsSelected on all others, returning
        /// whether a match was found. With duplicate ids the last match becomes current; with no
        /// match every point is deselected and the current point stays null.
        /// </summary>
        public bool SetMoisturePoint(string pointId)
        {
            bool isFilled = false;
            this.CurrentMoisturePoint = null;

            for (int i = 0; i < this.MoisturePoints.Count; i++)
            {
                MoistureMappingPoint p = this.MoisturePoints[i];
                if (p.UniqueId.Equals(pointId))
                {
                    this.CurrentMoisturePoint = this.MoisturePoints[i];
                    this.CurrentMoisturePoint.IsSelected = true;
                    isFilled = true;
                }
                else
                    p.IsSelected = false;
            }

            return isFilled;
        }

        /// <summary>
        /// Re-applies the selection flags from the current point's id; when there is no current
        /// point an empty id is passed instead.
        /// </summary>
        public void SelectCurrentMoisturePoint()
        {
            string pointId = string.Empty;
            if (CurrentMoisturePoint != null)
                pointId = CurrentMoisturePoint.UniqueId;

            //Finding the object of the passed in pointId and setting that as the CurrentMoisturePoint 
            //pointer so that it will autmatically show the selection color when repainted...
            SetMoisturePoint(pointId);
        }

        /// <summary>
        /// May be null; each loop over children checks for null first.
        /// </summary>
        public List<ChildObject> Childs { get; set; }

        /// <summary>
        /// An exception from one child stops the remaining children from being drawn.
        /// </summary>
        public void DrawChilds(Graphics gr)
        {
            try
            {
                if (Childs != null)
                {
                    foreach (ChildObject c in Childs)
                        c.Draw(gr);
                }
            }
            catch (System.Exception ex)
            {
                ex.LogThis();
            }
        }

        /// <summary>
        /// An exception from one child stops the remaining children from being dragged.
        /// </summary>
        public void DragChilds(System.Drawing.PointF p)
        {
            try
            {
                if (Childs != null)
                {
                    foreach (ChildObject c in Childs)
                        c.Drag(p);
                }
            }
            catch (System.Exception ex)
            {
                ex.LogThis();
            }
        }
    }
}
