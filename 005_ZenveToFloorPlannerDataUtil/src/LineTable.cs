using ZenveTo.DataLayer;

namespace ZenveTo.FloorPlanner.DataUtil
{
	/// <summary>
	/// Summary description for LineTable.
	/// </summary>
	public class LineTable : FloorObjectTable<LineRow>
	{
        public LineTable(string floorId, GenericDataFactory dbFactory)
            : base(floorId, "Line", dbFactory)
		{
		}
	}
}
