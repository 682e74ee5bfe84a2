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
    /// The selection box: dragged open on the floor with the mouse, it picks the objects that
    /// lie wholly inside it (its ChildObjects), which can then be moved, copied or deleted
    /// together. It also moves the whole plan to make room at the left or top.
    /// The picked objects are only listed here; they keep their own parents and identities.
    /// </summary>
    public class Dummy : FloorObject
    {
        #region Constructor

        public Dummy(float zoomFactor)
        {
            ZoomFactor = zoomFactor;
        }

        #endregion

        #region Properties

        [Browsable(false)]
        public override FloorObjectType ObjectType
        {
            get { return FloorObjectType.None; }
        }

        [Browsable(false)]
        public override string MenuText
        {
            get { return "Selection"; }
        }

        /// <summary>Whether the box is shown (and being dragged open).</summary>
        public bool Visible { get; set; }

        #endregion

        #region Box

        /// <summary>Shows the box between the point where the mouse went down and where it is now.</summary>
        public void Show(Point startPoint, Point endPoint)
        {
            Rectangle box = GetBox(startPoint, endPoint);
            ChangePosition(box.Left, box.Top, box.Width, box.Height);
            Visible = true;
        }

        /// <summary>Places the box; a box of no size has no walls.</summary>
        public void ChangePosition(int left, int top, int width, int height)
        {
            try
            {
                foreach (Wall wall in Walls)
                    wall.Dispose();
                Walls.Clear();
                Points = null;
                if (width > 0 && height > 0)
                    CreateWalls(left, top, width, height);
                else
                    Closed = false;
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }

        /// <summary>
        /// Picks the objects of the surface that lie wholly inside the box between the two points;
        /// the box then shrinks to fit them and is selected, so that its handle moves them all.
        /// </summary>
        public void AddObjects(Point startPoint, Point endPoint)
        {
            try
            {
                ChildObjects.Clear();
                Rectangle box = GetBox(startPoint, endPoint);
                foreach (FloorObject floorObject in TopLevelObjects)
                {
                    floorObject.CalculateMinAndMaxPoints(false);
                    if (floorObject.Walls.Count > 0 &&
                        box.Contains(Point.Round(floorObject.MinimumPoint)) && box.Contains(Point.Round(floorObject.MaximumPoint)))
                        ChildObjects.Add(floorObject);
                }
                if (ChildObjects.Count > 0)
                {
                    FitToChildObjects();
                    Selected = true;
                }
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }

        /// <summary>
        /// Moves every object of the surface by a distance (in pixels) and stores the moved
        /// ones: this makes room at the left or top of the plan.
        /// </summary>
        public void SelectAllAndDrag(Point distance)
        {
            try
            {
                ChildObjects.Clear();
                ChildObjects.AddRange(TopLevelObjects);
                foreach (FloorObject floorObject in ChildObjects)
                {
                    floorObject.Drag(new PointF(distance.X, distance.Y), true);
                    floorObject.SaveDirty(false);
                }
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }

        /// <summary>The objects of the surface that sit on no other object.</summary>
        private List<FloorObject> TopLevelObjects
        {
            get
            {
                List<FloorObject> objects = new List<FloorObject>();
                if (ParentControl == null || ParentControl.FloorObjects == null) return objects;
                foreach (FloorObject floorObject in ParentControl.FloorObjects)
                {
                    switch (floorObject.ObjectType)
                    {
                        case FloorObjectType.IrregularShape:
                        case FloorObjectType.DryingChamber:
                        case FloorObjectType.Stairway:
                        case FloorObjectType.Line:
                        case FloorObjectType.Text:
                        case FloorObjectType.Image:
                            if (!objects.Contains(floorObject)) objects.Add(floorObject);
                            break;
                    }
                }
                return objects;
            }
        }

        private void FitToChildObjects()
        {
            float minX = float.MaxValue, minY = float.MaxValue, maxX = float.MinValue, maxY = float.MinValue;
            foreach (FloorObject floorObject in ChildObjects)
            {
                floorObject.CalculateMinAndMaxPoints(false);
                minX = Math.Min(minX, floorObject.MinimumPoint.X);
                minY = Math.Min(minY, floorObject.MinimumPoint.Y);
                maxX = Math.Max(maxX, floorObject.MaximumPoint.X);
                maxY = Math.Max(maxY, floorObject.MaximumPoint.Y);
            }
            ChangePosition((int)minX, (int)minY, (int)Math.Ceiling(maxX - minX), (int)Math.Ceiling(maxY - minY));
        }

        private static Rectangle GetBox(Point p1, Point p2)
        {
            return Rectangle.FromLTRB(Math.Min(p1.X, p2.X), Math.Min(p1.Y, p2.Y), Math.Max(p1.X, p2.X), Math.Max(p1.Y, p2.Y));
        }

        #endregion

        #region Drawing

        /// <summary>A dashed box; the picked objects are outlined as selected.</summary>
        public override void Draw(Graphics gr)
        {
            try
            {
                if (!Visible || Walls.Count == 0) return;
                using (Pen pen = new Pen(FloorPlannerCommonUtil.SelectedColor) { DashStyle = DashStyle.Dash })
                    gr.DrawPolygon(pen, PointArray);
                foreach (FloorObject floorObject in ChildObjects)
                    floorObject.DrawObjectLines(gr);
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }

        public override void FillWalls(Graphics gr)
        {
        }

        public override void DrawWidths(Graphics gr)
        {
        }

        public override void DrawText(Graphics gr)
        {
        }

        /// <summary>The box is moved with its move handle only.</summary>
        public override void AssociateResizableControls()
        {
            AddDragControl();
            HideDragControls();
        }

        public override void SetControls()
        {
            SetDragControl();
        }

        #endregion

        #region Dispose

        /// <summary>Lets go of the picked objects (they are not disposed) and of the box.</summary>
        public override void Dispose()
        {
            ChildObjects.Clear();
            Visible = false;
            base.Dispose();
        }

        #endregion
    }
}
