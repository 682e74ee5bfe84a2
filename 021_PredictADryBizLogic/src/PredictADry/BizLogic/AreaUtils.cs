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

        /// <summary>
        /// The equipment placed on the floor plan of a level (every level of the loss when levelId is empty), with
        /// its room and the properties the planner stores: UniqueId, Name, AreaId, AREA_NM, EquipmentType, SubType,
        /// Label, Barcode, Description, StoppedAt.
        /// </summary>
        public DataTable GetEquipments(string lossId, string levelId)
        {
            IDbCommand command = Bridge.DBFactory.GetCommand(@"SELECT FO.UniqueId, FO.Name, FO.ParentId AS AreaId, A.AREA_NM, L.LEVEL_NM,
                (SELECT PropertyValue FROM FloorObjectProperties P WHERE P.ParentId = FO.UniqueId AND P.PropertyName = 'EquipmentType') AS EquipmentType,
                (SELECT PropertyValue FROM FloorObjectProperties P WHERE P.ParentId = FO.UniqueId AND P.PropertyName = 'SubType') AS SubType,
                (SELECT PropertyValue FROM FloorObjectProperties P WHERE P.ParentId = FO.UniqueId AND P.PropertyName = 'Label') AS Label,
                (SELECT PropertyValue FROM FloorObjectProperties P WHERE P.ParentId = FO.UniqueId AND P.PropertyName = 'Barcode') AS Barcode,
                (SELECT PropertyValue FROM FloorObjectProperties P WHERE P.ParentId = FO.UniqueId AND P.PropertyName = 'Description') AS Description,
                (SELECT PropertyValue FROM FloorObjectProperties P WHERE P.ParentId = FO.UniqueId AND P.PropertyName = 'StoppedAt') AS StoppedAt
                FROM FloorObject FO INNER JOIN DRY_AREA A ON A.GUID_TX = FO.ParentId INNER JOIN DRY_LEVEL L ON L.GUID_TX = A.PARENT_ID_TX
                WHERE FO.[Type] = 'Equipment' AND ISNULL(FO.Active, 1) = 1 AND L.PARENT_ID_TX = @LossId AND (@LevelId = '' OR L.GUID_TX = @LevelId)
                ORDER BY L.LEVEL_NM, A.AREA_NM, FO.Name");
            Bridge.DBFactory.AddParameter(command, "@LossId", DbType.String, lossId);
            Bridge.DBFactory.AddParameter(command, "@LevelId", DbType.String, levelId ?? string.Empty);
            return Bridge.DBFactory.ExecuteTable(command);
        }

        /// <summary>
        /// The equipment that ran in the rooms of the loss (placed and started on a floor plan, pulled out or not):
        /// AreaId, AREA_NM, LEVEL_NM, Name, EquipmentType, Label, StartedAt, StoppedAt, and Days, the days it ran
        /// from its start to its stop (to now while it runs), a day begun counting as a whole one.
        /// </summary>
        public DataTable GetEquipmentUsage(string lossId, DateTime now)
        {
            IDbCommand command = Bridge.DBFactory.GetCommand(@"SELECT FO.ParentId AS AreaId, A.AREA_NM, L.LEVEL_NM, FO.Name,
                (SELECT PropertyValue FROM FloorObjectProperties P WHERE P.ParentId = FO.UniqueId AND P.PropertyName = 'EquipmentType') AS EquipmentType,
                (SELECT PropertyValue FROM FloorObjectProperties P WHERE P.ParentId = FO.UniqueId AND P.PropertyName = 'Label') AS Label,
                S.PropertyValue AS StartedAt,
                (SELECT PropertyValue FROM FloorObjectProperties P WHERE P.ParentId = FO.UniqueId AND P.PropertyName = 'StoppedAt') AS StoppedAt
                FROM FloorObject FO INNER JOIN DRY_AREA A ON A.GUID_TX = FO.ParentId INNER JOIN DRY_LEVEL L ON L.GUID_TX = A.PARENT_ID_TX
                INNER JOIN FloorObjectProperties S ON S.ParentId = FO.UniqueId AND S.PropertyName = 'StartedAt'
                WHERE FO.[Type] = 'Equipment' AND L.PARENT_ID_TX = @LossId AND ISNULL(A.ACTIVE, 1) = 1
                ORDER BY L.LEVEL_NM, A.AREA_NM, FO.Name");
            Bridge.DBFactory.AddParameter(command, "@LossId", DbType.String, lossId);
            DataTable usage = Bridge.DBFactory.ExecuteTable(command);
            usage.Columns.Add("Days", typeof(int));
            foreach (DataRow row in usage.Rows)
            {
                DateTime started, stopped;
                if (!DateTime.TryParse(Convert.ToString(row["StartedAt"]), out started))
                    row["Days"] = 0;
                else
                    row["Days"] = (int)Math.Ceiling(((DateTime.TryParse(Convert.ToString(row["StoppedAt"]), out stopped) ? stopped : now) - started).TotalDays);
            }
            return usage;
        }

        /// <summary>
        /// Stores a property of a floor-plan object (FloorObjectProperties), as the planner stores it.
        /// </summary>
        public void SaveEquipmentProperty(string equipmentId, string propertyName, string propertyValue)
        {
            IDbCommand command = Bridge.DBFactory.GetCommand("DELETE FROM FloorObjectProperties WHERE ParentId = @Id AND PropertyName = @Name");
            Bridge.DBFactory.AddParameter(command, "@Id", DbType.String, equipmentId);
            Bridge.DBFactory.AddParameter(command, "@Name", DbType.String, propertyName);
            Bridge.DBFactory.ExecuteNonQuery(command);
            command = Bridge.DBFactory.GetCommand(@"INSERT INTO FloorObjectProperties (ParentId, PropertyName, PropertyValue, FloorId, Active)
                SELECT UniqueId, @Name, @Value, FloorId, 1 FROM FloorObject WHERE UniqueId = @Id");
            Bridge.DBFactory.AddParameter(command, "@Id", DbType.String, equipmentId);
            Bridge.DBFactory.AddParameter(command, "@Name", DbType.String, propertyName);
            Bridge.DBFactory.AddParameter(command, "@Value", DbType.String, propertyValue ?? string.Empty);
            Bridge.DBFactory.ExecuteNonQuery(command);
        }
        /// <summary>
        /// Places a new piece of equipment in the room of this area, at the room's corner on its level's floor plan,
        /// and gives its id.
        /// </summary>
        public string AddEquipment(string areaId, string name)
        {
            string equipmentId = Guid.NewGuid().ToString();
            IDbCommand command = Bridge.DBFactory.GetCommand(@"INSERT INTO FloorObject (UniqueId, ParentId, FloorId, [Type], Name, LeftValue, TopValue, Width, Length, Active)
                SELECT @Id, R.UniqueId, R.FloorId, 'Equipment', @Name, R.LeftValue, R.TopValue, 20, 20, 1 FROM FloorObject R WHERE R.UniqueId = @AreaId");
            Bridge.DBFactory.AddParameter(command, "@Id", DbType.String, equipmentId);
            Bridge.DBFactory.AddParameter(command, "@Name", DbType.String, name ?? string.Empty);
            Bridge.DBFactory.AddParameter(command, "@AreaId", DbType.String, areaId);
            return Bridge.DBFactory.ExecuteNonQuery(command) > 0 ? equipmentId : string.Empty;
        }
        #endregion
    }
}
