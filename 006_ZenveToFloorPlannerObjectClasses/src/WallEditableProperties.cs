/*
 * Shows a single Wall in a property grid. Every accessor is wrapped in a try, so a failing read or
 * write is logged instead of reaching the grid. The fallbacks are null for both dimensions, true
 * for the opposite-wall flag and Six for thickness.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using ZenveTo.FloorPlanner.DataUtil;

namespace ZenveTo.FloorPlanner.ObjectClasses
{
    public class WallEditableProperties
    {
        public WallEditableProperties(Wall w)
        {
            CurrentWall = w;
        }

        /// <summary>
        /// Set only by the constructor, so all entries act on the one wall given there.
        /// </summary>
        private Wall _currentWall;

        private Wall CurrentWall
        {
            get
            {
                return _currentWall;
            }
            set
            {
                _currentWall = value;
            }
        }

        [Browsable(true)]
        [Description("Wall width")]
        [TypeConverter(typeof(ExpandableObjectConverter))]
        [DisplayName("Width")]
        public Dimension<float> Width
        {
            // Shown as Width but read from the wall's Length. Synchronized locks this wrapper, and
            // if the read throws the getter logs the error and returns null.
            [MethodImpl(MethodImplOptions.Synchronized)]
            get
            {
                try
                {
                    return CurrentWall.Length;
                }
                catch (Exception ex)
                {
                    ex.LogThis();
                }
                return null;
            }
        }

		[Browsable(true)]
		[Description("Change opposite wall dimension")]
		[DisplayName("Change opposite wall dimension")]
		public bool IsChangeOppositeWallWidth
		{
			// If reading the flag throws, the error is logged and the grid receives true instead.
			get
			{
				try
				{
					return CurrentWall.IsChangeOppositeWallWidth;
				}
				catch (Exception ex)
				{
					ex.LogThis();
				}
                return true;
			}
			set
			{
				try
				{
					// The flag is written straight to the wall; a failure is only logged.
					CurrentWall.IsChangeOppositeWallWidth = value;
				}
				catch (Exception ex)
				{
					ex.LogThis();
				}
			}
		}


        [Browsable(true)]
        [Description("Wall thickness in inches")]
        [DisplayName("Wall thickness")]
        [TypeConverter(typeof(BFEnumConverter))]
        public etWallWidths WallThickness
        {
            get
            {
                try
                {
                    // The wall stores its width as etWallWidths, so unlike the partition wrapper
                    // no numeric conversion is done. A failing read is logged and shows Six.
                    return CurrentWall.WallWidth;
                }
                catch (Exception ex)
                {
                    ex.LogThis();
                }
                return etWallWidths.Six;
            }
            set
            {
                try
                {
                    CurrentWall.WallWidth = value;
                }
                catch (Exception ex)
                {
                    ex.LogThis();
                }
            }
        }

        [Browsable(true)]
        [Description("Wall height")]
        [TypeConverter(typeof(ExpandableObjectConverter))]
        [DisplayName("Height")]
        public Dimension<float> Height
        {
            // Synchronized locks this wrapper for the read; if reading the wall's Height throws,
            // the error is logged and null is returned.
            [MethodImpl(MethodImplOptions.Synchronized)]
            get
            {
                try
                {
                    return CurrentWall.Height;
                }
                catch (Exception ex)
                {
                    ex.LogThis();
                }
                return null;
            }
        }
    }
}
