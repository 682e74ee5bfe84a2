using System;

namespace PADViewModel
{
    /// <summary>
    /// A moisture reading of a loss as the loss summary charts it: the material of its point, the reading and the
    /// EMC at its time.
    /// </summary>
    public class MoistureReadingChartItem
    {
        public string MaterialName { get; set; }
        public double Reading { get; set; }
        public double Emc { get; set; }
        public DateTime TimeStamp { get; set; }
    }
}
