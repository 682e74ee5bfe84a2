#region Using directives

using System.ComponentModel;
using System.Drawing;
using System.Linq;

using ZenveTo.FloorPlanner.DataUtil;

#endregion

namespace ZenveTo.FloorPlanner.ObjectClasses
{
    /// <summary>
    /// What rooms and stairways share: name, note, colour, the pricing class and category, the
    /// affected parts of floor and walls, and the wall that is picked for editing.
    /// </summary>
    public abstract class RoomObject : FloorObject
    {
        #region Properties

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

        /// <summary>The length of all the walls together.</summary>
        [Browsable(false)]
        public FloorObjectDimension LinearFeet
        {
            get
            {
                FloorObjectDimension length = new FloorObjectDimension(ZoomFactor);
                length.TotalInches = Walls.Sum(w => w.Width.TotalInches);
                return length;
            }
        }

        [Browsable(false)]
        public FloorObjectDimension AffectedLinearFeet { get; set; }

        [Browsable(false)]
        public FloorObjectDimension AffectedSquareFeet { get; set; }

        [Browsable(false)]
        public float AffectedLinearFeetPercent { get; set; }

        [Browsable(false)]
        public float AffectedSquareFeetPercent { get; set; }

        /// <summary>The wall that the user picked; the handles then move that wall only.</summary>
        [Browsable(false)]
        public virtual Wall SelectedWall { get; set; }

        #endregion

        #region Methods

        /// <summary>Drops the picked wall, so that the whole object is selected again.</summary>
        public void ResetWallSelection()
        {
            SelectedWall = null;
            if (ParentControl != null)
                ParentControl.Refresh();
        }

        /// <summary>Copies the shared values into a clone.</summary>
        protected void CloneRoomProperties(RoomObject clone)
        {
            clone.Id = Id;
            clone.PricingCategory = PricingCategory;
            clone.PricilngClass = PricilngClass;
            clone.AffectedLinearFeetPercent = AffectedLinearFeetPercent;
            clone.AffectedSquareFeetPercent = AffectedSquareFeetPercent;
            clone.DBFactory = DBFactory;
        }

        #endregion
    }
}
