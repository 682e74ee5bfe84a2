/*
 * Shows a RemoveWall in a property grid with just two read-only entries, its AreaWidth and
 * WallHeight. Each is a Dimension<float> that ExpandableObjectConverter lets the grid expand into
 * sub-entries.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using ZenveTo.FloorPlanner.DataUtil;

namespace ZenveTo.FloorPlanner.ObjectClasses
{
    public class MissingWallEditableProperties 
    {
        private RemoveWall _currentObject;
        public MissingWallEditableProperties(RemoveWall removeWall)
        {
            CurrentObject = removeWall;
        }

        private RemoveWall CurrentObject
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

        /// <summary>
        /// Has no setter, so any change goes through the returned object's own members.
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
            // Synchronized locks this wrapper instance for each read of Height.
            [MethodImpl(MethodImplOptions.Synchronized)]
            get
            {
                return CurrentObject.WallHeight;
            }
        }
    }
}
