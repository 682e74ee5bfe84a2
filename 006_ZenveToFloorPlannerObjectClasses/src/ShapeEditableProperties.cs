/*
 * Shows an IrregularShape in a property grid. Background colour, name, note, the angle-display
 * flag, pricing category and class are written straight to the shape, while the ceiling height is
 * a read-only Dimension<string> the grid can expand. Enum entries use BFEnumConverter, and the
 * note opens in TextEditor.
 */
using System.ComponentModel;
using System.Drawing.Design;
using System.Runtime.CompilerServices;
using ZenveTo.ExpandableObjects;
using ZenveTo.FloorPlanner.DataUtil;
using Color = System.Drawing.Color;


namespace ZenveTo.FloorPlanner.ObjectClasses
{
    public class ShapeEditableProperties
    {
        /// <summary>
        /// Backing field set only by the constructor, so every entry reads and writes the same
        /// shape for the wrapper's whole life.
        /// </summary>
        private IrregularShape _shape;
        public ShapeEditableProperties(IrregularShape shape)
        {
            CurrentObject = shape;
        }

        private IrregularShape CurrentObject
        {
            get
            {
                return _shape;
            }
            set
            {
                _shape = value;
            }
        }

        [Browsable(true)]
        [Description("Background color of the component")]
        [DisplayName("Background Color")]
        public Color BackColor
        {
            get
            {
                return CurrentObject.BackColor;
            }
            set
            {
                CurrentObject.BackColor = value;
            }
        }

        [Browsable(true)]
        [Description("Name of the area")]
        [DisplayName("Area Name")]
        public string Name
        {
            get
            {
                return CurrentObject.Name;
            }
            set
            {
                CurrentObject.Name = value;
            }
        }

        [Browsable(true)]
        [Description("Note of the area")]
        [DisplayName("Note")]
        [Editor(typeof(TextEditor), typeof(UITypeEditor))]
        public string Note
        {
            get
            {
                return CurrentObject.Note;
            }
            set
            {
                CurrentObject.Note = value;
            }
        }

        [Browsable(true)]
        [Description("Display angle between walls")]
        [DisplayName("Display Angles")]
        public bool DisplayAngles
        {
            // Only sets the shape's flag; how angles appear depends on how the shape draws itself.
            get
            {
                return CurrentObject.DisplayAngles;
            }
            set
            {
                CurrentObject.DisplayAngles = value;
            }
        }

        [Browsable(true)]
        [Description("Category")]
        [DisplayName("Category")]
        [TypeConverter(typeof(BFEnumConverter))]
        public Categories PricingCategory
        {
            get
            {
                return CurrentObject.PricingCategory;
            }
            set
            {
                CurrentObject.PricingCategory = value;
            }
        }

        /// <summary>
        /// The member name PricilngClass matches the shape's member of the same name, which it
        /// reads and writes.
        /// </summary>
        [Browsable(true)]
        [Description("Class")]
        [DisplayName("Class")]
        [TypeConverter(typeof(BFEnumConverter))]
        public Classes PricilngClass
        {
            get
            {
                return CurrentObject.PricilngClass;
            }
            set
            {
                CurrentObject.PricilngClass = value;
            }
        }

        [Browsable(true)]
        [Description("Height")]
        [TypeConverter(typeof(ExpandableObjectConverter))]
        [DisplayName("Height")]
        public Dimension<string> CeilingHeight
        {
            // Has no setter, and Synchronized locks this wrapper for the read. Changes go through
            // the returned Dimension's own members.
            [MethodImpl(MethodImplOptions.Synchronized)]
            get
            {
                return CurrentObject.CeilingHeight;
            }
        }
    }
}
