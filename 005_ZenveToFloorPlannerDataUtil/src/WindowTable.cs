/*
 * Loads "Window" floor objects as window rows, for a whole floor or for one parent on that floor.
 */
using ZenveTo.DataLayer;

namespace ZenveTo.FloorPlanner.DataUtil
{
	/// <summary>
	/// Summary description for WindowTable.
	/// </summary>
	public class WindowTable : FloorObjectTable<WindowRow>
	{
        public WindowTable(string floorId, GenericDataFactory dbFactory)
            : base(floorId, "Window", dbFactory)
		{
		}

        public WindowTable(string floorId, string parentId, GenericDataFactory dbFactory)
            : base(floorId, parentId, "Window", dbFactory)
		{
		}
	}
}
