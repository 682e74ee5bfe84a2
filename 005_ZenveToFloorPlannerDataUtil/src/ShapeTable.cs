/*
 * Loads a floor's "IrregularShape" floor objects as shape rows through the base constructor.
 */
using ZenveTo.DataLayer;

namespace ZenveTo.FloorPlanner.DataUtil
{
	/// <summary>
	/// Summary description for ShapeTable.
	/// </summary>
	public class ShapeTable : FloorObjectTable<ShapeRow>
	{
        public ShapeTable(string floorId, GenericDataFactory dbFactory)
            : base(floorId, "IrregularShape", dbFactory)
		{
		}
	}
}
