/*
 * Implements a small blue square handle that moves a set of corner points of a plan object while
 * the mouse drags it. Mouse down takes a snapshot of the points and collects the doors, windows
 * and info boxes whose walls own them. Each mouse move shifts every point by the cursor offset,
 * limited by DragDirection, and refreshes the owner's sizes. Mouse up, or an explicit
 * OnDragCompleted call, validates the owner and the collected objects and restores the snapshot if
 * any check fails. It then recalculates dimensions with area and lattices, and runs AfterEdit only
 * for an accepted move.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;
using ZenveTo.FloorPlanner.DataUtil;

namespace ZenveTo.FloorPlanner.ObjectClasses
{
    public class Drag : Control, IDragControl
    {
        private Point _latestPoint;
        private bool _isInDragMode;
        private FloorObject _parent;
        private List<BFPoint> _points;
        private PointF[] _previousPoints;
        private DragType _type;
        private Direction _dragDirection = Direction.Both;
        private List<FloorObject> _parentObjects;   //Object parents to which point is connected.

        #region Constructor
        /// <summary>
        /// Drops the owner reference, the snapshot and the point list, clearing Points before its
        /// field is nulled; the lazy getters would rebuild empty collections if the handle were
        /// used afterwards.
        /// </summary>
        void DisposeAll()
        {
            try
            {
                _parent = null;
                _previousPoints = null;
                Points.Clear();
                _points = null;
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }

        /// <summary>
        /// Hides rather than overrides Control.Dispose, so this cleanup runs only when called
        /// through a Drag reference; the finally block still disposes the base control if
        /// DisposeAll throws.
        /// </summary>
        public new void Dispose()
        {
            try
            {
                DisposeAll();
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
            finally
            {
                base.Dispose(true);
            }
        }

        /// <summary>
        /// Handle side length in pixels, scaled by the owner's zoom. With tmpWidth 5, zoom 120
        /// gives 30, zoom 75 gives 20, and zoom 40 gives 8 * 5 * InchFactor rounded; without an
        /// owner, or on any exception, it falls back to 20.
        /// </summary>
        private int ControlWidth
        {
            get {
                int tmpWidth = 3 + FloorPlannerConstants.DragSeed;
                try
                {
                    if (ParentControl != null)
                    {
                        if (ParentControl.ZoomFactor >= 100f) return 6 * tmpWidth;
                        if (ParentControl.ZoomFactor < 100f && ParentControl.ZoomFactor >= 50f) return 4 * tmpWidth;
                        return (Convert.ToInt32(8 * tmpWidth * ParentControl.InchFactor));
                    }
                    else
                    {
                        return 4 * tmpWidth;
                    }
                }
                catch
                {
                    return 4 * tmpWidth;
                }
            }
        }

        /// <summary>
        /// Reapplies ControlWidth after a zoom change, since the size is otherwise computed only in
        /// the constructor and in the ParentControl setter.
        /// </summary>
        internal void ChangeWidthHeight()
        {
            Width = Height = ControlWidth;
        }

        public Drag(DragType type)
            : base()
        {
            // No owner is assigned yet, so this takes the 4 * tmpWidth fallback until
            // ParentControl is set.
            Width = Height = ControlWidth;
            BackColor = Color.Blue;
            Type = type;
        }
                
        internal DragType Type
        {
            get { return _type; }
            set { _type = value; }
        }
        #endregion

        /// <summary>
        /// Holds the previous points, in case the dragging is 
        /// in the old position.
        /// </summary>
        public PointF[] PreviousPoints
        {
            get
            {
                // Sized to the point count at first access; StorePoints nulls it first so that its
                // length matches Points at drag start.
                if (_previousPoints == null) _previousPoints = new PointF[Points.Count];
                return _previousPoints;
            }
            set
            {
                _previousPoints = value;
            }
        }

        public List<FloorObject> ParentObjects
    {
        get
        {
            if (_parentObjects == null) _parentObjects = new List<FloorObject>();
            return _parentObjects;
        }
        set
        {
            _parentObjects = value;
        }
    }
        /// <summary>
        /// Takes the snapshot at mouse down. It resets both collections through their setters so
        /// the lazy getters rebuild them, then records each point's DrawingPoint at the same index
        /// as in Points, which SetParentToPreviousPosition relies on.
        /// </summary>
        public void StorePoints()
        {
            ParentObjects = null;
            PreviousPoints = null;

            for (int i = 0; i < Points.Count; i++)
            {
                BFPoint tmpPoint = Points[i];
                if (tmpPoint.ParentWall != null)
                {
                    FloorObject tmpFO = tmpPoint.ParentWall.ParentObject;
                    if (tmpFO != null)
                    {
                        switch (tmpFO.ObjectType)
                        {
                            case FloorObjectType.BoxInfo:
                            case FloorObjectType.Door:
                            case FloorObjectType.Window:
                                // Only doors, windows and info boxes owning a point's wall are
                                // collected. Each is added once, and the handle's own owner never
                                // is, so these can be validated, resized and edited along with it.
                                if (!tmpFO.Equals(ParentControl) && !ParentObjects.Contains(tmpFO)) ParentObjects.Add(tmpFO);
                                break;
                        }
                    }
                }
                PreviousPoints[i] = tmpPoint.DrawingPoint;
            }
        }
        /// <summary>
        /// BFPoint list associated to the point.
        /// </summary>
        public List<BFPoint> Points
        {
            get {
                if (_points == null) _points = new List<BFPoint>();
                return _points;
            }
            set { _points = value; }
        }

        private Point LatestPoint
        {
            get { return _latestPoint; }
            set { _latestPoint = value; }
        }

        private bool IsInDragMode
        {
            get { return _isInDragMode; }
            set { _isInDragMode = value; }
        }

        public Direction DragDirection
        {
            get { return _dragDirection; }
            set { _dragDirection = value; }
        }
        /// <summary>
        /// Notifies when the mouse down is clicked on the drag.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            // Anchor for the offsets in OnMouseMove, in handle client coordinates; it is not
            // updated while dragging.
            LatestPoint = new Point(e.X, e.Y);
            IsInDragMode = true;
            // The snapshot must come before the owner notification and any move, so that a
            // rejected drag can be restored.
            StorePoints();
            ParentControl.OnMouseMoveStarted(this);
        }        

        /// <summary>
        /// For any reason if the parent control is required in the drag object.
        /// </summary>
        public FloorObject ParentControl
        {
            get
            {
                return _parent;
            }
            set
            {
                // A new owner means a different zoom for ControlWidth, so the size is recomputed;
                // a failure is logged and the old size is kept.
                _parent = value;
                try
                {
                    Width = Height = ControlWidth;
                }
                catch (Exception ex)
                {
                    ex.LogThis();
                }
            }
        }

        /// <summary>
        /// Notifies when th mouse move starts in the drag.
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);            
            try
            {
                if (IsInDragMode)
                {
                    bool canDrag = true;
                    // Only a CeilingHeight owner can veto the move, through its OnMouseMove
                    // result; for every other type the points always move. DragPoints calls the
                    // owner's OnMouseMove again after moving.
                    switch (ParentControl.ObjectType)
                    {
                        case FloorObjectType.CeilingHeight:
                            canDrag = ParentControl.OnMouseMove(this);
                            break;
                    }
                    if (canDrag)
                    {
                        // Offset from the mouse-down point: an anchor of (3,3) and a cursor at
                        // (7,1) give (4,-2).
                        Point tmpPoint = new Point(e.X - LatestPoint.X, e.Y - LatestPoint.Y);
                        DragPoints(tmpPoint, false);
                    }
                }
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }

        
        /// <summary>
        /// Drag points to new position.
        /// </summary>
        public void DragPoints(Point p, bool completeDragging)
        {
            try
            {
                foreach (BFPoint tmpPoint in Points)
                {
                    try
                    {
                        // Direction limits which axis moves. With p = (4,-2), Both adds 4 to X and
                        // subtracts 2 from Y, Horizontal changes only X by 4, and Vertical changes
                        // only Y by 2; any other value leaves the point unchanged.
                        switch (DragDirection)
                        {
                            case Direction.Both:
                                tmpPoint.X = tmpPoint.X + p.X;
                                tmpPoint.Y = tmpPoint.Y + p.Y;
                                break;
                            case Direction.Horizontal:
                                tmpPoint.X = tmpPoint.X + p.X;
                                break;
                            case Direction.Vertical:
                                tmpPoint.Y = tmpPoint.Y + p.Y;
                                break;

                        }
                         
                    }
                    catch (Exception ex)
                    {
                        ex.LogThis();
                    }
                }
                // After moving, the owner and its handles are refreshed and sizes are recomputed
                // without area, which is left to OnDragCompleted.
                ParentControl.OnMouseMove(this);
                ParentControl.SetSelectedProperties();
                ParentControl.SetControls();
                UpdateParentDimentions(false);
                Parent.Refresh();
            }            
            catch (Exception ex)
            {
                ex.LogThis();
            }
            finally
            {
                // Runs even when the move or the refresh threw, so a completing call always
                // validates and finalizes.
                if (completeDragging) OnDragCompleted();
            }
        }
        /// <summary>
        /// If dragging is moved parent object must be updated.
        /// </summary>
        private void UpdateParentDimentions(bool isUpdateSquareFeet)
        {
            try
            {
                // The owner comes first, then each object collected by StorePoints.
                UpdateParentDimentions(ParentControl, isUpdateSquareFeet);
                foreach (FloorObject tmpParentFO in ParentObjects) UpdateParentDimentions(tmpParentFO, isUpdateSquareFeet);
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }

        private void UpdateParentDimentions(FloorObject parentObject, bool isUpdateSquareFeet)
        {
            try
            {
                // The handle type picks which measure is recomputed: LeftTop (also the move
                // handle and the left and top handles), Width or Scale (also the right handle),
                // Length or Rotate (also the bottom handle). Other types skip this step but still
                // update children.
                switch (Type)
                {
                    case DragType.LeftTop:
                    case DragType.Normal:
                    case DragType.ResizeLeft:
                    case DragType.ResizeTop:
                        parentObject.UpdateLeftTop();
                        break;
                    case DragType.Width:
                    case DragType.Scale:
                    case DragType.ResizeRight:
                        parentObject.UpdateWidth();
                        break;
                    case DragType.Length:
                    case DragType.Rotate:
                    case DragType.ResizeBottom:
                        parentObject.UpdateLength();
                        break;
                }
                // Children are always refreshed as LeftTop, whatever this handle's type.
                parentObject.UpdateChildDimensions(DragType.LeftTop);
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
            finally
            {
                // Because this sits in finally, area and lattices are recomputed when requested
                // even if the dimension update threw.
                if (isUpdateSquareFeet) {
                    parentObject.SetPixelArea();
                    parentObject.FindLattices();
                }
            }
        }

        /// <summary>
        /// Notifies when the mouse up is finished.
        /// </summary>
        protected override void OnMouseUp(MouseEventArgs e)
        {
            OnDragCompleted();
            base.OnMouseUp(e);
        }

        /// <summary>
        /// If the on mouse up is not executed. Dragging must be completed using this method.
        /// </summary>
        public void OnDragCompleted()
        {
            try
            {              
                // Drag mode is cleared first so that later mouse moves stop shifting points.
                IsInDragMode = false;
                bool isValidated = ValidateParentObjects();
                // Points are restored before the refresh and the dimension update, so sizes and
                // area are computed from the accepted positions.
                if (!isValidated) SetParentToPreviousPosition();
                ParentControl.SetSelectedProperties();
                ParentControl.SetControls();
                Parent.Refresh();
                UpdateParentDimentions(true);
                // AfterEdit runs only for an accepted move; a reverted move only has its geometry
                // recomputed.
                if (isValidated) UpdateParent();
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }

        private bool ValidateParentObjects()
        {
            // The owner's OnDragComplete check comes first, and if it fails the collected objects
            // are not checked. Otherwise the first object whose ValidatePoints fails rejects the
            // whole drag.
            if (ParentControl.OnDragComplete(Type))
            {
                foreach (FloorObject tmpParentFO in ParentObjects)
                    if (!tmpParentFO.ValidatePoints())
                        return false;
                return true;
            }
            return false;
        }
        private void SetParentToPreviousPosition()
        {
            // Copies back by index, so Points must not have been replaced or reordered since
            // StorePoints; an empty snapshot restores nothing.
            for (int i = 0; i < PreviousPoints.Length; i++)
            {
                Points[i].X = PreviousPoints[i].X;
                Points[i].Y = PreviousPoints[i].Y;
            }
        }

        private void UpdateParent()
        {
            try
            {
                UpdateParent(ParentControl);
                foreach (FloorObject tmpParentFO in ParentObjects) UpdateParent(tmpParentFO);
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }

        private void UpdateParent(FloorObject parentObject)
        {
            try
            {
                // An overlapped group calls AfterEdit(false) on its children, not on itself.
                if (parentObject.ObjectType == FloorObjectType.OverlappedObjects)
                {
                    foreach (FloorObject tmpFO in parentObject.ChildObjects) tmpFO.AfterEdit(false);                    
                }
                else
                {
                    switch (Type)
                    {
                        // For a LeftTop or move handle only doors and windows get AfterEdit(true); every
                        // other handle type passes true for all objects.
                        case DragType.LeftTop:
                        case DragType.Normal:
                            switch (parentObject.ObjectType)
                            {
                                case FloorObjectType.Door:
                                case FloorObjectType.Window:                              
                                    parentObject.AfterEdit(true);
                                    break;
                                default:
                                    parentObject.AfterEdit(false);
                                    break;
                            }
                            break;
                        default:
                            parentObject.AfterEdit(true);
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }

        /// <summary>
        /// onpaint method to paint the black rectangle.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            // Draws the outline only; the blue fill comes from the BackColor set in the
            // constructor.
            e.Graphics.DrawRectangle(Pens.Black, 0, 0, Width - 1, Height - 1);
        }

        #region IDragControl
        /// <summary>
        /// The explicit IDragControl members forward to the Control properties, so callers holding
        /// the interface can position, size and show the handle directly.
        /// </summary>
        int IDragControl.Left
        {
            get
            {
                return Left;
            }
            set
            {
                Left = value;
            }
        }

        int IDragControl.Top
        {
            get
            {
                return Top;
            }
            set
            {
                Top = value;
            }
        }

        int IDragControl.Width
        {
            get
            {
                return Width;
            }
            set
            {
                Width = value;
            }
        }

        int IDragControl.Height
        {
            get
            {
                return Height;
            }
            set
            {
                Height = value;
            }
        }

        bool IDragControl.Visible
        {
            get
            {
                return Visible;
            }
            set
            {
                Visible = value;
            }
        }
        #endregion
    }
}
