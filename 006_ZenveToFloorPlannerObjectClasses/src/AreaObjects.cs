/*
 * Models an element that sits on a wall of a parent floor object (the window, door and power
 * outlet cases) as one segment of its own. That segment is picked by CurrentWallIndex and lies
 * against a parent wall picked by ParentWallIndex from ParentObject.Walls. The element's place
 * along the parent is kept in Dimensions.DistanceFromLeft as a pixel offset from the parent wall's
 * external start. ValidatePoints and Save both go through AdjustToParent, which projects the
 * segment onto the parent wall and then keeps it within the parent's inner line, after which the
 * offset is recomputed. A zoom change sets IsInZoomMode, so AdjustToParent stands aside while
 * Adjust rebuilds the segment from the stored offset. Width and height edits come in through
 * OnDimensionChange, and a width that fails Validate is put back.
 */
#region Using directives

using System;
using System.ComponentModel;
using System.Drawing;

using ZenveTo.FloorPlanner.DataUtil;

#endregion


namespace ZenveTo.FloorPlanner.ObjectClasses
{
    public abstract class AreaObjects : FloorObject, IDimension
    {
        
        #region Properties

        /// <summary>
        /// Drops the link to the parent object. base.Dispose sits in finally, so it runs even if
        /// clearing the field throws.
        /// </summary>
        public override void Dispose()
        {

           try
            {
             
                _parentObject = null;

            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
            finally
            {

                base.Dispose();
            }

        }
        /// <summary>
        /// Read from the parent wall. Without a parent wall it returns the zero value of WallSide,
        /// so every switch on Side then takes whichever case that value matches.
        /// </summary>
        [Browsable(false)]
        public ZenveTo.FloorPlanner.DataUtil.WallSide Side
        {
            get
            {
                if (ParentWall != null)
                    return ParentWall.Side;
                return default(ZenveTo.FloorPlanner.DataUtil.WallSide);
            }
        }

        [Browsable(false)]
        public FloorObject ParentObject
        {
            get { return _parentObject; }
            set { _parentObject = value; }
        }
        
        /// <summary>
        /// Follows the parent object's color. With no parent object the access throws, the error is
        /// logged and the object's own base color is returned. The setter stores only that own
        /// color, which is read only in that fallback.
        /// </summary>
        [Browsable(false)]
        public override Color BackgroundColor
        {
            get
            {
                try
                {
                    return ParentObject.BackgroundColor;
                }
                catch (Exception ex)
                {
                    ex.LogThis();
                }
                return base.BackgroundColor;
            }
            set
            {
                base.BackgroundColor = value;
            }
        }

        #endregion

        #region Methods
         /// <summary>
         /// Stores the segment's external start minus the parent's external start along the
         /// parent's axis. For example, a vertical parent starting at Y 100 and a segment starting
         /// at Y 160 give DistanceFromLeft.Pixel 60. Nothing changes without a parent wall.
         /// </summary>
         public virtual void CalulateDistanceFromTopLeft()
        {
            try
            {
                if (ParentWall == null)
                    return;
                switch (ParentWall.Direction)
                {
                    case Direction.Vertical:

                        Dimensions.DistanceFromLeft.Pixel = CurrentWall.ExternalStartPoint.Y - ParentWall.ExternalStartPoint.Y;

                        break;
                    case Direction.Horizontal:
                        Dimensions.DistanceFromLeft.Pixel = CurrentWall.ExternalStartPoint.X - ParentWall.ExternalStartPoint.X;
                        break;
                }

            }
            catch (Exception ex)
            {

                ex.LogThis();
            }
        }
        /// <summary>
        /// Rebuilds the segment from the stored offset during a zoom change. Along the parent's
        /// axis only the start coordinate is replaced: a vertical parent starting at Y 200 with an
        /// offset of 60 puts the start at Y 260. Both ends are then projected onto the parent wall
        /// and written back into the segment's own BFPoint objects.
        /// </summary>
        void Adjust()
        {
            try
            {
             
                if (ParentObject == null)
                    return;
                BFPoint parentStartPoint = ParentWall.ExternalStartPoint;
                float distFromLeft = Dimensions.DistanceFromLeft.Pixel;

                // Only windows, doors and power outlets are repositioned; any other object type is
                // left as it is.
                switch (ObjectType)
                {
                    case FloorObjectType.Window:
                    case FloorObjectType.Door:
                    case FloorObjectType.POWEROUTLET:

                        BFPoint parentWallstartPoint = ParentWall.ExternalStartPoint;
                        BFPoint startPoint = CurrentWall.ExternalStartPoint;
                        BFPoint endPoint = CurrentWall.ExternalEndPoint;
                        PointF startPoint1 = startPoint.DrawingPoint;
                        PointF endPoint1 = endPoint.DrawingPoint;
                        switch (ParentWall.Direction)
                        {

                            case Direction.Vertical:
                                startPoint1.Y = parentWallstartPoint.Y + distFromLeft;
                                break;
                            case Direction.Horizontal:
                                startPoint1.X = parentWallstartPoint.X + distFromLeft;
                                break;
                        }
                        startPoint1 = ParentWall.GetPoint(startPoint1);

                        endPoint1 = ParentWall.GetPoint(endPoint1);

                        startPoint.X = startPoint1.X;

                        startPoint.Y = startPoint1.Y ;

                        endPoint.X = endPoint1.X;

                        endPoint.Y = endPoint1.Y;

                        // The width is recalculated from the moved points before the offset is
                        // taken again from the new start.
                        CurrentWall.ChangeWidth();
                        CalulateDistanceFromTopLeft();
                        break;
                }
            }

            catch (Exception ex)
            {
                ex.LogThis();
            }
        }
         /// <summary>
         /// Skipped while zooming, since Adjust handles that case, and when there is no parent
         /// wall. It projects Start and End onto the parent wall with GetPoint and writes the
         /// results into the same points. It then recalculates the width and lets
         /// AdjustWithParentWall pull the segment back inside the parent's extent.
         /// </summary>
         public virtual void AdjustToParent()
        {
            try
            {
               
                if (IsInZoomMode || ParentWall == null)
                    return;
                BFPoint parentStartPoint = ParentWall.ExternalStartPoint;
                float distFromLeft = Dimensions.DistanceFromLeft.Pixel;

                switch (ObjectType)
                {
                    case FloorObjectType.Window:
                    case FloorObjectType.Door:
                    case FloorObjectType.POWEROUTLET:

                        PointF startPoint = ParentWall.GetPoint(CurrentWall.Start.DrawingPoint);
                        PointF endPoint = ParentWall.GetPoint(CurrentWall.End.DrawingPoint);

                        CurrentWall.Start.X = startPoint.X;
                        CurrentWall.Start.Y = startPoint.Y;
                        CurrentWall.End.X = endPoint.X;
                        CurrentWall.End.Y = endPoint.Y;

                        CurrentWall.ChangeWidth();

                        AdjustWithParentWall();

                        break;
                }
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }
        /// <summary>
        /// Compares the element's bounding walls with the parent object's walls for the side it
        /// sits on. On the Left side, its left wall must start at a smaller X than the parent's
        /// left wall, its top must be above the parent's bottom, its bottom must be below the
        /// parent's top, and its top must be above its own bottom. The other three sides mirror
        /// this on their own axis. An exception, such as a missing parent object, gives false; a
        /// Side matching none of the cases gives true.
        /// </summary>
        [Browsable(false)]
        public virtual bool IsValidPoints
        {
            get
            {
                try
                {

                    switch (Side)
                    {
                        case WallSide.Left:
                            if (LeftWall.Start.X >= ParentObject.LeftWall.Start.X)
                                return false;
                            if (TopWall.Start.Y >= ParentObject.BottomWall.Start.Y)
                                return false;
                            if (BottomWall.End.Y <= ParentObject.TopWall.Start.Y)
                                return false;
                            if (TopWall.Start.Y >= BottomWall.Start.Y)
                                return false;

                            break;
                        case WallSide.Right:
                            if (RightWall.Start.X <= ParentObject.RightWall.Start.X)
                                return false;
                            if (TopWall.Start.Y >= ParentObject.BottomWall.End.Y)
                                return false;
                            if (BottomWall.Start.Y <= ParentObject.TopWall.End.Y)
                                return false;
                            if (TopWall.Start.Y >= BottomWall.Start.Y)
                                return false;
                            break;
                        case WallSide.Top:
                            if (TopWall.Start.Y >= ParentObject.TopWall.Start.Y)
                                return false;
                            if (LeftWall.End.X >= ParentObject.RightWall.Start.X)
                                return false;
                            if (RightWall.End.X <= ParentObject.LeftWall.Start.X)
                                return false;
                            if (LeftWall.Start.X >= RightWall.Start.X)
                                return false;
                            break;
                        case WallSide.Bottom:
                            if (BottomWall.Start.Y <= ParentObject.BottomWall.Start.Y)
                                return false;
                            if (LeftWall.Start.X >= ParentObject.RightWall.End.X)
                                return false;
                            if (RightWall.Start.X <= ParentObject.LeftWall.End.X)
                                return false;
                            if (LeftWall.Start.X >= RightWall.Start.X)
                                return false;
                            break;
                    }
                    return true;

                }
                catch
                {
                }
                return false;
            }
        }
        #endregion

        #region Variables

        /// <summary>
        /// Floor object whose Walls list supplies ParentWall through ParentWallIndex.
        /// </summary>
        FloorObject _parentObject;

        #endregion

        
        /// <summary>
        /// The segment that stands for this element, chosen by CurrentWallIndex; null when Walls is
        /// empty.
        /// </summary>
        [Browsable(false)]
        public virtual Wall CurrentWall
        {
            get
            {
                if (Walls.Count > 0)
                    return Walls[CurrentWallIndex];
                return null;
            }
        }

        /// <summary>
        /// Keeps the segment inside the parent's inner line, or inside the parent wall itself when
        /// reading InnerLine throws. A segment wider than that line takes over its external
        /// endpoints exactly. Otherwise the segment keeps its length and slides back across
        /// whichever end it overshoots, and the offset is recomputed after each shift.
        /// </summary>
        protected virtual void AdjustWithParentWall()
        {
            try
            {
                
                Wall pWall = ParentWall;
                try
                {
                    pWall = pWall.InnerLine;
                }
                catch (Exception ex)
                {
                    ex.LogThis();
                }
               
                // A segment that cannot fit is given the parent line's full span, so later
                // clamping always has room to work.
                if (CurrentWall.Width.Pixel > pWall.Width.Pixel)
                {
                    CurrentWall.ExternalStartPoint.X = pWall.ExternalStartPoint.X;
                    CurrentWall.ExternalStartPoint.Y = pWall.ExternalStartPoint.Y;
                    CurrentWall.ExternalEndPoint.X = pWall.ExternalEndPoint.X;
                    CurrentWall.ExternalEndPoint.Y = pWall.ExternalEndPoint.Y;

                    CalulateDistanceFromTopLeft();
                    return;
                }

                float len = 0;
            
                switch (Side)
                {
                    //vertical
                    case WallSide.Left:
                    case WallSide.Right:
                             // For example, with the parent spanning Y 0 to 300 and the segment
                             // spanning 280 to 340 (len 60), the end overshoots 300, so the
                             // segment moves to 240 to 300.
                             len = CurrentWall.ExternalEndPoint.Y - CurrentWall.ExternalStartPoint.Y;
                            if (CurrentWall.ExternalEndPoint.Y > pWall.ExternalEndPoint.Y)
                            {
                                CurrentWall.ExternalStartPoint.Y = pWall.ExternalEndPoint.Y - len;
                                CurrentWall.ExternalEndPoint.Y = pWall.ExternalEndPoint.Y;
                                CalulateDistanceFromTopLeft();
                            }
                            // This runs after the end check, so a segment pushed back by that
                            // check is tested again against the start.
                            if (CurrentWall.ExternalStartPoint.Y < pWall.ExternalStartPoint.Y)
                            {
                                CurrentWall.ExternalStartPoint.Y = pWall.ExternalStartPoint.Y;
                                CurrentWall.ExternalEndPoint.Y = CurrentWall.ExternalStartPoint.Y + len;
                                CalulateDistanceFromTopLeft();
                            }
                    break;
                    case WallSide.Top:
                    case WallSide.Bottom:
                            len = CurrentWall.ExternalEndPoint.X - CurrentWall.ExternalStartPoint.X;
                            if (CurrentWall.ExternalEndPoint.X > pWall.ExternalEndPoint.X)
                            {
                                CurrentWall.ExternalStartPoint.X = pWall.ExternalEndPoint.X - len;
                                CurrentWall.ExternalEndPoint.X = pWall.ExternalEndPoint.X;
                                CalulateDistanceFromTopLeft();
                            }
                            if (CurrentWall.ExternalStartPoint.X < pWall.ExternalStartPoint.X)
                            {
                                CurrentWall.ExternalStartPoint.X = pWall.ExternalStartPoint.X;
                                CurrentWall.ExternalEndPoint.X = CurrentWall.ExternalStartPoint.X + len;
                                CalulateDistanceFromTopLeft();
                            }
                    break;
                }
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }
        
       
 
        /// <summary>
        /// First raises any width under 1 foot to 1 foot; a failure there is logged and the checks
        /// go on. The segment must then lie within the parent wall's external span: on Y for the
        /// Left and Right sides, on X for Top and Bottom. An exception, such as a missing parent
        /// wall or segment, gives false.
        /// </summary>
        protected override bool Validate()
        {
            try
            {
                try
                {
                    if (CurrentWall.Width.Feet < 1)
                        CurrentWall.ChangeWidth(1, false);
                }
                catch (Exception ex)
                {
                    ex.LogThis();
                }
                switch (Side)
                {
                        //vertical
                    case WallSide.Left:
                    case WallSide.Right:

                        if (CurrentWall.ExternalStartPoint.Y < ParentWall.ExternalStartPoint.Y)
                            return false;
                        if (CurrentWall.ExternalEndPoint.Y > ParentWall.ExternalEndPoint.Y)
                            return false;
                        if (CurrentWall.ExternalStartPoint.Y > ParentWall.ExternalEndPoint.Y)
                            return false;
                        if (CurrentWall.ExternalEndPoint.Y < ParentWall.ExternalStartPoint.Y)
                            return false;
                        break;
                    case WallSide.Top:
                    case WallSide.Bottom:
                        if (CurrentWall.ExternalStartPoint.X < ParentWall.ExternalStartPoint.X)
                            return false;
                        if (CurrentWall.ExternalEndPoint.X > ParentWall.ExternalEndPoint.X)
                            return false;
                        if (CurrentWall.ExternalStartPoint.X > ParentWall.ExternalEndPoint.X)
                            return false;
                        if (CurrentWall.ExternalEndPoint.X < ParentWall.ExternalStartPoint.X)
                            return false;
                        break;

                }
                return true;
            }
            catch
            {
                
            }
            return false;
        }
        /// <summary>
        /// True only when both the base check and Validate pass. The finally block snaps the
        /// segment onto its parent and refreshes the offset whatever the result, so even a rejected
        /// edit leaves the element on its wall.
        /// </summary>
        internal override bool ValidatePoints()
        {
            
          try
            {
            
               if (base.ValidatePoints() && Validate())
                    return true;
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
            finally
            {
                AdjustToParent();
                CalulateDistanceFromTopLeft();
            }

            return false;
        }


        #region Variables
        int _currentWallIndex;
        int _parentWallIndex;

        /// <summary>
        /// Cached parent wall, filled on first read of ParentWall.
        /// </summary>
        Wall _parentWall;



        #endregion
        
        #region Properties

        /// <summary>
        /// Looked up from ParentObject.Walls[ParentWallIndex] on first read and then kept. It stays
        /// null while there is no parent object or the index is not below the parent's wall count.
        /// </summary>
        [Browsable(false)]
        public virtual Wall ParentWall
        {
            get
            {
                if (_parentWall == null && ParentObject != null && ParentObject.Walls.Count > ParentWallIndex)
                    _parentWall = ParentObject.Walls[ParentWallIndex];
                return _parentWall;
            }
            set { _parentWall = value; }
        }
        [Browsable(false)]
        public int ParentWallIndex
        {
            get { return _parentWallIndex; }
            set {
                _parentWallIndex = value;
                // Clears the cached wall so the next read of ParentWall looks it up again with the
                // new index.
                ParentWall = null;
            }
        }
        [Browsable(false)]
        public int CurrentWallIndex
        {
            get { return _currentWallIndex; }
            set { _currentWallIndex = value; }
        }

        #endregion


        /// <summary>
        /// Draws the segment as a blank wall in the given color; any failure is logged and not
        /// thrown.
        /// </summary>
        protected void DrawCurrentWall(Graphics gr, Color wallColor)
        {
            try
            { 
                CurrentWall.DrawBlankWall(gr, wallColor);
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }

       
        /// <summary>
        /// Backing value for AreaWidth, created on first read.
        /// </summary>
        protected Dimension<float> _areaObjectWidth;
        [Category("Dimensions")]
        [Browsable(false)]
        [Description("Width")]
        [DisplayName("Width")]
        [TypeConverter(typeof(System.ComponentModel.ExpandableObjectConverter))]
       public virtual Dimension<float> AreaWidth
        {
            get
            {
                try
                {
                    if (_areaObjectWidth == null)
                        _areaObjectWidth = new Dimension<float>(this, 0);

                    Wall w = CurrentWall;
                    try
                    {
                        w = CurrentWall.InnerLineIn100Percent;
                    }
                    catch (Exception ex)
                    {
                        ex.LogThis();
                    }
                    _areaObjectWidth.Tag = w.Width.TotalInches;
                    _areaObjectWidth.TotalInches = Convert.ToInt32(w.Width.TotalInches);
                }
                catch (Exception ex)
                {
                    ex.LogThis();
                }
                return _areaObjectWidth;
            }

        }

        #region IDimension Members

        /// <summary>
        /// An empty code means a width edit. The old width is kept, a zoom-100 dimension is built
        /// from the new inches, undo is notified, and the width is applied; if Validate then fails,
        /// the old width goes back. The code "HEIGHT" writes Dimensions.AreaHeight. Any other code
        /// is ignored. Both handled branches end with Save(false).
        /// </summary>
        public void OnDimensionChange<tagType>(Dimension<tagType> obj)
        {
            try
            {
                if (String.IsNullOrEmpty(obj.Code))
                {
                    float oldWidth = CurrentWall.Width.TotalInches;

                    ZenveTo.FloorPlanner.DataUtil.FloorObjectDimension newDim =
                            new ZenveTo.FloorPlanner.DataUtil.FloorObjectDimension(100);

                    newDim.TotalInches = Convert.ToSingle(obj.TotalInches);
                    NotifyBeforeChange(UnDoTypes.POSITIONCHANGED);
                    CurrentWall.ChangeWidth(newDim, false);
                    if (!Validate())
                    {
                        newDim.TotalInches = oldWidth;
                        CurrentWall.ChangeWidth(newDim, false);
                    }
                    Save(false);
                }
                else
                {
                    switch (obj.Code)
                    {
                        case "HEIGHT":
                            Dimensions.AreaHeight.TotalInches = Convert.ToSingle(obj.TotalInches);

                            Save(false);
                            break;

                    }
                }
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }

        #endregion

        /// <summary>
        /// Snaps to the parent first, so the dimension update and refresh that follow see the
        /// adjusted position.
        /// </summary>
        public override void Save(bool isCallEvent)
        {

            AdjustToParent();
            UpdateDimensions(DragType.RIGHTBOTTOMRESIZEPT);
            UpdateAndRefresh(isCallEvent);
        }

        /// <summary>
        /// Draws only while selected and with both walls present. It builds a temporary wall from
        /// the start of the parent's inner line to where the segment's inner start projects onto
        /// that line, gives it twice the parent's wall width, and has its inner line write its
        /// width. It then draws a line from the projected point to the end of that inner line's
        /// inner wall.
        /// </summary>
        protected void DrawLeftDistance(Graphics gr)
        {
            try
            {
                if (Selected && CurrentWall != null && ParentWall != null)
                {
                    Wall innerWall = ParentWall.InnerLine;
                    Wall newWall = CurrentWall.InnerLine;
                    PointF startPoint = innerWall.ExternalStartPoint.DrawingPoint;

                    PointF newendPoint = innerWall.GetPoint(newWall.ExternalStartPoint.DrawingPoint);

                    Wall w = new Wall(
                         new BFPoint(startPoint.X, startPoint.Y, ZoomFactor),
                         new BFPoint(newendPoint.X, newendPoint.Y, ZoomFactor)
                         , Side, ZoomFactor);
                    w.WallWidthInInches = ParentWall.WallWidthInInches * 2;
                    w.ParentObject = CurrentWall.ParentObject;
                    Wall w1 = w.InnerLine;
                 


                    w1.WriteWidth(gr, false);

                    using (Pen linePen = new Pen(FloorPlannerCommonUtil.WidthLinePen.Color))
                        gr.DrawLine(linePen, newendPoint, w1.InnerWall.ExternalEndPoint.DrawingPoint);
                }
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }


        /// <summary>
        /// Hit-tests only the current segment, and the result goes through the Selected setter.
        /// </summary>
        public override bool Select(PointF p)
        {
            Selected = CurrentWall.Select(p);
            return Selected;
        }

        /// <summary>
        /// The setter writes _selected directly rather than through the base setter, then either
        /// associates the resize controls and selects, or deselects.
        /// </summary>
        public override bool Selected
        {
            get
            {
                return base.Selected;
            }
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
        /// IsInZoomMode is true across the base zoom change and Adjust, so any AdjustToParent
        /// reached during the rescale returns at once; the flag is cleared afterwards.
        /// </summary>
        public override float ZoomFactor
        {
            get
            {
                return base.ZoomFactor;
            }
            set
            {
                IsInZoomMode = true;
                base.ZoomFactor = value;
                Adjust();
                IsInZoomMode = false;
            }
        }

        #region Variables
        /// <summary>
        /// Backing value for WallHeight, created on first read.
        /// </summary>
        private Dimension<float> _wallHeight;

        #endregion
        
        #region Properties


        [Browsable(false)]
        [Description("Height")]
        [DisplayName("Height")]
        [TypeConverter(typeof(System.ComponentModel.ExpandableObjectConverter))]
        public virtual Dimension<float> WallHeight
        {
            get
            {
                try
                {


                    if (_wallHeight == null)
                        _wallHeight = new Dimension<float>(this, 0, "HEIGHT");
                    
                        _wallHeight.TotalInches = Convert.ToInt32(Dimensions.AreaHeight.TotalInches);
                }
                catch (Exception ex)
                {
                    ex.LogThis();
                }
                return _wallHeight;
            }
        }
        #endregion


        /// <summary>
        /// The segment's direction is recorded before rotating. If the rotation changes the
        /// direction, Degree moves on by 90 and wraps: 270 becomes 360, which becomes 0.
        /// </summary>
        public override void RotateByPoint(float theta, PointF point)
        {
            var pre_direction =CurrentWall.Direction;
            base.RotateByPoint(theta, point);
            base.ResetWallPoisitions(theta);
            if (pre_direction!= CurrentWall.Direction)
            {
                Degree = Degree + 90;
                Degree = Degree % 360;

            }
        }
        public override void ApplyReflection(System.Drawing.PointF reflectionPoint, Direction direction)
        {
            base.ApplyReflection(reflectionPoint, direction);
            // A mirror along the wall turns the segment round: it runs forward again with the hinge at the other
            // end (0 and 270, 90 and 180 swap), on the same face of the wall.
            Wall wall = CurrentWall;
            // BFPoint declares no == operator, so this compares references: it is true when the
            // external start is the very End object, and only then are the coordinates swapped.
            if (wall.ExternalStartPoint == wall.End)
            {
                PointF start = wall.Start.DrawingPoint;
                wall.Start.X = wall.End.X;
                wall.Start.Y = wall.End.Y;
                wall.End.X = start.X;
                wall.End.Y = start.Y;
                // 630 - 90 = 540, and 540 % 360 = 180.
                Degree = (630 - Degree) % 360;
            }
            CalulateDistanceFromTopLeft();
        }
    }


}
