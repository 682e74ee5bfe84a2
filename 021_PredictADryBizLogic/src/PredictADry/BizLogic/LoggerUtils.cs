namespace PredictADry.BizLogic
{
    /// <summary>
    /// The part of DataManager for the program's own log of what the user did; the screens that use it add its members.
    /// </summary>
    public partial class LoggerUtils
    {
        public LoggerUtils(DataManager bridge)
        {
            Bridge = bridge;
        }

        public DataManager Bridge { get; private set; }
    }
}
