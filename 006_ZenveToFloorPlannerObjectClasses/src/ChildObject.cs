/*
 * Models an item placed on a parent wall, such as a door. It owns its own short wall segment,
 * CurrentWall, and records its offset along the parent wall in DistanceFromLeft. Zoom changes and
 * drags update that segment and then call AdjustToParent, which hands the re-fitting to
 * FloorPlannerCommonUtil. Doors are drawn as a thin SteelBlue quadrilateral spanning part of the
 * wall's thickness; any other type is drawn as a blank wall segment. The static Dispose empties a
 * list of children and disposes each one; the instance Dispose releases the segment and drops the
 * parent reference.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using ZenveTo.FloorPlanner.DataUtil;
using System.Drawing;

namespace ZenveTo.FloorPlanner.ObjectClasses
{
    public class ChildObject : IFloorObjectChild
    {

        private FloorObjectType _objectType;
    	private Wall _parentWall;
        /// <summary>
        /// This is a public backing field that the DistanceFromLeft getter creates on first use.
        /// </summary>
        public FloorObjectDimension _distanceFromLeft;


        /// <summary>
        /// A null list is ignored. Items are removed from the end so the remaining indices stay
        /// valid while each removed child is disposed.
        /// </summary>
        public static void Dispose(List<ChildObject> childObjects)
        {
            try
            {
                if (childObjects != null)
                {
                    for (int index = childObjects.Count - 1; index >= 0; index--)
                    {
                        ChildObject obj = childObjects[index];
                        childObjects.RemoveAt(index);
                        obj.Dispose();
                        obj = null;
                    }
                    childObjects.Clear();
                }
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }

        #region Constructors
        /// <summary>
        /// Default zoom, replaced by the constructor argument.
        /// </summary>
        private float _zoomFactor = 100;
        public ChildObject(float zoomFactor)
        {
            this.ZoomFactor = zoomFactor;
        }


        #endregion

        #region Properties
        public FloorObjectType ObjectType
        {
            get { return this._objectType; }
            set { this._objectType = value; }
        }
                
        public Wall CurrentWall { get; set; }

        /// <summary>
        /// Reads from ParentWall, so this throws NullReferenceException until a parent wall is
        /// assigned.
        /// </summary>
        public WallSide Side
        {
            get
            {
                return ParentWall.Side;
            }
        }

        public Wall ParentWall
        {
            get { return _parentWall; }
            set { _parentWall = value; }
        }

        public int ParentWallIndex { get; set; }

        public FloorObjectDimension DistanceFromLeft
        {
            get 
            {
                // Created lazily with the zoom in effect at first access; later zoom changes reach
                // it through the ZoomFactor setter.
                if (_distanceFromLeft == null)
                    _distanceFromLeft = new FloorObjectDimension(ZoomFactor);

                return _distanceFromLeft;
            }
        }
        public float ZoomFactor
        {
            get { return _zoomFactor; }
            set
            { 
                _zoomFactor = value;
                try
                {
                    // Before a segment exists only the stored value changes; after that, the
                    // offset and the segment are rescaled and the child is re-fitted to its
                    // parent.
                    if (CurrentWall != null)
                    {
                        this.DistanceFromLeft.ZoomFactor = value;
                        this.CurrentWall.ZoomFactor = value;
                        AdjustToParent();
                    }
                }
                catch(Exception ex)
                {
                    ex.LogThis();
                }

            }
        }

        /// <summary>
        /// Uses the stored ParentWall, which must be set before calling.
        /// </summary>
        public void CalulateDistanceFromTopLeft()
        {
            CalulateDistanceFromTopLeft(ParentWall);
        }

        #endregion
        #region Draw Methods

        public void Draw(Graphics gr)
        {
            try
            {
                if (this.ObjectType == FloorObjectType.Door)
                {
                    Pen drawPen = Pens.SteelBlue;

                    // A 1.5-unit dimension at the current zoom; its pixel value is the offset
                    // passed when fetching the wall's inner and outer point sets.
                    FloorObjectDimension dim = new FloorObjectDimension(1.5f, this.ZoomFactor);

                    BFPoint[] p1 = null;
                    BFPoint[] p2 = null;

                    // For Bottom and Right walls the inner and outer sets are swapped, so p1
                    // always names the face used as the door's first edge for that side.
                    switch (this.Side)
                    {
                        case WallSide.Bottom:
                        case WallSide.Right:
                            p1 = CurrentWall.GetInnerWallPoints(dim.Pixel);
                            p2 = CurrentWall.GetOuterWallPoints(dim.Pixel);
                            break;
                        default:
                            p1 = CurrentWall.GetOuterWallPoints(dim.Pixel);
                            p2 = CurrentWall.GetInnerWallPoints(dim.Pixel);
                            break;
                    }


                    PointF wall1startoutside = CurrentWall.Start.DrawingPoint;
                    // The second point of p1 is taken as the far end of the door's outer edge.
                    PointF wall1endOutside = p1[1].DrawingPoint;
                    PointF wall1ent = CurrentWall.End.DrawingPoint;

                    int direction = 1;

                    PointF wall1startInside = wall1startoutside;

                    // The dimension is reused as a quarter of the wall width. The inside start is
                    // pushed that many pixels (rounded to an integer) along the wall's axis and
                    // then snapped onto the wall by GetPoint.
                    dim.Dimension = this.CurrentWall.Width.Dimension / 4;
                    switch (this.CurrentWall.Direction)
                    {
                        case Direction.Vertical:
                            wall1startInside.Y = wall1startInside.Y + Convert.ToInt32(dim.Pixel * direction);
                            break;
                        case Direction.Horizontal:
                            wall1startInside.X = wall1startInside.X + Convert.ToInt32(dim.Pixel * direction);
                            break;
                    }

                    wall1startInside = this.CurrentWall.GetPoint(wall1startInside);

                    // This is the offset from the outer start to the inner start. Adding it to the
                    // outer end gives a parallel inner end; for example, starts (100,50) and
                    // (110,50) give an offset of (10,0), so an outer end of (100,80) becomes
                    // (110,80) before GetDoorPoint corrects it.
                    PointF wall2startInert = new PointF(wall1startInside.X - wall1startoutside.X, wall1startInside.Y - wall1startoutside.Y);
                    PointF wall1EndInert = new PointF(wall1endOutside.X + wall2startInert.X, wall1endOutside.Y + wall2startInert.Y);

                    wall1EndInert = GetDoorPoint(wall1startInside, wall1EndInert, wall1endOutside);

                    PointF[] doorPoints = new PointF[] {wall1startoutside, wall1endOutside,
                        wall1EndInert, wall1startInside};

                    gr.DrawLine(drawPen, wall1startoutside.X, wall1startoutside.Y, wall1endOutside.X, wall1endOutside.Y);                    
                    gr.DrawLine(drawPen, wall1startInside.X, wall1startInside.Y, wall1EndInert.X, wall1EndInert.Y);
                    gr.DrawLine(drawPen, wall1startoutside.X, wall1startoutside.Y, wall1startInside.X, wall1startInside.Y);
                    gr.DrawLine(drawPen, wall1endOutside.X, wall1endOutside.Y, wall1EndInert.X, wall1EndInert.Y);
                    // Polygon order is outer start, outer end, inner end, inner start, so the fill
                    // traces the four edges drawn above.
                    gr.FillPolygon(Brushes.SteelBlue, doorPoints);
                }
                else
                {
                    this.CurrentWall.DrawBlankWall(gr, Color.SteelBlue);
                }                
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }

        /// <summary>
        /// Takes the line through p1 and p2 and evaluates it at p3's X when the line is mostly
        /// horizontal, or at p3's Y when it is mostly vertical, rounding the result to an integer.
        /// For example, p1 (0,0), p2 (10,2) and p3.X = 20 give m = 0.2, c = 0 and a result of
        /// (20,4). If Convert.ToInt32 throws, the error is logged and p2 is returned unchanged.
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

                float m = (p2.Y - p1.Y) / (p2.X - p1.X);
                float c = p1.Y - m * p1.X;

                switch(direction)
                {
                    case Direction.Horizontal:
                        p2.Y = Convert.ToInt32(p3.X * m + c);
                        p2.X = p3.X;
                        break;
                    case Direction.Vertical:
                        p2.X = Convert.ToInt32((p3.Y - c) / m);
                        p2.Y = p3.Y;
                        break;
                }
            }
            catch(Exception ex)
            {
                ex.LogThis();
            }
            return p2;

        }

        #endregion


        public void AdjustToParent()
        {
            FloorPlannerCommonUtil.AdjustToParent(this);
        }



        /// <summary>
        /// The offset is the difference in X for a horizontal parent wall, or in Y for a vertical
        /// one, between the two outer start points. For example, a parent starting at X=100 and a
        /// child at X=160 give 60 px.
        /// </summary>
        public void CalulateDistanceFromTopLeft(Wall parentWall)
        {
            try
            {
                switch (parentWall.Direction)
                {
                    case Direction.Horizontal:
                        DistanceFromLeft.Pixel = CurrentWall.ExternalStartPoint.X - parentWall.ExternalStartPoint.X;
                        break;
                    case Direction.Vertical:
                        DistanceFromLeft.Pixel = CurrentWall.ExternalStartPoint.Y - parentWall.ExternalStartPoint.Y;
                        break;
                }
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }


        /// <summary>
        /// p is a delta; both ends of the segment move by it before the child is re-fitted to its
        /// parent. Without a segment, nothing happens.
        /// </summary>
        public void Drag(PointF p)
        {
            try
            {
                if (CurrentWall != null)
                {
                    Wall wall = CurrentWall;
                    wall.Start.X = wall.Start.X + p.X;
                    wall.Start.Y = wall.Start.Y + p.Y;

                    wall.End.X = wall.End.X + p.X;
                    wall.End.Y = wall.End.Y + p.Y;
                    this.AdjustToParent();

                }
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }

        #region Helper Methods



        /// <summary>
        /// Disposes the owned segment but only drops the reference to ParentWall, which is not
        /// disposed here.
        /// </summary>
        public void Dispose()
        {
            try
            {
                _distanceFromLeft = null;

                if (CurrentWall != null)
                {
                    CurrentWall.Dispose();
                    CurrentWall = null;
                }
                ParentWall = null;
            
        }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }     

        #endregion




    }
}
