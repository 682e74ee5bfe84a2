namespace PredictADry.BizLogic
{
    public partial class Area
    {
        /// <summary>
        /// The room's name, as the tracking-item screen lists and titles the rooms.
        /// </summary>
        public string Name
        {
            get { return AreaName; }
        }
    }
}
