/*
 * Adds no fields or logic of its own, and both constructors defer entirely to ShapeRow.
 */
using ZenveTo.DataLayer;

namespace ZenveTo.FloorPlanner.DataUtil
{
    public class DryingChamberRow : ShapeRow
    {
        public DryingChamberRow()
        {
        }

        public DryingChamberRow(string id, GenericDataFactory dbFactory) : base(id, dbFactory)
        {
        }
    }
}
