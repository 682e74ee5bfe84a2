/*
 * Represents a drying chamber as an irregular shape tagged "DC" with an AliceBlue background. A
 * closed chamber is filled, captioned and outlined; while it is still open, only its walls are
 * drawn in red with their widths. After a drag, OnDragComplete checks every wall point against
 * ChamberAreas and then redisplays the controls. When a single wall is selected, the drag control
 * moves only that wall, at right angles to it.
 */
using System;
using System.Collections.Generic;
using ZenveTo.FloorPlanner.DataUtil;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace ZenveTo.FloorPlanner.ObjectClasses
{
    public class DryingChamber : IrregularShape
    {
        private List<FloorObject> _chamberAreas;

        public DryingChamber(float zoomFactor)
            : base(zoomFactor)
        {
            AreaType = "DC";
            this.BackgroundColor = Color.AliceBlue;
        }

        public DryingChamber(int left, int top, float width, float length, string caption, float zoomFactor)
            : base(left, top, width, length, caption, zoomFactor)
        {
            AreaType = "DC";
            this.BackgroundColor = Color.AliceBlue;
        }


        #region Draw Methods
        public override void Draw(Graphics gr)
        {
            if (Walls.Count > 0)
            {
                if (this.Closed)
                {
                    this.Draw(gr, this.BackgroundColor);
                    // The caption font is 6 pt larger than the current font, bold and underlined,
                    // and is disposed right after the text is drawn.
                    using (Font textFont = new Font(CurrentFont.Name, CurrentFont.Size + 6f, FontStyle.Bold | FontStyle.Underline))
                        this.DrawText(gr, Color.Gray, textFont);
                    this.DrawWalls(gr);
                }
                else
                {
                    foreach (Wall wall in Walls)
                    {
                        wall.DrawWall(gr, Color.Red);
                        wall.WriteWidth(gr, true);
                    }
                }
            }
        }
        #endregion

        #region Properties
        public override FloorObjectType ObjectType
        {
            get { return FloorObjectType.DryingChamber; }
        }
        #endregion

        public override void FillWalls(System.Drawing.Graphics gr)
        {
            // Uses a transparent fill for the wall bodies.
            base.FillWalls(gr, Color.Transparent);        
        }

        public override void AddDragControl()
        {
            try
            {
                // With no selected wall, the base behaviour applies.
                if (SelectedWall == null)
                    base.AddDragControl();
                else
                {
                    DragControl.ParentControl = this;
                    DragControl.Points = null;

                    // A horizontal wall moves vertically and a vertical wall horizontally, so the
                    // wall keeps its direction while it is dragged.
                    switch (SelectedWall.Direction)
                    {
                        case Direction.Horizontal:
                            DragControl.DragDirection = Direction.Vertical;
                            break;
                        case Direction.Vertical:
                            DragControl.DragDirection = Direction.Horizontal;
                            break;
                        default:
                            DragControl.DragDirection = Direction.None;
                            break;
                    }

                    // Only the selected wall's points are given to the drag control.
                    List<Wall> walls = new List<Wall>();
                    walls.Add(SelectedWall);
                    foreach(Wall wall in walls)
                        AddWallPointsToDragControl(wall, DragControl);
                }
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }

        public List<FloorObject> ChamberAreas
        {
            get
            {
                // Created lazily; assigning null is allowed, and the next read creates an empty
                // list again.
                if (_chamberAreas == null)
                    _chamberAreas = new List<FloorObject>();
                return _chamberAreas;
            }
            set { _chamberAreas = value; }
        }
        [Browsable(false)]
        public override string MenuText
        {
            get
            {
                // Returns the trimmed caption, or "DC" when the caption is blank.
                if (!Text.Trim().Equals(""))
                    return Text.Trim();

                return "DC";
            }
        }

        /// <summary>
        /// The validation result is returned after the controls are redisplayed, so they are
        /// refreshed whether or not the new points are valid.
        /// </summary>
        internal override bool OnDragComplete(DragType dragType)
        {
            bool ok = ValidatePoints();
            ShowDragControls();
            SetControls();
            return ok;
        }


        /// <summary>
        /// Returns false at the first wall point that ValidateIntersection flags. An exception is
        /// logged and the method returns true.
        /// </summary>
        internal override bool ValidatePoints()
        {
            try
            {
                foreach (Wall wall in Walls)
                {
                    foreach (PointF point in wall.Points)
                    {
                        bool status = ValidateIntersection(point);
                        if (status)
                            return false;
                    }
                }
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }

            return true;
        }

        /// <summary>
        /// Returns true as soon as the point lies outside any one of the areas, so a point passes
        /// only if it is inside every area. With no areas, every point passes.
        /// </summary>
        private bool ValidateIntersection(PointF point)
        {

            bool valid = false;
            foreach (FloorObject floorObject in ChamberAreas)
            {
                if (!floorObject.IsPointInsideTheArea(point))
                {
                    valid = true;
                    break;
                }
            }
            return valid;
        }
    }
}
