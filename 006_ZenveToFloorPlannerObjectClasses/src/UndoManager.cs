#region Using directives

using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

using ZenveTo.FloorPlanner.DataUtil;

#endregion

namespace ZenveTo.FloorPlanner.ObjectClasses
{
    /// <summary>Handler of the undo events: the item being pushed or undone.</summary>
    public delegate void UndoEventHandler(object sender, UndoItem item);

    /// <summary>
    /// One change that can be undone: the objects it touched with the positions of their corners
    /// before the change, the zoom at that time, and for a rotation or reflection the point,
    /// angle and direction that undo it.
    /// </summary>
    public class UndoItem
    {
        #region Constructors

        /// <summary>A change of zoom only.</summary>
        public UndoItem(float zoomFactor)
        {
            ZoomFactor = zoomFactor;
            ChangedObjects = new List<FloorObject>();
            ChangedPoints = new List<BFPoint>();
            PreviousPoints = new List<PointF>();
        }

        /// <summary>A change of objects: the corners of each (and of its children) are recorded as they are now.</summary>
        public UndoItem(float zoomFactor, UnDoTypes undoType, List<FloorObject> changedObjects)
            : this(zoomFactor)
        {
            UndoType = undoType;
            if (changedObjects == null) return;
            ChangedObjects.AddRange(changedObjects);
            foreach (FloorObject floorObject in changedObjects)
                RecordPoints(floorObject);
        }

        #endregion

        #region Properties

        public float ZoomFactor { get; private set; }

        public UnDoTypes UndoType { get; private set; }

        public List<FloorObject> ChangedObjects { get; private set; }

        /// <summary>The corners of the changed objects, matched by index with PreviousPoints.</summary>
        public List<BFPoint> ChangedPoints { get; private set; }

        /// <summary>Where each of ChangedPoints was before the change.</summary>
        public List<PointF> PreviousPoints { get; private set; }

        /// <summary>The point a rotation turned about or a reflection mirrored on.</summary>
        public PointF TransformationPoint { get; set; }

        /// <summary>The direction of a reflection.</summary>
        public Direction Direction { get; set; }

        /// <summary>The angle of a rotation, in degrees (0 for any other change).</summary>
        public int Theta { get; set; }

        #endregion

        #region Methods

        private void RecordPoints(FloorObject floorObject)
        {
            foreach (Wall wall in floorObject.Walls)
                RecordPoint(wall.Start, wall.End);
            foreach (FloorObject child in floorObject.ChildObjects)
                foreach (Wall wall in child.Walls)
                    RecordPoint(wall.Start, wall.End);
        }

        private void RecordPoint(params BFPoint[] points)
        {
            foreach (BFPoint point in points)
            {
                if (point == null || ChangedPoints.Contains(point)) continue;
                ChangedPoints.Add(point);
                PreviousPoints.Add(new PointF(point.X, point.Y));
            }
        }

        /// <summary>Whether the change touched the object.</summary>
        internal bool References(FloorObject floorObject)
        {
            return ChangedObjects.Contains(floorObject);
        }

        #endregion
    }

    /// <summary>
    /// The undo list of the floor-planner surface: changes are pushed before they happen and
    /// undone last first. The surface does the undoing in its BeforeUndo/AfterUndo handlers
    /// (restoring positions, re-creating deleted objects, or FloorPlannerManager.UndoRotation and
    /// UndoReflection), and uses OnPush to enable its undo button.
    /// </summary>
    public class UndoManager
    {
        #region Variables

        private readonly List<UndoItem> _items = new List<UndoItem>();

        #endregion

        #region Events

        public event UndoEventHandler OnPush;
        public event UndoEventHandler BeforeUndo;
        public event UndoEventHandler AfterUndo;

        #endregion

        #region Properties

        /// <summary>Number of changes that can be undone.</summary>
        public int Count
        {
            get { return _items.Count; }
        }

        #endregion

        #region Methods

        /// <summary>Records a change of zoom.</summary>
        public void Push(float zoomFactor)
        {
            Push(new UndoItem(zoomFactor));
        }

        /// <summary>Records the objects as they are before a change.</summary>
        public void Push(float zoomFactor, UnDoTypes undoType, List<FloorObject> floorObjects)
        {
            Push(new UndoItem(zoomFactor, undoType, floorObjects));
        }

        public void Push(UndoItem item)
        {
            try
            {
                if (item == null) return;
                _items.Add(item);
                if (OnPush != null)
                    OnPush(this, item);
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }

        /// <summary>Undoes the last change: it leaves the list and the handlers restore it.</summary>
        public void Undo()
        {
            try
            {
                if (_items.Count == 0) return;
                UndoItem item = _items[_items.Count - 1];
                _items.RemoveAt(_items.Count - 1);
                if (BeforeUndo != null)
                    BeforeUndo(this, item);
                if (AfterUndo != null)
                    AfterUndo(this, item);
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }

        /// <summary>
        /// Forgets the changes recorded for a room while it was drawn wall by wall, once it is
        /// complete (or dropped), so that undo cannot take it apart again.
        /// </summary>
        public void ClearReferences(IrregularShape shape)
        {
            _items.RemoveAll(item => item.References(shape));
        }

        #endregion
    }
}
