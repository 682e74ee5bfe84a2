using System;
using System.Collections.Generic;
using System.Data;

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

        #region Air movers
        /// <summary>
        /// The feet of affected wall per air mover of this type for the loss (UserConfigurations, key the loss's id,
        /// TYPE "AMSEED" and the type, value "most,fewest"): Key for the most air movers, Value for the fewest;
        /// one air mover per 10 to 16 feet when the loss has none of its own.
        /// </summary>
        public KeyValuePair<string, string> GetAreaSeed(string lossId, string airMoverType)
        {
            string[] seed = CommonDataUtils.GetConfigValue(lossId, "AMSEED" + airMoverType, "10,16", Bridge.DBFactory).Split(',');
            return new KeyValuePair<string, string>(seed[0].Trim(), seed.Length > 1 ? seed[1].Trim() : string.Empty);
        }

        /// <summary>
        /// The fewest (Key) and most (Value) axial air movers that this length of affected wall needs, one per the
        /// seed's feet, rounded up.
        /// </summary>
        public KeyValuePair<int, int> GetAirMoverRange(string lossId, double affectedLinearFeet)
        {
            KeyValuePair<string, string> seed = GetAreaSeed(lossId, "axial");
            return new KeyValuePair<int, int>((int)Math.Ceiling(affectedLinearFeet / Convert.ToDouble(seed.Value)),
                (int)Math.Ceiling(affectedLinearFeet / Convert.ToDouble(seed.Key)));
        }

        /// <summary>
        /// The air movers placed in the room of this area on the floor plan and not pulled out (no stop time).
        /// </summary>
        public int GetAirMoverCount(string areaId)
        {
            IDbCommand command = Bridge.DBFactory.GetCommand(@"SELECT COUNT(*) FROM FloorObject FO
                INNER JOIN FloorObjectProperties P ON P.ParentId = FO.UniqueId AND P.PropertyName = 'EquipmentType' AND P.PropertyValue = 'AIRMOVER'
                WHERE FO.ParentId = @AreaId AND FO.[Type] = 'Equipment' AND ISNULL(FO.Active, 1) = 1
                AND NOT EXISTS (SELECT 1 FROM FloorObjectProperties S WHERE S.ParentId = FO.UniqueId AND S.PropertyName = 'StoppedAt'
                    AND ISNULL(S.PropertyValue, '') <> '')");
            Bridge.DBFactory.AddParameter(command, "@AreaId", DbType.String, areaId);
            return Convert.ToInt32(Bridge.DBFactory.ExecuteScalar(command));
        }
        #endregion
    }
}
