namespace PredictADry.BizLogic
{
    /// <summary>
    /// The part of DataManager for work authorizations: templates, manual data, signatures; the screens that use it add its members.
    /// </summary>
    public partial class WorkAuthorizationUtils
    {
        public WorkAuthorizationUtils(DataManager bridge)
        {
            Bridge = bridge;
        }

        public DataManager Bridge { get; private set; }
    }
}
