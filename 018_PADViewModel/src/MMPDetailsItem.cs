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
        /// <summary>The meter the point is read with; its new readings start with it.</summary>
        public string MeterId { get; set; }
        public IEnumerable<MoistureTripItem> MTripList { get; set; }
        public bool IsMMCurrentPoint { get; set; }
        public bool IsMMNewPoint { get; set; }
    }
}
