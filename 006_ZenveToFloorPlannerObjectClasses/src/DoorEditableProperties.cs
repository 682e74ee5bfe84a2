/*
 * Shows a Door in a property grid as four entries, each reading from or writing straight to the
 * wrapped door. The door type is shown as the DoorType enum but stored as DoorAndWindowTypes, and
 * the two are converted by member name.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using ZenveTo.FloorPlanner.DataUtil;

namespace ZenveTo.FloorPlanner.ObjectClasses
{
    public class DoorEditableProperties
    {
        private Door _currentObject;
        public DoorEditableProperties(Door door)
        {
            CurrentObject = door;
        }

        private Door CurrentObject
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
        [Description("Angle")]
        [DisplayName("Angle")]
        [TypeConverter(typeof(BFEnumConverter))]
        public Angles Angle
        {
            get
            {
                return CurrentObject.Angle;
            }
            set
            {
                CurrentObject.Angle = value;
            }
        }

        [Browsable(true)]
        [Description("Door Types")]
        [DisplayName("Door Type")]
        [TypeConverter(typeof(BFEnumConverter))]
        public DoorType DoorType
        {
            get
            {
                // Converts by name, not by number: the stored DoorAndWindowTypes value is turned
                // into text and parsed as DoorType, ignoring case. A stored value whose name has
                // no DoorType member makes Enum.Parse throw an ArgumentException.
                return (DoorType)Enum.Parse(typeof(DoorType), CurrentObject.DoorType.ToString(), true);
            }
            set
            {
                // The reverse path parses the chosen DoorType name into DoorAndWindowTypes. Every
                // DoorType member needs a member of the same name there, or the setter throws.
                CurrentObject.DoorType = (DoorAndWindowTypes)Enum.Parse(typeof(DoorAndWindowTypes), value.ToString(), true);
            }
        }

        /// <summary>
        /// Has no setter, so the grid can change the width only through the returned object's own
        /// members, which ExpandableObjectConverter shows as sub-entries.
        /// </summary>
        [Browsable(true)]
        [Description("Width")]
        [DisplayName("Width")]
        [TypeConverter(typeof(ExpandableObjectConverter))]
        public Dimension<float> AreaWidth
        {
            get
            {
                return CurrentObject.AreaWidth;
            }
        }

        [Browsable(true)]
        [Description("Height")]
        [DisplayName("Height")]
        [TypeConverter(typeof(ExpandableObjectConverter))]
        public Dimension<float> Height
        {
            // Synchronized on an instance getter locks this wrapper, so reads of Height through
            // one wrapper run one at a time.
            [MethodImpl(MethodImplOptions.Synchronized)]
            get
            {
                return CurrentObject.WallHeight;
            }
        }
    }
}
