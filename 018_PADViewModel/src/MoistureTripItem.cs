using System;
using System.Collections.Generic;

namespace PADViewModel
{
    /// <summary>
    /// A trip (visit, table DRY_TRIP) of a loss: its id, the time its readings are taken at (MinDate) and the readings
    /// of a point taken in it.
    /// </summary>
    public class MoistureTripItem
    {
        public MoistureTripItem()
        {
            MRList = new List<MoistureReadingItem>();
        }

        public long Id { get; set; }
        public int TripDay { get; set; }
        public int TripNo { get; set; }
        public DateTime MinDate { get; set; }
        public IEnumerable<MoistureReadingItem> MRList { get; set; }

        public override string ToString()
        {
            return string.Format("Day {0} - Trip {1}", TripDay, TripNo);
        }
    }
}
