/*
 * Shows a Door object as a window in the property grid, with a window type and a read-only base
 * height. The window type is stored in the object's DoorType field, converted by name between
 * WindowType and DoorAndWindowTypes.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using ZenveTo.FloorPlanner.DataUtil;


namespace ZenveTo.FloorPlanner.ObjectClasses
{
    public class WindowEditableProperties
    {
        private Door _currentObject;
        public WindowEditableProperties(Door window)
        {
            CurrentObject = window;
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
        [Description("Window Types")]
        [DisplayName("Window Type")]
        [TypeConverter(typeof(BFEnumConverter))]
        public WindowType WindowType
        {
            get
            {
                // Parses by name, ignoring case; a stored type with no WindowType member of that
                // name makes this getter throw an ArgumentException.
                return (WindowType)Enum.Parse(typeof(WindowType), CurrentObject.DoorType.ToString(), true);
            }
            set
            {
                // Every WindowType name needs a member of the same name in DoorAndWindowTypes, or
                // Enum.Parse throws here.
                CurrentObject.DoorType = (DoorAndWindowTypes)Enum.Parse(typeof(DoorAndWindowTypes), value.ToString(), true);
            }
        }

        [Browsable(true)]
        [Description("Base Height")]
        [DisplayName("Base Height")]
        [TypeConverter(typeof(ExpandableObjectConverter))]
        public Dimension<float> Height
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            get
            {
                // Shown as Base Height but read from WallHeight. Synchronized locks this wrapper
                // for the read.
                return CurrentObject.WallHeight;
            }
        }
    }
}
