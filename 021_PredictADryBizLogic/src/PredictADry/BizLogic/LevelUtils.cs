namespace PredictADry.BizLogic
{
    /// <summary>
    /// The levels (floors) of the losses (LossUtils.LevelUtils).
    /// </summary>
    public class LevelUtils
    {
        public LevelUtils(DataManager bridge)
        {
            Bridge = bridge;
        }

        public DataManager Bridge { get; private set; }

        /// <summary>
        /// The levels last read by GetLevels.
        /// </summary>
        public Levels Levels { get; set; }

        /// <summary>
        /// The active levels of the loss, by name.
        /// </summary>
        public Levels GetLevels(string lossId)
        {
            Levels = new Levels(lossId, Bridge.DBFactory);
            return Levels;
        }
    }
}
