/*
 * Stores a floor-plan image object whose only own setting is an integer ImageIndex, read with 0 as
 * the fallback argument and written as text.
 */
using ZenveTo.DataLayer;

namespace ZenveTo.FloorPlanner.DataUtil
{
    public class ImageRow : FloorObjectDataRow
    {
        public ImageRow()
        {
        }

        public ImageRow(string id, GenericDataFactory dbFactory)
            : base(id, dbFactory)
        {
        }

        public int ImageIndex
        {
            get { return GetPropertyValue<int>("ImageIndex", 0); }
            set { SetPropertyValue("ImageIndex", value.ToString()); }
        }
    }
}
