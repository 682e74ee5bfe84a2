/*
 * Holds a point in two forms: X and Y as pixel floats, and a pair of FloorObjectDimension objects
 * made with the zoom factor. Each X or Y setter writes the matching dimension's Pixel, and a zoom
 * change pushes the new zoom into both dimensions before Update reads the pixels back. Points can
 * be linked to points on other walls through AssociatedPoints. ChangeAssociatedPoint copies this
 * point's coordinates to each linked point, and ChangePoisition moves a point and, if asked, one
 * linked point across the parallel wall.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.ComponentModel;


using ZenveTo.FloorPlanner.DataUtil;
namespace ZenveTo.FloorPlanner.ObjectClasses
{
    public class BFPoint
    {
		#region Properties
		/// <summary>
		/// Zoom factor used when the dimensions are created; starts at 100.
		/// </summary>
		float _zoomFactor = 100f;
        [Browsable(false)]
        public float ZoomFactor
        {
            get { return _zoomFactor; }
            // Both dimensions get the new zoom before Update runs, so the pixels Update reads back
            // belong to the new zoom.
            set { 
                _zoomFactor = value;
                XDimension.ZoomFactor = value;
                YDimension.ZoomFactor = value;
				Update();
            }
        }
		
        #endregion

        /// <summary>
        /// ZoomFactor is set first, so both dimensions are created at that zoom before X and Y
        /// write into them.
        /// </summary>
        public BFPoint(float x, float y, float zoomFactor)
        {
            ZoomFactor = zoomFactor;
            
            X = x;
            Y = y;
            
        }
        #region Variables
        
        float _x;
        
        
        float _y;
        
        
        
        List<BFPoint> _associatedPoints;
        

        
        ZenveTo.FloorPlanner.DataUtil.FloorObjectDimension _xDimention;
        
        
        ZenveTo.FloorPlanner.DataUtil.FloorObjectDimension _yDimention;
        
        
        Wall _parentWall;
        
        #endregion
        [Browsable(false)]
        public PointF DrawingPoint
        {
            get
            {
               
                return new PointF(X, Y);
            }
        }

        [Browsable(false)]
        public PointF RoundedPoint
        {
            get
            {

                return new PointF((float)Math.Round(X), (float)Math.Round(Y));
            }
        }

        /// <summary>
        /// Copies each axis's Dimension into new zoom-100 dimensions and reads their Pixel values,
        /// without changing this point's zoom.
        /// </summary>
        [Browsable(false)]
        public PointF DrawingPointIn100Percent
        {
            get
            {
               

                FloorObjectDimension dimension = new FloorObjectDimension(100f);
                FloorObjectDimension dimension1 = new FloorObjectDimension(100f);
                dimension.Dimension = XDimension.Dimension;
                dimension1.Dimension = YDimension.Dimension;

              return new PointF(dimension.Pixel, dimension1.Pixel);  
                
            }
        }


        #region Coupled Properties

        /// <summary>
        /// Created on first use, so callers never see null.
        /// </summary>
        internal List<BFPoint> AssociatedPoints
        {
            get
            {
                if (_associatedPoints == null)
                    _associatedPoints = new List<BFPoint>();
                return _associatedPoints;
            }
        }

        #endregion



        /// <summary>
        /// Skips a point already in the list. Since BFPoint does not override Equals, this is a
        /// match by reference. The link runs one way only.
        /// </summary>
        internal void AddAssociatedPoint(BFPoint p)
        {
            try
            {

                if (!AssociatedPoints.Contains(p))
                    AssociatedPoints.Add(p);
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }
        [Browsable(false)]
        public float X
        {
            get { return _x; }
			set
			{
				_x = value;
            	XDimension.Pixel = value;
			}
        }
		[Browsable(false)]
        public float Y
        {
            get { return _y; }
			set
			{
				_y = value;
                YDimension.Pixel = value;
			}
        }

        [Browsable(false)]
        internal Wall ParentWall
        {
            get { return _parentWall; }
            set { _parentWall = value; }
        }
        [Browsable(false)]
        public ZenveTo.FloorPlanner.DataUtil.FloorObjectDimension XDimension
        {
            get
            {
                if (_xDimention == null)
                    _xDimention = new ZenveTo.FloorPlanner.DataUtil.FloorObjectDimension(ZoomFactor);
                return _xDimention;
            }
            set { _xDimention = value; }
        }
         [Browsable(false)]
        public ZenveTo.FloorPlanner.DataUtil.FloorObjectDimension YDimension
        {
            get
            {
                if (_yDimention == null)
                    _yDimention = new ZenveTo.FloorPlanner.DataUtil.FloorObjectDimension(ZoomFactor);
                return _yDimention;
            }
            set { _yDimention = value; }
        }

        /// <summary>
        /// Each Dimension is assigned to itself, and then Pixel is read back into X and Y, whose
        /// setters write Pixel again. Errors are logged.
        /// </summary>
        public void Update()
        {
            try
            {
                XDimension.Dimension = XDimension.Dimension;
                YDimension.Dimension = YDimension.Dimension;
                X = XDimension.Pixel;
                Y = YDimension.Pixel;
            }
            catch (Exception ex)
            {

                ex.LogThis();

            }
        }
        /// <summary>
        /// Produces "parent-wallText[Side-Start|End]-[X,Y]", with "New" when the parent text is
        /// blank. Without a parent wall the error is logged and the first two parts stay empty,
        /// giving "--[10,20]".
        /// </summary>
        public override string ToString()
        {
            string parentobject = "";
            string param = "";
            Wall w = ParentWall;
            try
            {
                string associteType = w.Start.Equals(this) ? "Start" : "End";
                param = string.Format("{0}[{1}-{2}]",
                    w.Text, w.Side.ToString(), associteType);
                parentobject = w.ParentObject.Text.Trim().Equals("") ? "New" : w.ParentObject.Text;
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
            return string.Format("{0}-{1}-[{2},{3}]", parentobject, param, X.ToString(), Y.ToString());
        }
        /// <summary>
        /// Puts Y before X.
        /// </summary>
        public string ToVerticalString()
        {
            return Y.ToString() + "," + X.ToString();
        }
        /// <summary>
        /// Unlinks everything this point refers to; errors are logged.
        /// </summary>
        public void Dispose()
        {
            try
            {
                this.AssociatedPoints.Clear();
                _associatedPoints = null;
                _xDimention = null;
                _yDimention = null;
                this.ParentWall = null;
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }



        /// <summary>
        /// Shifts this point by the delta p and copies it to its linked points. With
        /// changeParallelLineAlso set, it follows the first link to that point's wall and takes the
        /// opposite end with GetOppsitePoint. If that end has a link, the linked point is shifted
        /// by the same delta and that point's wall is returned. In every other case the result is
        /// null.
        /// </summary>
        internal Wall ChangePoisition(PointF p, bool changeParallelLineAlso)
        {
            try
            {
                X += p.X;
                Y += p.Y;
                ChangeAssociatedPoint(false);
                if (AssociatedPoints.Count > 0 & changeParallelLineAlso)
                {

                    BFPoint associatedPoint = AssociatedPoints[0];
                    Wall w = associatedPoint.ParentWall;
                    if (w != null)
                    {
                        BFPoint associatedParallelPoint = w.GetOppsitePoint(associatedPoint);
                        if (associatedParallelPoint.AssociatedPoints.Count > 0)
                        {
                            associatedPoint = associatedParallelPoint.AssociatedPoints[0];
                            w = associatedPoint.ParentWall;
                            if (w != null)
                            {
                                associatedPoint.X += p.X;
                                associatedPoint.Y += p.Y;
                                associatedPoint.ChangeAssociatedPoint(false);

                                return w;
                            }
                        }
                    }

                }
            }

            catch (Exception ex)
            {
                ex.LogThis();
            }
            return null;
        }







        /// <summary>
        /// Wall of the first linked point, or null.
        /// </summary>
        internal Wall AssociatedPointWall
        {
            get
            {
                try
                {

                    if (AssociatedPoint != null)
                    {
                        if (AssociatedPoint.ParentWall != null)
                            return AssociatedPoint.ParentWall;
                    }
                }
                catch (Exception ex)
                {
                    ex.LogThis();
                }
                return null;

            }
        }
        internal BFPoint AssociatedPoint
        {
            get
            {
                if (AssociatedPoints.Count > 0)
                    return AssociatedPoints[0];
                return null;
            }
        }


        /// <summary>
        /// Copies this point to each directly linked point that differs, through their X and Y
        /// setters so their dimensions follow. It does not go on to those points' own links.
        /// </summary>
        internal void ChangeAssociatedPoint(bool changeOppositePointAlso)
        {
            try
            {


                foreach (BFPoint point in AssociatedPoints)
                {
                    
                    if (!X.Equals(point.X) || !Y.Equals(point.Y))
                    {
                        
                        point.X = X;
                        point.Y = Y;
                    }

                }
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }


        }
        /// <summary>
        /// Matches within 5 pixels on each axis, inclusive: (0,0) matches (5,-5) but not (5.1,0). A
        /// null argument throws inside the try, is logged and gives false.
        /// </summary>
        public bool IsEquals(BFPoint point)
        {
            try
            {
                return (Math.Abs(this.X - point.X) <= 5  && Math.Abs(this.Y - point.Y) <= 5);
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
            return false;
        }

    }
}
