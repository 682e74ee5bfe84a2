/*
 * Ties the generic floor-object table to DryingChamberRow rows under the
 * FloorObjectType.DryingChamber name, for one floor.
 */
using ZenveTo.DataLayer;

namespace ZenveTo.FloorPlanner.DataUtil
{
    public class DryingChamberTable : FloorObjectTable<DryingChamberRow>
    {
        public DryingChamberTable(string floorId, GenericDataFactory dbFactory)
            : base(floorId, FloorObjectType.DryingChamber.ToString(), dbFactory)
        {
        }
    }
}
