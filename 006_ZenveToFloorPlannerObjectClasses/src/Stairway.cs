#region Using directives

using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;

using ZenveTo.FloorPlanner.DataUtil;

#endregion

namespace ZenveTo.FloorPlanner.ObjectClasses
{
    /// <summary>
    /// A stairway: a rectangle of four walls (top, right, bottom, left) with its steps drawn
    /// across the run and an arrow that shows whether it goes up, down or both. Width, length
    /// and height are edited in feet and inches in the property view.
    /// </summary>
    public class Stairway : RoomObject, IDimension
    {
        #region Variables

        /// <summary>Depth of one tread, in inches, when the number of steps is not set.</summary>
        private const float TreadInches = 10f;

        private Dimension<string> _height;
        private Dimension<string> _width;
        private Dimension<string> _length;
        private StairDirection _direction = StairDirection.Vertical;

        #endregion

        #region Constructor

        /// <summary>A stairway at a corner (pixels) with a width and length in feet.</summary>
        public Stairway(float left, float top, float width, float length, string caption, float zoomFactor)
        {
            ZoomFactor = zoomFactor;
            Text = caption;
            Font = new Font("Verdana", 8, FontStyle.Bold);
            BackgroundColor = Color.White;
            Type = StairType.Up;
            CreateWalls(left, top, new FloorObjectDimension(width, zoomFactor).Pixel, new FloorObjectDimension(length, zoomFactor).Pixel);
        }

        #endregion

        #region Properties

        [Browsable(false)]
        public override FloorObjectType ObjectType
        {
            get { return FloorObjectType.Stairway; }
        }

        [Browsable(false)]
        public override string MenuText
        {
            get { return string.IsNullOrEmpty(Text.Trim()) ? "Stair" : Text.Trim(); }
        }

        /// <summary>Number of steps; when 0 they are drawn one tread (10") apart.</summary>
        [Browsable(false)]
        public int Steps { get; set; }

        [Browsable(false)]
        public StairType Type { get; set; }

        /// <summary>The way the run goes: Vertical climbs along the length, Horizontal along the width.</summary>
        public StairDirection Direction
        {
            get { return _direction; }
            set
            {
                _direction = value;
                UpdateAndRefresh(true);
            }
        }

        /// <summary>Height of the stairway (its AreaHeight), in feet and inches.</summary>
        public Dimension<string> StariHeight
        {
            get
            {
                if (_height == null) _height = new Dimension<string>(this, string.Empty, FloorPlannerConstants.CON_HEIGHT);
                _height.Initialize(Dimensions.AreaHeight.Feet, Dimensions.AreaHeight.Inch);
                return _height;
            }
        }

        /// <summary>Width of the stairway (left to right), in feet and inches.</summary>
        public Dimension<string> StariWidth
        {
            get
            {
                if (_width == null) _width = new Dimension<string>(this, string.Empty, FloorPlannerConstants.CON_WIDTH);
                _width.Initialize(Dimensions.Width.Feet, Dimensions.Width.Inch);
                return _width;
            }
        }

        /// <summary>Length of the stairway (top to bottom), in feet and inches.</summary>
        public Dimension<string> StariLength
        {
            get
            {
                if (_length == null) _length = new Dimension<string>(this, string.Empty, FloorPlannerConstants.CON_LENGTH);
                _length.Initialize(Dimensions.Length.Feet, Dimensions.Length.Inch);
                return _length;
            }
        }

        #endregion

        #region IDimension Members

        /// <summary>
        /// An edit of the width or length resizes the rectangle from its top-left corner (undone
        /// when the new outline is not valid); an edit of the height is stored. Each is saved.
        /// </summary>
        public void OnDimensionChange<tagType>(Dimension<tagType> obj)
        {
            try
            {
                FloorObjectDimension size = new FloorObjectDimension(ZoomFactor);
                size.TotalInches = obj.TotalInches;
                switch (obj.Code)
                {
                    case FloorPlannerConstants.CON_HEIGHT:
                        Dimensions.AreaHeight.TotalInches = obj.TotalInches;
                        break;
                    case FloorPlannerConstants.CON_WIDTH:
                    case FloorPlannerConstants.CON_LENGTH:
                        if (size.Pixel < 1) return;
                        BeforeDimensionChange();
                        SizeF current = new SizeF(Dimensions.Width.Pixel, Dimensions.Length.Pixel);
                        SizeF wanted = obj.Code == FloorPlannerConstants.CON_WIDTH
                            ? new SizeF(size.Pixel, current.Height) : new SizeF(current.Width, size.Pixel);
                        SetWidthHeight(wanted);
                        if (!ValidatePoints())
                            SetWidthHeight(current);
                        break;
                    default:
                        return;
                }
                UpdateAndRefresh(true);
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }

        #endregion

        #region Drawing

        public override void Draw(Graphics gr)
        {
            Draw(gr, BackgroundColor, Color.Black);
        }

        public override void DrawFadedObject(Graphics gr)
        {
            Draw(gr, Color.WhiteSmoke, Color.Silver);
        }

        /// <summary>Floor, wall bands, the steps across the run, the arrow of the run and the name.</summary>
        private void Draw(Graphics gr, Color backColor, Color lineColor)
        {
            try
            {
                if (Walls.Count < 4) return;
                FillWalls(gr, backColor);
                FillWalls(gr);
                DrawWalls(gr);
                CalculateMinAndMaxPoints(false);
                RectangleF box = RectangleF.FromLTRB(MinimumPoint.X, MinimumPoint.Y, MaximumPoint.X, MaximumPoint.Y);
                bool vertical = Direction == StairDirection.Vertical;
                float run = vertical ? box.Height : box.Width;
                int steps = Steps > 0 ? Steps : Math.Max(1, (int)(run / (TreadInches * InchFactor)));
                using (Pen pen = new Pen(lineColor))
                {
                    for (int i = 1; i < steps; i++)
                    {
                        float d = run * i / steps;
                        if (vertical) gr.DrawLine(pen, box.Left, box.Top + d, box.Right, box.Top + d);
                        else gr.DrawLine(pen, box.Left + d, box.Top, box.Left + d, box.Bottom);
                    }
                    PointF from = vertical ? new PointF(box.Left + box.Width / 2, box.Bottom) : new PointF(box.Left, box.Top + box.Height / 2);
                    PointF to = vertical ? new PointF(box.Left + box.Width / 2, box.Top) : new PointF(box.Right, box.Top + box.Height / 2);
                    if (Type == StairType.Down)
                    {
                        PointF t = from; from = to; to = t;
                    }
                    pen.CustomEndCap = new AdjustableArrowCap(4, 4);
                    if (Type == StairType.Both) pen.CustomStartCap = new AdjustableArrowCap(4, 4);
                    gr.DrawLine(pen, from, to);
                }
                if (Selected) DrawObjectLines(gr);
                DrawText(gr);
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }

        #endregion

        #region Selection

        /// <summary>Hit test: a door or window of the stairway first (when asked), then the stairway itself.</summary>
        public bool Select(Point p, bool selectChildObjects)
        {
            try
            {
                PointF point = new PointF(p.X, p.Y);
                SelectedChildObject = null;
                if (selectChildObjects)
                {
                    FloorObject child = ChildObjects.FirstOrDefault(c => !(c is SquareBracket) && c.Select(point));
                    if (child != null)
                    {
                        SelectedChildObject = child;
                        return true;
                    }
                }
                return Select(point);
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
            return false;
        }

        #endregion

        #region Copy

        public override FloorObject Clone(FloorObject parentObject)
        {
            try
            {
                Stairway clone = new Stairway(Left, Top, Dimensions.Width.Dimension, Dimensions.Length.Dimension, Text, ZoomFactor);
                clone.Steps = Steps;
                clone.Type = Type;
                clone._direction = _direction;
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
