using System;
using System.Collections.Generic;

namespace PADViewModel
{
    /// <summary>
    /// The readings of one psychrometric log of a drying chamber, as the loss summary charts them.
    /// </summary>
    public class PsychrometricLogataItems
    {
        public PsychrometricLogataItems()
        {
            Logs = new List<PsychrometricLogReadingItem>();
        }

        public string DryingChamber { get; set; }
        public string LogName { get; set; }
        public List<PsychrometricLogReadingItem> Logs { get; private set; }
    }

    /// <summary>
    /// A reading of a psychrometric log: temperature, relative humidity, grains per pound and depression at its time.
    /// </summary>
    public class PsychrometricLogReadingItem
    {
        public string DisplayName { get; set; }
        public double Temparature { get; set; }
        public double RelativeHumidity { get; set; }
        public double GrainsPerPound { get; set; }
        public double GrainsDepression { get; set; }
        public DateTime TimeStamp { get; set; }
    }
}
