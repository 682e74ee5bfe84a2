/*
 * Exposes a door or window's placement data as typed properties over a string property store
 * inherited from FloorObjectDataRow. Each setter writes value.ToString() under a fixed key, and
 * each getter reads that same key back through a typed GetPropertyValue call with a fallback
 * value. A property's read and write always share one key, even where the key differs from the
 * property name.
 */
using System;
using ZenveTo.DataLayer;

namespace ZenveTo.FloorPlanner.DataUtil
{
	public class DoorRow : FloorObjectDataRow
	{
        public DoorRow()
        {
        }

        public DoorRow(string id, GenericDataFactory dbFactory) : base(id, dbFactory)
        {
        }

        public int CurrentWallIndex
        {
            get { return GetPropertyValue("CurrentWallIndex", 0); }
            set { SetPropertyValue("CurrentWallIndex", value.ToString()); }
        }
        
		public int Degree
		{
            get { return GetPropertyValue("Degree", 0); }
            set { SetPropertyValue("Degree", value.ToString()); }
        }
        
		public float DistanceFromLeft
		{
            get { return GetPropertyValue("DistanceFromLeft", 0.0f); }
            set { SetPropertyValue("DistanceFromLeft", value.ToString()); }
        }
        
		public int ParentWallIndex
		{
            // The fallback is -1, whereas CurrentWallIndex falls back to 0.
            get { return GetPropertyValue("ParentWallIndex", -1); }
            set { SetPropertyValue("ParentWallIndex", value.ToString()); }
        }
        
		public WallSide Side
		{
            get
            {
                // Left is kept whenever the stored text cannot be parsed.
                WallSide side = WallSide.Left;
                try
                {
                    string value = GetPropertyValue("Side");
                    // Parsing ignores case, so names that differ only in case map to the same
                    // member. A missing or unknown value throws, is swallowed, and leaves Left.
                    side = (WallSide)Enum.Parse(typeof(WallSide), value, true);
                }
                catch (Exception)
                {
                }
                return side;
            }
            set { SetPropertyValue("Side", value.ToString()); }
        }
        
		public DoorAndWindowTypes Style
		{
            get
            {
                DoorAndWindowTypes type = DoorAndWindowTypes.Standard;
                try
                {
                    // The value is stored under the key "Type", not "Style", so code reading the
                    // raw key must use that name.
                    string value = GetPropertyValue("Type");
                    type = (DoorAndWindowTypes)Enum.Parse(typeof(DoorAndWindowTypes), value, true);
                }
                catch (Exception e)
                {
                    // Unlike Side, a parse failure here is logged before the getter falls back to
                    // Standard.
                    e.LogThis();
                }
                return type;
            }
            set { SetPropertyValue("Type", value.ToString()); }
        }

		public float DoorWidth
		{
            // The value is stored under the key "Width", not "DoorWidth".
            get { return GetPropertyValue("Width", 0.0f); }
            set { SetPropertyValue("Width", value.ToString()); }
        }
        
		public float BaseHeight
		{
            get { return GetPropertyValue("BaseHeight", 0.0f); }
            set { SetPropertyValue("BaseHeight", value.ToString()); }
        }

		public bool IsWindow
		{
            get { return GetPropertyValue("IsWindow", false); }
            set { SetPropertyValue("IsWindow", value.ToString()); }
        }
    }
}
