namespace PredictADry.BizLogic
{
    /// <summary>
    /// The part of DataManager for moisture maps: points, readings and material contents; the screens that use it add its members.
    /// </summary>
    public partial class MoistureMappingUtil
    {
        public MoistureMappingUtil(DataManager bridge)
        {
            Bridge = bridge;
        }

        public DataManager Bridge { get; private set; }
    }
}
