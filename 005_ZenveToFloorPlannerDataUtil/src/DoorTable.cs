/*
 * Binds the generic floor-object table to DoorRow rows and the type name "Door". The second
 * constructor also passes a parent id on to the base table.
 */
using ZenveTo.DataLayer;
using ZenveTo.FloorPlanner.DataUtil.Data;

namespace ZenveTo.FloorPlanner.DataUtil
{
    public class DoorTable : FloorObjectTable<DoorRow>
    {
        public DoorTable(string floorId, GenericDataFactory dbFactory)
            : base(floorId, "Door", dbFactory)
        {
        }

        public DoorTable(string floorId, string parentId, GenericDataFactory dbFactory)
            : base(floorId, parentId, "Door", dbFactory)
        {
        }
    }
}
