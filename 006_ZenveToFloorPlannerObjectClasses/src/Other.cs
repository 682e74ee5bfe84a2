using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;


namespace ZenveTo.FloorPlanner.ObjectClasses
{
    /// <summary>
    /// Equipment of a kind that has no class of its own (hygrometers, sensors, ...): its kind is
    /// OtherType, and the sub-types offered for it are the equipment rows of that kind.
    /// </summary>
    public class Other : Equipment
    {
        private IEnumerable<DataRow> _typeNames;

        public Other(float left, float top, string text, float zoomFactor)
            : base("OTHER", left, top, text, zoomFactor)
        {
            this.BackgroundColor = BackColor;
        }

        public Other(string otherType, float left, float top, string text, float zoomFactor)
            : this(left, top, text, zoomFactor)
        {
            this.OtherType = otherType;
        }

        /// <summary>The kind of equipment (the equipment type name it was chosen under).</summary>
        public string OtherType { get; set; }

        /// <summary>The equipment rows of this kind; their EQUIP_NM values are the sub-types.</summary>
        [Browsable(false)]
        public IEnumerable<DataRow> TypeNames
        {
            get { return _typeNames ?? Enumerable.Empty<DataRow>(); }
        }

        /// <summary>Takes the equipment rows of this kind.</summary>
        public void SetProperties(IEnumerable<DataRow> rows)
        {
            _typeNames = rows == null ? null : rows.ToList();
        }

        protected override Color BackColor
        {
            get
            {
                if (Stopped)
                    return InActiveColor;
                return Color.Orange;
            }
        }

        public override void Draw(Graphics gr)
        {
            Draw(gr, BackColor, Color.Black, Color.Black);
        }

        protected override FloorObject CloneObject
        {
            get
            {
                Other other = new Other(OtherType, Walls[0].Start.X, Walls[0].Start.Y, Text, ZoomFactor);
                other.SetProperties(_typeNames);
                return other;
            }
        }

        [Browsable(false)]
        public override string MenuText
        {
            get
            {
                return (string.IsNullOrEmpty(OtherType) ? "Other" : OtherType) + " [" + Text + "]";
            }
        }
    }
}
