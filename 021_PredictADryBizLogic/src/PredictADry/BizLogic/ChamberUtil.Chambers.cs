using System;
using System.Data;
using System.Drawing;
using System.Linq;
using ZenveTo.DataLayer;

namespace PredictADry.BizLogic
{
    public partial class ChamberUtil
    {
        #region Constants
        /// <summary>
        /// Log types: the chamber itself, a dehumidifier, an HVAC outlet, the outside and an unaffected area.
        /// </summary>
        public const string CON_LOG_CHAMBER = "C";
        public const string CON_LOG_DEHU = "D";
        public const string CON_LOG_HVAC = "H";
        public const string CON_LOG_OUTSIDE = "O";
        public const string CON_LOG_UNAFFECTED = "U";
        #endregion

        private GenericDataFactory DBFactory
        {
            get { return Bridge.DBFactory; }
        }

        #region Chambers
        /// <summary>
        /// The chambers of the loss last read by GetChambers.
        /// </summary>
        public Chambers Chambers { get; set; }

        public Chambers GetChambers(string lossId)
        {
            Chambers = new Chambers(lossId, DBFactory);
            return Chambers;
        }

        public Chamber GetChamber(string chamberId)
        {
            return new Chamber(string.Empty, chamberId, DBFactory);
        }

        /// <summary>
        /// Saves the chamber's name, description and colour; a new chamber (empty id) gets its chamber log, and
        /// the loss its outside and unaffected logs when it has none. The return value is the chamber's id.
        /// </summary>
        public ReturnMessage<string> SaveDryChamber(string chamberId, long lossIdNb, string lossId, string name, string description, Color color)
        {
            ReturnMessage<string> message = new ReturnMessage<string>();
            try
            {
                if (string.IsNullOrWhiteSpace(name))
                {
                    message.TextMessage = "Enter a name for the drying chamber.";
                    return message;
                }
                Chamber chamber = new Chamber(lossId, chamberId, DBFactory);
                bool isNew = chamber.NewRow;
                chamber.ChamberName = name.Trim();
                chamber.ChamberDescription = description;
                chamber.DryingChamberColor = color;
                chamber.Row.LOSS_ID_NB = lossIdNb;
                chamber.Save();
                if (isNew)
                {
                    AddLog(lossId, chamber.ChamberId, CON_LOG_CHAMBER, chamber.ChamberName);
                    if (new OutsideLogs(lossId, DBFactory).Count == 0)
                    {
                        AddLog(lossId, string.Empty, CON_LOG_OUTSIDE, "Outside");
                        AddLog(lossId, string.Empty, CON_LOG_UNAFFECTED, "Unaffected");
                    }
                }
                message.ReturnValue = chamber.ChamberId;
                message.Status = true;
            }
            catch (Exception ex)
            {
                ex.LogThis();
                message.ExceptionMessage = ex.Message;
            }
            return message;
        }

        /// <summary>
        /// The highest class of water (CLS_ID_NB) among the chamber's rooms; 0 when none has a class.
        /// </summary>
        public int GetMaxClassId(string chamberId)
        {
            IDbCommand command = DBFactory.GetCommand("SELECT MAX(DA.CLS_ID_NB) FROM DRY_CHAMBER DC INNER JOIN DRY_CHAMBER_AREA DCA ON DCA.CHAMBER_ID_NB = DC.CHAMBER_ID_NB " +
                "INNER JOIN DRY_AREA DA ON DA.AREA_ID_NB = DCA.AREA_ID_NB AND IsNull(DA.ACTIVE, 1) = 1 WHERE DC.GUID_TX = @ChamberId");
            DBFactory.AddParameter(command, "@ChamberId", DbType.String, chamberId);
            object value = DBFactory.ExecuteScalar(command);
            return value == null || value == DBNull.Value ? 0 : Convert.ToInt32(value);
        }
        #endregion

        #region Rooms of a chamber
        public ChamberAreas GetChamberAreas(string chamberId)
        {
            return new ChamberAreas(chamberId, DBFactory);
        }

        /// <summary>
        /// The chamber of the loss that holds the room; null when none does.
        /// </summary>
        public Chamber GetChamberOfArea(string lossId, string areaId)
        {
            return GetChambers(lossId).Cast<Chamber>().FirstOrDefault(chamber => GetChamberAreas(chamber.ChamberId).Any(area => area.AreaId == areaId));
        }

        /// <summary>
        /// The active rooms of the loss that are in no chamber (GUID_TX, AREA_NM).
        /// </summary>
        public DataTable AvailableAreasforDC(string chamberId, string lossId)
        {
            IDbCommand command = DBFactory.GetCommand("SELECT DA.GUID_TX, DA.AREA_NM FROM DRY_LEVEL DL INNER JOIN DRY_AREA DA ON DA.PARENT_ID_TX = DL.GUID_TX AND IsNull(DA.ACTIVE, 1) = 1 " +
                "WHERE DL.PARENT_ID_TX = @LossId AND IsNull(DL.ACTIVE, 1) = 1 AND DA.AREA_ID_NB NOT IN (SELECT DCA.AREA_ID_NB FROM DRY_CHAMBER_AREA DCA " +
                "INNER JOIN DRY_CHAMBER DC ON DC.CHAMBER_ID_NB = DCA.CHAMBER_ID_NB AND IsNull(DC.ACTIVE, 1) = 1 WHERE DC.PARENT_ID_TX = @LossId) ORDER BY DA.AREA_NM");
            DBFactory.AddParameter(command, "@LossId", DbType.String, lossId);
            return DBFactory.ExecuteTable(command);
        }

        /// <summary>
        /// Puts the room into the chamber, taking it out of any other chamber. The return value is the room's id.
        /// </summary>
        public ReturnMessage<string> AddChamberArea(string chamberId, string areaId)
        {
            ReturnMessage<string> message = new ReturnMessage<string>();
            try
            {
                IDbCommand remove = DBFactory.GetCommand("DELETE FROM DRY_CHAMBER_AREA WHERE AREA_ID_NB IN (SELECT AREA_ID_NB FROM DRY_AREA WHERE GUID_TX = @AreaId)");
                DBFactory.AddParameter(remove, "@AreaId", DbType.String, areaId);
                DBFactory.ExecuteNonQuery(remove);
                IDbCommand add = DBFactory.GetCommand("INSERT INTO DRY_CHAMBER_AREA (CHAMBER_ID_NB, AREA_ID_NB) SELECT DC.CHAMBER_ID_NB, DA.AREA_ID_NB FROM DRY_CHAMBER DC, DRY_AREA DA " +
                    "WHERE DC.GUID_TX = @ChamberId AND DA.GUID_TX = @AreaId");
                DBFactory.AddParameter(add, "@ChamberId", DbType.String, chamberId);
                DBFactory.AddParameter(add, "@AreaId", DbType.String, areaId);
                message.Status = DBFactory.ExecuteNonQuery(add) > 0;
                message.ReturnValue = areaId;
                if (!message.Status)
                    message.TextMessage = "The drying chamber or the room does not exist.";
            }
            catch (Exception ex)
            {
                ex.LogThis();
                message.ExceptionMessage = ex.Message;
            }
            return message;
        }

        /// <summary>
        /// Takes the rooms (their ids separated by commas) out of the chamber.
        /// </summary>
        public ReturnMessage<bool> DeleteDryChamberAreas(string chamberId, string areaIds)
        {
            ReturnMessage<bool> message = new ReturnMessage<bool>();
            try
            {
                string[] ids = (areaIds ?? string.Empty).Split(',').Select(id => id.Trim()).Where(id => id.Length > 0).ToArray();
                if (ids.Length > 0)
                {
                    IDbCommand command = DBFactory.GetCommand(string.Format("DELETE FROM DRY_CHAMBER_AREA WHERE CHAMBER_ID_NB IN (SELECT CHAMBER_ID_NB FROM DRY_CHAMBER WHERE GUID_TX = @ChamberId) " +
                        "AND AREA_ID_NB IN (SELECT AREA_ID_NB FROM DRY_AREA WHERE GUID_TX IN ({0}))", string.Join(", ", ids.Select((id, i) => "@Area" + i))));
                    DBFactory.AddParameter(command, "@ChamberId", DbType.String, chamberId);
                    for (int i = 0; i < ids.Length; i++)
                        DBFactory.AddParameter(command, "@Area" + i, DbType.String, ids[i]);
                    DBFactory.ExecuteNonQuery(command);
                }
                message.Status = message.ReturnValue = true;
            }
            catch (Exception ex)
            {
                ex.LogThis();
                message.ExceptionMessage = ex.Message;
            }
            return message;
        }
        #endregion

        #region Logs and dehumidifiers
        private Log AddLog(string lossId, string chamberId, string logType, string name)
        {
            Log log = new Log(string.Empty, DBFactory);
            log.Row.LOSS_GUID_TX = lossId;
            if (!string.IsNullOrEmpty(chamberId))
                log.Row.CHAMBER_GUID_TX = chamberId;
            log.Row.LOG_TYPE = logType;
            log.Row.LOG_NM = name;
            log.Save();
            return log;
        }

        /// <summary>
        /// Every active log of the chamber.
        /// </summary>
        public Logs GetChamberLogs(string chamberId)
        {
            return new Logs(chamberId, string.Empty, DBFactory);
        }

        /// <summary>
        /// The active logs of the chamber of one type (D: its dehumidifiers).
        /// </summary>
        public Logs GetChamberDehus(string chamberId, string logType)
        {
            return new Logs(chamberId, logType, DBFactory);
        }

        public OutsideLogs GetOutsideLogs(string lossId)
        {
            return new OutsideLogs(lossId, DBFactory);
        }

        /// <summary>
        /// A new dehumidifier log in the chamber, with no dehumidifier placed yet.
        /// </summary>
        public ILog AddDehu(string chamberId)
        {
            Chamber chamber = GetChamber(chamberId);
            int number = GetChamberDehus(chamberId, CON_LOG_DEHU).Count + 1;
            return AddLog(chamber.LossId, chamberId, CON_LOG_DEHU, "Dehumidifier " + number);
        }

        /// <summary>
        /// <paramref name="count"/> dehumidifiers of the model in the chamber, each on a log of its own; the last log.
        /// </summary>
        public ILog AddDehu(string chamberId, LGRHumidity dehumidifier, int count)
        {
            ILog log = null;
            for (int i = 0; i < count; i++)
            {
                log = AddDehu(chamberId);
                AssociateDehumidifier(log, dehumidifier);
            }
            return log;
        }

        /// <summary>
        /// Places a dehumidifier of the model on the log; it becomes the log's current one.
        /// </summary>
        public bool AssociateDehumidifier(ILog log, LGRHumidity dehumidifier)
        {
            try
            {
                new Dehu(log.LogId, dehumidifier, DBFactory).Save();
                return true;
            }
            catch (Exception ex)
            {
                ex.LogThis();
                return false;
            }
        }

        public Dehu GetLatestDehu(string logId)
        {
            return Dehu.GetLatest(logId, DBFactory);
        }

        /// <summary>
        /// The active dehumidifier models of the franchise.
        /// </summary>
        public LGRHumidities GetActiveDehumidifiers(string franId)
        {
            return new LGRHumidities(franId, string.Empty, DBFactory);
        }
        #endregion

        #region Readings
        public LogDetails GetLogDetail(string logId)
        {
            return new LogDetails(logId, DBFactory);
        }

        public OutsideLogDetails GetOutsideLogDetail(string logId)
        {
            return new OutsideLogDetails(logId, DBFactory);
        }

        /// <summary>
        /// A new reading of the log, in the table of its type (outside and unaffected readings apart).
        /// </summary>
        public ILogDetail GetNewLogDetail(ILog log)
        {
            ILogDetail detail = IsOutsideLog(log.LogType) ? (ILogDetail)new OutsideLogDetail(string.Empty, DBFactory) : new LogDetail(string.Empty, DBFactory);
            detail.ParentId = log.LogId;
            return detail;
        }

        private static bool IsOutsideLog(string logType)
        {
            string type = (logType ?? string.Empty).Trim().ToUpper();
            return type == CON_LOG_OUTSIDE || type == CON_LOG_UNAFFECTED;
        }
        #endregion
    }
}
