/*
 * Shows a PartitionWall in a property grid with its name, thickness and height. Name and thickness
 * are written straight to the wall. The thickness is stored as an integer and shown as the
 * etWallWidths enum, converting by numeric value.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using ZenveTo.FloorPlanner.DataUtil;


namespace ZenveTo.FloorPlanner.ObjectClasses
{
    public class PartitionWallEditableProperties
    {
        public PartitionWallEditableProperties(PartitionWall partitionWall)
        {
            CurrentObject = partitionWall;
        }

        private PartitionWall CurrentObject { get; set; }

        [Browsable(true)]
        [Description("Name of the wall")]
        [DisplayName("Wall Name")]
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
        [Description("Wall thickness in inches")]
        [DisplayName("Wall thickness")]
        [TypeConverter(typeof(BFEnumConverter))]
        public etWallWidths WallThickness
        {
            get
            {
                try
                {
                    // Casting an integer to an enum accepts any value, so the fallback to Six is
                    // reached only when reading throws, for example when the wall is null. The
                    // error is logged first.
                    return (etWallWidths)CurrentObject.WallThickness;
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
                    // Convert.ToInt32 stores the enum's underlying number, not its name. A failure
                    // is logged and not rethrown.
                    CurrentObject.WallThickness = Convert.ToInt32(value);
                }
                catch (Exception ex)
                {
                    ex.LogThis();
                }
            }
        }

        [Browsable(true)]
        [Description("Distance from ceiling")]
        [TypeConverter(typeof(ExpandableObjectConverter))]
        [DisplayName("Height")]
        public Dimension<float> Height
        {
            // Synchronized locks this wrapper for each read. The value comes from the wall's
            // WallHeight, though the grid describes it as distance from ceiling.
            [MethodImpl(MethodImplOptions.Synchronized)]
            get
            {
                return CurrentObject.WallHeight;
            }
        }
    }
}
