using System;
using System.Collections.Generic;
using System.Data;
using ZenveTo.DataLayer;
using ZenveTo.Tests.Shared;

namespace ZenveTo.RuleEngine.Tests
{
    /// <summary>
    /// A fresh stand-in database seeded with one loss (L1) on two trips (day 1, day 2), EMC 10 everywhere:
    /// A0 no points; A1 p1 30 then 8, p8 9 on day 1 only (goals met); A2 p2a 20 then 25, p2b 30 on day 1 only;
    /// A3 p3 30 on day 1 only (class 3, 12 in high); A4 p4 20 then 22; A5 p5 30 then 20 (class 3, 30 in high);
    /// A6 p6 20 then 25, both on day 1. Chamber C1 holds A2 and A3 and its logs: LC chamber (day 1 RH 120,
    /// day 2 GPP 60), LD dehumidifier (day 2 GPP 70), LO outside (day 2), LI inside (no reading).
    /// </summary>
    public class MoistureSite
    {
        public const string Loss = "L1";
        public readonly GenericDataFactory Db = StandInDatabase.Create();
        private readonly Dictionary<int, int> _trips = new Dictionary<int, int>();

        public MoistureSite()
        {
            AddLoss(Loss, "F1");
            _trips[1] = AddTrip(Loss, 1);
            _trips[2] = AddTrip(Loss, 2);
            AddArea(Loss, "A0", 1);
            AddArea(Loss, "A1", 1);
            AddPoint("A1", "p1", 12, 30, 8);
            AddPoint("A1", "p8", 12, 9);
            AddArea(Loss, "A2", 1);
            AddPoint("A2", "p2a", 12, 20, 25);
            AddPoint("A2", "p2b", 12, 30);
            AddArea(Loss, "A3", 3);
            AddPoint("A3", "p3", 12, 30);
            AddArea(Loss, "A4", 1);
            AddPoint("A4", "p4", 12, 20, 22);
            AddArea(Loss, "A5", 3);
            AddPoint("A5", "p5", 30, 30, 20);
            AddArea(Loss, "A6", 1);
            AddPoint("A6", "p6", 12, 20);
            Insert("MoistureReading", "UniqueId", "p6-b", "ParentId", "p6", "Reading", 25.0, "EMC", 10.0, "TimeStamp", "2026-12-01 09:00:00", "TRIPID", _trips[1], "Active", true);

            Insert("Dry_Chamber", "GUID_TX", "C1", "PARENT_ID_TX", Loss, "ACTIVE", true);
            foreach (string area in new[] { "A2", "A3" })
                Insert("Dry_Chamber_Area", "CHAMBER_ID_NB", 1, "AREA_ID_NB", AreaNumber(area));
            AddLog("LC", "C", "C1");
            AddLog("LD", "D", "C1");
            AddLog("LO", "O", null);
            AddLog("LI", "I", "C1");
            AddLogReading("DRY_LOG_DETAIL", "LC1", "LC", 1, 120, 50);
            AddLogReading("DRY_LOG_DETAIL", "LC2", "LC", 2, 40, 60);
            AddLogReading("DRY_LOG_DETAIL", "LD2", "LD", 2, 30, 70);
            AddLogReading("DRY_OUTSIDE_LOG_DETAIL", "LO2", "LO", 2, 60, 80);
        }

        public MitigationExceptionUtil NewUtil()
        {
            return new MitigationExceptionUtil(Db);
        }

        public void AddLoss(string loss, string franId)
        {
            Insert("LOSS", "GUID_TX", loss, "FRANID", franId);
            Insert("DRY_LEVEL", "GUID_TX", loss + "-L", "PARENT_ID_TX", loss, "ACTIVE", true);
        }

        public int AddTrip(string loss, int day)
        {
            Insert("DRY_TRIP", "LOSS_GUID_TX", loss, "TRIP_DAY", day, "TRIP_NB", 1, "ACTIVE", true);
            return Convert.ToInt32(Db.ExecuteScalar("SELECT MAX(TRIP_ID_NB) FROM DRY_TRIP"));
        }

        /// <summary>An area on the loss's level, with the moisture area (its walls) that carries its points.</summary>
        public void AddArea(string loss, string area, int waterClass)
        {
            Insert("DRY_AREA", "GUID_TX", area, "PARENT_ID_TX", loss + "-L", "AREA_NM", area, "CLS_ID_NB", waterClass, "ACTIVE", true);
            Insert("FloorObject", "UniqueId", area + "-W", "ParentId", area, "Type", "MoistureArea", "Active", true);
        }

        /// <summary>A point at <paramref name="height"/> inches with one reading per trip, day 1 first.</summary>
        public void AddPoint(string area, string point, double height, params double[] readings)
        {
            Insert("MoistureMappingPoints", "UniqueId", point, "ParentId", area + "-W", "Height", height, "ContentId", 1L, "ContentName", "Drywall", "Active", true);
            for (int i = 0; i < readings.Length; i++)
                Insert("MoistureReading", "UniqueId", point + "-" + (i + 1), "ParentId", point, "Reading", readings[i], "EMC", 10.0,
                       "TimeStamp", string.Format("2026-12-0{0} 08:00:00", i + 1), "TRIPID", _trips[i + 1], "Active", true);
        }

        private void AddLog(string log, string type, string chamber)
        {
            Insert("DRY_LOG", "GUID_TX", log, "LOSS_GUID_TX", Loss, "CHAMBER_GUID_TX", chamber, "LOG_TYPE", type, "ACTIVE", true);
        }

        private void AddLogReading(string table, string id, string log, int trip, double rh, double gpp)
        {
            Insert(table, "GUID_TX", id, "PARENT_ID_TX", log, "RH_DC", rh, "GPP_DC", gpp, "TRIPID", _trips[trip], "ACTIVE", true);
        }

        public int AreaNumber(string area)
        {
            IDbCommand command = Db.GetCommand("SELECT AREA_ID_NB FROM DRY_AREA WHERE GUID_TX = @area");
            Db.AddParameter(command, "@area", DbType.String, area);
            return Convert.ToInt32(Db.ExecuteScalar(command));
        }

        /// <summary>INSERT of column/value pairs, the values as parameters.</summary>
        public void Insert(string table, params object[] pairs)
        {
            IDbCommand command = Db.GetCommand(string.Empty);
            var columns = new List<string>();
            var names = new List<string>();
            for (int i = 0; i < pairs.Length; i += 2)
            {
                object value = pairs[i + 1];
                DbType type = value is bool ? DbType.Boolean : value is int ? DbType.Int32 : value is long ? DbType.Int64 : value is double ? DbType.Double : DbType.String;
                columns.Add("[" + pairs[i] + "]");
                names.Add("@p" + i);
                Db.AddParameter(command, "@p" + i, type, value);
            }
            command.CommandText = string.Format("INSERT INTO [{0}] ({1}) VALUES ({2})", table, string.Join(", ", columns), string.Join(", ", names));
            Db.ExecuteNonQuery(command);
        }
    }
}
