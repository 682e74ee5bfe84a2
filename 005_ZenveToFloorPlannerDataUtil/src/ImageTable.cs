using ZenveTo.DataLayer;

namespace ZenveTo.FloorPlanner.DataUtil
{
	/// <summary>
	/// Summary description for ImageTable.
	/// </summary>
	public class ImageTable : FloorObjectTable<ImageRow>
	{
        public ImageTable(string floorId, GenericDataFactory dbFactory)
            : base(floorId, "Image", dbFactory)
		{
		}
	}
}
