/*
 * Loads floor objects of type "RemoveWall" as missing-wall rows, passing the floor id, an optional
 * parent id and that type to the base constructor.
 */
using ZenveTo.DataLayer;

namespace ZenveTo.FloorPlanner.DataUtil
{
	/// <summary>
	/// Summary description for MissingWallTable.
	/// </summary>
	public class MissingWallTable : FloorObjectTable<MissingWallRow>
	{
        public MissingWallTable(string floorId, GenericDataFactory dbFactory)
            : base(floorId, "RemoveWall", dbFactory)
		{
		}

        public MissingWallTable(string floorId, string parentId, GenericDataFactory dbFactory)
            : base(floorId, parentId, "RemoveWall", dbFactory)
		{
		}
	}
}
