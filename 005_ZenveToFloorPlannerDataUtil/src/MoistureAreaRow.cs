/*
 * Stores a moisture area with an integer AreaIndex and a wall collection. The FloorObjectWalls is
 * built from this row's Id and DBFactory on first access and reused on every later access.
 */
using ZenveTo.DataLayer;

namespace ZenveTo.FloorPlanner.DataUtil
{
    public class MoistureAreaRow : FloorObjectDataRow
    {
        private FloorObjectWalls _walls;

        public MoistureAreaRow()
        {
        }

        public MoistureAreaRow(string id, GenericDataFactory dbFactory)
            : base(id, dbFactory)
        {
        }

        public int AreaIndex
        {
            get { return GetPropertyValue<int>("AreaIndex", 0); }
            set { SetPropertyValue("AreaIndex", value.ToString()); }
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
