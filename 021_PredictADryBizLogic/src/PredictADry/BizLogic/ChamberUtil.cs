namespace PredictADry.BizLogic
{
    /// <summary>
    /// The part of DataManager for the drying chambers of a loss, their dehumidifiers and psychrometric logs; the screens that use it add its members.
    /// </summary>
    public partial class ChamberUtil
    {
        public ChamberUtil(DataManager bridge)
        {
            Bridge = bridge;
        }

        public DataManager Bridge { get; private set; }
    }
}
