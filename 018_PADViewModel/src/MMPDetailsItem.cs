using System.Collections.Generic;

namespace PADViewModel
{
    /// <summary>
    /// A moisture point in the quick-entry grid: the point (MMPItem) and its trips with their readings.
    /// </summary>
    public class MMPDetailsItem : PropertyBase
    {
        public MMPDetailsItem()
        {
            MTripList = new List<MoistureTripItem>();
        }

        public MoisturePointDataItem MMPItem { get; set; }
        public IEnumerable<MoistureTripItem> MTripList { get; set; }
        public bool IsMMCurrentPoint { get; set; }
        public bool IsMMNewPoint { get; set; }
    }
}
