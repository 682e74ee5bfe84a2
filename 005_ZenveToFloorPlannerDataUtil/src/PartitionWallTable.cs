/*
 * Loads "PartitionWall" floor objects as partition-wall rows, passing the floor id, an optional
 * parent id and that type to the base constructor.
 */
using ZenveTo.DataLayer;

namespace ZenveTo.FloorPlanner.DataUtil
{
	/// <summary>
	/// Summary description for PartitionWallTable.
	/// </summary>
	public class PartitionWallTable : FloorObjectTable<PartitionWallRow>
	{
        public PartitionWallTable(string floorId, GenericDataFactory dbFactory)
            : base(floorId, "PartitionWall", dbFactory)
		{
    }

    public PartitionWallTable(string floorId, string parentId, GenericDataFactory dbFactory)
      : base(floorId, parentId, "PartitionWall", dbFactory)
    {
    }
  }
}
