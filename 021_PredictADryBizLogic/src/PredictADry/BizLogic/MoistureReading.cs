using System;
using System.Data;
using ZenveTo.BaseClasses;
using ZenveTo.DataLayer;
using ReadingDataTable = PredictADry.BizLogic.PredictADryDataModel.MOISTUREREADINGDataTable;
using ReadingRow = PredictADry.BizLogic.PredictADryDataModel.MOISTUREREADINGRow;

namespace PredictADry.BizLogic
{
    /// <summary>
    /// A moisture reading of a moisture point (table MOISTUREREADING): the reading, the EMC it is dried to, the height,
    /// temperature, meter and the trip it was taken in.
    /// </summary>
    public class MoistureReading : BFTableRow<ReadingRow, ReadingDataTable>
    {
        public override void initialize()
        {
            AddKey("UniqueId");
            MaintainTransactionLog = false;
            IsMaintainUpdateAndCreationUserInfo = false;
        }

        public MoistureReading() { }

        /// <summary>
        /// The stored reading of this id; a new one, saved by Save, when none is stored.
        /// </summary>
        public MoistureReading(string id, GenericDataFactory dbFactory) : base(dbFactory)
        {
            IDbCommand command = DBFactory.GetCommand("SELECT * FROM MOISTUREREADING WHERE UniqueId = @Id");
            DBFactory.AddParameter(command, "@Id", DbType.String, id ?? string.Empty);
            SetRow(command);
        }

        #region Properties
        public string Id
        {
            get { return Row.GetDataRowColumnValue("UniqueId", string.Empty); }
            set { Row.UniqueId = value; }
        }

        public string ParentId
        {
            get { return Row.GetDataRowColumnValue("ParentId", string.Empty); }
            set { Row.ParentId = value; }
        }

        public double Reading
        {
            get { return Row.GetDataRowColumnValue("Reading", 0d); }
            set { Row.Reading = value; }
        }

        public double EMC
        {
            get { return Row.GetDataRowColumnValue("EMC", 0d); }
            set { Row.EMC = value; }
        }

        public double StandardEMC
        {
            get { return Row.GetDataRowColumnValue("STANDARD_EMC", 0d); }
            set { Row.STANDARD_EMC = value; }
        }

        /// <summary>
        /// The drying goal of the reading: the point's material EMC where the query that loaded it joined one
        /// (MoistureMappingUtil.GetMoistureReadingPoints), else the reading's own EMC.
        /// </summary>
        public double GoalEmc
        {
            get
            {
                object goal = Table.Columns.Contains("GOAL_EMC") ? Row["GOAL_EMC"] : DBNull.Value;
                return goal == DBNull.Value ? EMC : Convert.ToDouble(goal);
            }
        }

        /// <summary>
        /// How far the reading is above its EMC; 0 once it is dry.
        /// </summary>
        public double ToGo
        {
            get { return Math.Max(0, Reading - EMC); }
        }

        public double Height
        {
            get { return Row.GetDataRowColumnValue("Height", 0d); }
            set { Row.Height = value; }
        }

        public string HeightText
        {
            get { return Row.GetDataRowColumnValue("Height_Tx", string.Empty); }
            set { Row.Height_Tx = value; }
        }

        public double Temperature
        {
            get { return Row.GetDataRowColumnValue("Temperature", 0d); }
            set { Row.Temperature = value; }
        }

        public double VapourPressure
        {
            get { return Row.GetDataRowColumnValue("VapourPressure", 0d); }
            set { Row.VapourPressure = value; }
        }

        public string MeterID
        {
            get { return Row.GetDataRowColumnValue("METERID", string.Empty); }
            set { Row.METERID = value; }
        }

        /// <summary>
        /// The reading as typed on the map screen, before it is taken as the Reading (not stored).
        /// </summary>
        public string ReadingVal { get; set; }

        /// <summary>
        /// When the reading was taken, as text in the culture of the screens; empty when not set.
        /// </summary>
        public string TimeStamp
        {
            get { return Row.IsNull("TimeStamp") ? string.Empty : Row.TimeStamp.ToString(); }
            set { Row.TimeStamp = DateTime.Parse(value); }
        }

        public bool Active
        {
            get { return Row.GetDataRowColumnValue("ACTIVE", true); }
            set { Row.ACTIVE = value; }
        }

        #endregion

        /// <summary>
        /// Stores the reading; a reading without an id (a new one, or a copy whose id was cleared) gets a new id.
        /// </summary>
        public override void Save()
        {
            if (string.IsNullOrEmpty(Id))
                Id = Guid.NewGuid().ToString();
            if (Row.IsNull("ACTIVE"))
                Row.ACTIVE = true;
            base.Save();
        }

        /// <summary>
        /// The reading as the map screens list it: its time, reading, EMC, to go, temperature and vapour pressure.
        /// </summary>
        public override string ToString()
        {
            return string.Join("   ", TimeStamp, Reading, EMC, ToGo, Temperature, VapourPressure);
        }
    }
}
