#region Using directives

using System;
using System.ComponentModel;
using System.Drawing;

using ZenveTo.FloorPlanner.DataUtil;

#endregion

namespace ZenveTo.FloorPlanner.ObjectClasses
{
    /// <summary>
    /// What a room and a stairway share: name and note, floor colour, the pricing class and
    /// category (IICRC), and the affected share of the walls' length and of the floor area.
    /// </summary>
    public abstract class RoomObject : FloorObject
    {
        [Browsable(false)]
        public long Id { get; set; }

        public string Name
        {
            get { return Text; }
            set
            {
                Text = value;
                UpdateAndRefresh(true);
            }
        }

        public string Note
        {
            get { return Description; }
            set
            {
                Description = value;
                UpdateAndRefresh(true);
            }
        }

        public Color BackColor
        {
            get { return BackgroundColor; }
            set
            {
                BackgroundColor = value;
                UpdateAndRefresh(true);
            }
        }

        public Categories PricingCategory { get; set; }

        public Classes PricilngClass { get; set; }

        [Browsable(false)]
        public Categories Category
        {
            get { return PricingCategory; }
            set { PricingCategory = value; }
        }

        [Browsable(false)]
        public Classes Class
        {
            get { return PricilngClass; }
            set { PricilngClass = value; }
        }

        /// <summary>Affected share of the walls' length, in percent.</summary>
        [Browsable(false)]
        public float AffectedLinearFeetPercent { get; set; }

        /// <summary>Affected share of the floor area, in percent.</summary>
        [Browsable(false)]
        public float AffectedSquareFeetPercent { get; set; }

        /// <summary>The length of all walls together.</summary>
        [Browsable(false)]
        public FloorObjectDimension LinearFeet
        {
            get
            {
                FloorObjectDimension length = new FloorObjectDimension(ZoomFactor);
                float pixels = 0;
                foreach (Wall wall in Walls)
                {
                    wall.ChangeWidth();
                    pixels += wall.Width.Pixel;
                }
                length.Pixel = pixels;
                return length;
            }
        }

        /// <summary>The affected length of the walls (AffectedLinearFeetPercent of LinearFeet).</summary>
        [Browsable(false)]
        public FloorObjectDimension AffectedLinearFeet
        {
            get
            {
                FloorObjectDimension affected = new FloorObjectDimension(ZoomFactor);
                affected.TotalInches = LinearFeet.TotalInches * AffectedLinearFeetPercent / 100f;
                return affected;
            }
            set
            {
                float total = LinearFeet.TotalInches;
                AffectedLinearFeetPercent = total > 0 && value != null ? value.TotalInches * 100f / total : 0;
            }
        }

        /// <summary>The affected floor area (AffectedSquareFeetPercent of Area; Dimension holds square feet).</summary>
        [Browsable(false)]
        public FloorObjectDimension AffectedSquareFeet
        {
            get
            {
                FloorObjectDimension affected = new FloorObjectDimension(ZoomFactor);
                affected.Dimension = Area.Dimension * AffectedSquareFeetPercent / 100f;
                return affected;
            }
            set
            {
                float total = Area.Dimension;
                AffectedSquareFeetPercent = total > 0 && value != null ? value.Dimension * 100f / total : 0;
            }
        }

        /// <summary>Hit test that picks a child (door, window, opening) first when asked.</summary>
        public virtual bool Select(Point p, bool selectChildObjects)
        {
            return Select(new PointF(p.X, p.Y));
        }

        /// <summary>Forgets a picked wall, so that the handles act on the whole object again.</summary>
        public virtual void ResetWallSelection()
        {
        }
    }
}
