namespace PredictADry.BizLogic
{
    public partial class Area
    {
        /// <summary>
        /// The level of the area (ParentId), on whose floor plan the room is drawn.
        /// </summary>
        public Level Level
        {
            get { return new Level(ParentId, DBFactory); }
        }
    }
}
