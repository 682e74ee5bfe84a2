/*
 * Stores a partition wall whose walls come from a FloorObjectWalls that is built on first access
 * from this row's Id and DBFactory and then reused.
 */
using ZenveTo.DataLayer;


namespace ZenveTo.FloorPlanner.DataUtil
{
    public class PartitionWallRow : FloorObjectDataRow
    {
        private FloorObjectWalls _walls;

        public PartitionWallRow()
        {
        }

        public PartitionWallRow(string id, GenericDataFactory dbFactory)
            : base(id, dbFactory)
        {
        }

        public FloorObjectWalls Walls
        {
            get
            {
                if (_walls == null)
                    _walls = new FloorObjectWalls(Id, DBFactory);
                return _walls;
            }
        }
    }
}
