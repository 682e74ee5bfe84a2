namespace PredictADry.BizLogic
{
    /// <summary>
    /// The areas (rooms) of the levels of the losses (LossUtils.AreaUtils).
    /// </summary>
    public class AreaUtils
    {
        public AreaUtils(DataManager bridge)
        {
            Bridge = bridge;
        }

        public DataManager Bridge { get; private set; }

        /// <summary>
        /// The areas last read by GetAreas.
        /// </summary>
        public Areas Areas { get; set; }

        /// <summary>
        /// The active areas of the level, by name.
        /// </summary>
        public Areas GetAreas(string levelId)
        {
            Areas = new Areas(levelId, Bridge.DBFactory);
            return Areas;
        }

        /// <summary>
        /// The area of this global id (a new one when none is stored).
        /// </summary>
        public Area GetArea(string areaId)
        {
            return new Area(areaId, Bridge.DBFactory);
        }
    }
}
