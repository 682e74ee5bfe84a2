/*
 * Shows a Stairway in a property grid. Colour, name, note, pricing category, class and direction
 * are written straight to the stairway, while height, width and length are read-only
 * Dimension<string> entries grouped under Dimensions. Enum entries use BFEnumConverter.
 */
using System.ComponentModel;
using System.Drawing.Design;
using System.Runtime.CompilerServices;
using ZenveTo.ExpandableObjects;
using ZenveTo.FloorPlanner.DataUtil;


namespace ZenveTo.FloorPlanner.ObjectClasses
{
    public class StairEditableProperties
    {
        /// <summary>
        /// Backing field set only by the constructor, so every entry works on the same stairway.
        /// </summary>
        private Stairway _currentObject;
        public StairEditableProperties(Stairway stair)
        {
            CurrentObject = stair;
        }

        private Stairway CurrentObject
        {
            get
            {
                return _currentObject;
            }
            set
            {
                _currentObject = value;
            }
        }

        [Browsable(true)]
        [Description("Background color of the component")]
        [DisplayName("Background Color")]
        public System.Drawing.Color BackColor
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
        
        /// <summary>
        /// Edited in the grid through TextEditor instead of a plain inline text box.
        /// </summary>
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
        /// The member name PricilngClass matches the stairway's member of the same name, which it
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

        /// <summary>
        /// Only the three dimension entries carry Category("Dimensions"). The rest have no
        /// category, so a grid grouped by category puts them in its default Misc group.
        /// </summary>
        [Category("Dimensions")]
        [Browsable(true)]
        [Description("Distance from ceiling")]
        [TypeConverter(typeof(ExpandableObjectConverter))]
        [DisplayName("Height")]
        public Dimension<string> CeilingHeight
        {
            // Named CeilingHeight here but read from the stairway's StariHeight. Synchronized
            // locks this wrapper for the read.
            [MethodImpl(MethodImplOptions.Synchronized)]
            get
            {
                return CurrentObject.StariHeight;
            }
        }

        [Category("Dimensions")]
        [Browsable(true)]
        [Description("Width of the stair")]
        [TypeConverter(typeof(ExpandableObjectConverter))]
        [DisplayName("Width")]
        public Dimension<string> StariWidth
        {
            // Has no setter, so the width changes only through the returned object's own members.
            // Synchronized locks this wrapper for the read.
            [MethodImpl(MethodImplOptions.Synchronized)]
            get
            {
                return CurrentObject.StariWidth;
            }
        }

        [Category("Dimensions")]
        [Browsable(true)]
        [Description("Length of the stair")]
        [TypeConverter(typeof(ExpandableObjectConverter))]
        [DisplayName("Length")]
        public Dimension<string> StariLength
        {
            // Read-only like the width, with the same lock on this wrapper.
            [MethodImpl(MethodImplOptions.Synchronized)]
            get
            {
                return CurrentObject.StariLength;
            }
        }

        [Browsable(true)]
        [Description("Direction")]
        [TypeConverter(typeof(BFEnumConverter))]
        [DisplayName("Direction")]
        public StairDirection Direction
        {
            // Written straight to the stairway; BFEnumConverter supplies the choices shown in the
            // grid.
            get
            {
                return CurrentObject.Direction;
            }
            set
            {
                CurrentObject.Direction = value;
            }
        }
    }
}
