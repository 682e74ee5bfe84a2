using System;
using System.Data;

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

        /// <summary>
        /// Whether another active level of the loss has this name (case aside).
        /// </summary>
        public bool IsLevelNameExists(string lossId, string levelName, string exceptLevelId)
        {
            IDbCommand command = Bridge.DBFactory.GetCommand(@"SELECT COUNT(*) FROM DRY_LEVEL WHERE PARENT_ID_TX = @LossId
                AND UPPER(LEVEL_NM) = UPPER(@LevelName) AND GUID_TX <> @LevelId AND ISNULL(ACTIVE, 1) = 1");
            Bridge.DBFactory.AddParameter(command, "@LossId", DbType.String, lossId);
            Bridge.DBFactory.AddParameter(command, "@LevelName", DbType.String, (levelName ?? string.Empty).Trim());
            Bridge.DBFactory.AddParameter(command, "@LevelId", DbType.String, exceptLevelId ?? string.Empty);
            return Convert.ToInt32(Bridge.DBFactory.ExecuteScalar(command)) > 0;
        }

        /// <summary>
        /// Adds a level to the loss; its new global id is the ReturnValue. A name that the loss already has is refused.
        /// </summary>
        public ReturnMessage<string> AddLevel(string lossId, string levelName, string description)
        {
            if (string.IsNullOrWhiteSpace(levelName) || IsLevelNameExists(lossId, levelName, null))
                return new ReturnMessage<string> { Status = false, TextMessage = string.Format("The level name '{0}' is empty or already exists.", levelName) };
            Level level = new Level(Guid.NewGuid().ToString(), Bridge.DBFactory);
            level.Row.PARENT_ID_TX = lossId;
            return SaveLevel(level, levelName, description);
        }

        /// <summary>
        /// Renames the level and sets its description; a name that another level of the loss has is refused.
        /// </summary>
        public ReturnMessage<string> SaveLevel(string levelId, string levelName, string description)
        {
            Level level = new Level(levelId, Bridge.DBFactory);
            if (!level.IsExists || string.IsNullOrWhiteSpace(levelName) || IsLevelNameExists(level.Row.PARENT_ID_TX, levelName, levelId))
                return new ReturnMessage<string> { Status = false, TextMessage = string.Format("The level name '{0}' is empty or already exists.", levelName) };
            return SaveLevel(level, levelName, description);
        }

        private ReturnMessage<string> SaveLevel(Level level, string levelName, string description)
        {
            try
            {
                level.Row.LEVEL_NM = levelName.Trim();
                level.Row.LEVEL_DESC = description ?? string.Empty;
                level.Save();
                return new ReturnMessage<string> { Status = true, ReturnValue = level.Id };
            }
            catch (Exception ex)
            {
                ex.LogThis();
                return new ReturnMessage<string> { Status = false, TextMessage = ex.Message, ExceptionMessage = ex.ToString() };
            }
        }

        /// <summary>
        /// Removes the level and its areas (they are made inactive).
        /// </summary>
        public void RemoveLevel(string levelId)
        {
            IDbCommand command = Bridge.DBFactory.GetCommand("UPDATE DRY_AREA SET ACTIVE = 0 WHERE PARENT_ID_TX = @LevelId");
            Bridge.DBFactory.AddParameter(command, "@LevelId", DbType.String, levelId);
            Bridge.DBFactory.ExecuteNonQuery(command);
            command = Bridge.DBFactory.GetCommand("UPDATE DRY_LEVEL SET ACTIVE = 0 WHERE GUID_TX = @LevelId");
            Bridge.DBFactory.AddParameter(command, "@LevelId", DbType.String, levelId);
            Bridge.DBFactory.ExecuteNonQuery(command);
        }

        /// <summary>
        /// Stores the level's sketch: its strokes (serialized and as XAML) and its background image.
        /// </summary>
        public void SaveSketch(string levelId, string data, string dataXml, byte[] backgroundImage)
        {
            Level level = new Level(levelId, Bridge.DBFactory);
            level.Row.SKETCH_DATA = data ?? string.Empty;
            level.Row.SKETCH_XAML = dataXml ?? string.Empty;
            if (backgroundImage != null)
                level.Row.SKETCH_IMAGE = backgroundImage;
            level.Save();
        }
    }
}
