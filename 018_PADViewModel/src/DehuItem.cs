using PredictADry.BizLogic;
using ZenveTo.DataLayer;

namespace PADViewModel
{
    /// <summary>
    /// A dehumidifier model (LGR_HUMIDITY) that equipment can be of: its name and AHAM pints per day.
    /// </summary>
    public class DehuItem
    {
        public DehuItem() { }

        public DehuItem(GenericDataFactory dbFactory)
        {
            DBFactory = dbFactory;
        }

        public GenericDataFactory DBFactory { get; set; }

        public LGRHumidity Dehumidifier { get; set; }

        public string DehuName { get; set; }

        public long Aham { get; set; }

        public override string ToString()
        {
            return DehuName;
        }
    }
}
