/*
 * Stores a gap in a wall: which wall it sits on, its offset from the wall's left end, its width
 * and its side. Each value is a named property written as text, and reads fall back to 0, or to -1
 * for ParentWallIndex.
 */
using System;
using ZenveTo.DataLayer;

namespace ZenveTo.FloorPlanner.DataUtil
{
    public class MissingWallRow : FloorObjectDataRow
    {
        public MissingWallRow()
        {
        }

        public MissingWallRow(string id, GenericDataFactory dbFactory)
            : base(id, dbFactory)
        {
        }

        public int CurrentWallIndex
        {
            get { return GetPropertyValue<int>("CurrentWallIndex", 0); }
            set { SetPropertyValue("CurrentWallIndex", value.ToString()); }
        }
        public float DistanceFromLeft
        {
            get { return GetPropertyValue<float>("DistanceFromLeft", 0f); }
            set { SetPropertyValue("DistanceFromLeft", value.ToString()); }
        }
        public int ParentWallIndex
        {
            // -1 is the fallback argument used when no parent wall index is stored.
            get { return GetPropertyValue<int>("ParentWallIndex", -1); }
            set { SetPropertyValue("ParentWallIndex", value.ToString()); }
        }
        
        public WallSide Side
        {
            get
            {
                // Left is preset, so a missing or unparsable Side is logged and reported as Left;
                // parsing ignores letter case.
                WallSide value = WallSide.Left;
                try
                {
                    string stylestr = GetPropertyValue("Side");
                    value = (WallSide)Enum.Parse(typeof(WallSide), stylestr, true);
                }
                catch (Exception ex)
                {
                    ex.LogThis();
                }
                return value;
            }
            set
            {
                SetPropertyValue("Side", value.ToString());
            }
        }

        public float MissingWallWidth
        {
            // Kept under the property name "Width", which WindowRow also uses for DoorWidth.
            get { return GetPropertyValue<float>("Width", 0f); }
            set { SetPropertyValue("Width", value.ToString()); }
        }
    }
}
