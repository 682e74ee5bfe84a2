using System;
using System.Data;
using System.Drawing;
using ZenveTo.BaseClasses;
using ZenveTo.DataLayer;
using ChamberAreaDataTable = PredictADry.BizLogic.PredictADryDataModel.DRY_CHAMBER_AREADataTable;
using ChamberAreaRow = PredictADry.BizLogic.PredictADryDataModel.DRY_CHAMBER_AREARow;
using ChamberDataTable = PredictADry.BizLogic.PredictADryDataModel.DRY_CHAMBERDataTable;
using ChamberRow = PredictADry.BizLogic.PredictADryDataModel.DRY_CHAMBERRow;

namespace PredictADry.BizLogic
{
    /// <summary>
    /// A drying chamber of a loss (table DRY_CHAMBER): the rooms dried together, by its global id.
    /// </summary>
    public class Chamber : BFTableRow<ChamberRow, ChamberDataTable>
    {
        public override void initialize()
        {
            AddKey("GUID_TX");
            MaintainTransactionLog = false;
            IsMaintainUpdateAndCreationUserInfo = false;
        }

        public Chamber() { }

        /// <summary>
        /// The stored chamber of this id; a new active chamber of the loss, saved by Save, when none is stored
        /// (a new global id when <paramref name="chamberId"/> is empty).
        /// </summary>
        public Chamber(string lossId, string chamberId, GenericDataFactory dbFactory) : base(dbFactory)
        {
            IDbCommand command = DBFactory.GetCommand("SELECT * FROM DRY_CHAMBER WHERE GUID_TX = @ChamberId");
            DBFactory.AddParameter(command, "@ChamberId", DbType.String, chamberId ?? string.Empty);
            SetRow(command);
            if (NewRow)
            {
                Row.GUID_TX = string.IsNullOrEmpty(chamberId) ? Guid.NewGuid().ToString() : chamberId;
                Row.PARENT_ID_TX = lossId;
                Row.ACTIVE = true;
            }
        }

        public string ChamberId
        {
            get { return Row.GetDataRowColumnValue("GUID_TX", string.Empty); }
        }

        public string LossId
        {
            get { return Row.GetDataRowColumnValue("PARENT_ID_TX", string.Empty); }
        }

        public string ChamberName
        {
            get { return Row.GetDataRowColumnValue("CHAMBER_NM", string.Empty); }
            set { Row.CHAMBER_NM = value; }
        }

        public string ChamberDescription
        {
            get { return Row.GetDataRowColumnValue("CHAMBER_DESC", string.Empty); }
            set { Row.CHAMBER_DESC = value; }
        }

        /// <summary>
        /// The chamber's colour on the floor plan, stored as "red, green, blue" (as the floor plan reads it).
        /// </summary>
        public Color DryingChamberColor
        {
            get
            {
                string[] data = Row.GetDataRowColumnValue("COLOR", string.Empty).Split(',');
                int red, green, blue;
                if (data.Length == 3 && int.TryParse(data[0], out red) && int.TryParse(data[1], out green) && int.TryParse(data[2], out blue))
                    return Color.FromArgb(red, green, blue);
                return Color.Transparent;
            }
            set { Row.COLOR = string.Format("{0}, {1}, {2}", value.R, value.G, value.B); }
        }

        /// <summary>
        /// True once the chamber's dry-out is confirmed: its readings are no longer edited.
        /// </summary>
        public bool IsDryoutConfirmed
        {
            get { return Row.GetDataRowColumnValue("DRYOUT_CONFIRM_IN", false); }
            set { Row.DRYOUT_CONFIRM_IN = value; }
        }

        /// <summary>
        /// When the dry-out was confirmed or withdrawn; empty when never.
        /// </summary>
        public string DryoutTimestamp
        {
            get { return Row.IsNull("DRYOUT_TS") ? string.Empty : Row.DRYOUT_TS.ToString(); }
            set
            {
                DateTime timestamp;
                if (DateTime.TryParse(value, out timestamp))
                    Row.DRYOUT_TS = timestamp;
                else
                    Row["DRYOUT_TS"] = DBNull.Value;
            }
        }

        /// <summary>
        /// The rooms of the chamber.
        /// </summary>
        public ChamberAreas ChamberAreas
        {
            get { return new ChamberAreas(ChamberId, DBFactory); }
        }
    }

    /// <summary>
    /// The active drying chambers of a loss, in the order they were made.
    /// </summary>
    public class Chambers : BFTableRows<Chamber, ChamberDataTable, ChamberRow>
    {
        public Chambers() { }

        public Chambers(string lossId, GenericDataFactory dbFactory) : base(dbFactory)
        {
            IDbCommand command = DBFactory.GetCommand("SELECT * FROM DRY_CHAMBER WHERE PARENT_ID_TX = @LossId AND IsNull(ACTIVE, 1) = 1 ORDER BY CHAMBER_ID_NB");
            DBFactory.AddParameter(command, "@LossId", DbType.String, lossId);
            FillTable(command);
        }

        /// <summary>
        /// Makes the chamber of this id the current one.
        /// </summary>
        public void SetCurrentRow(string chamberId)
        {
            CurrentRow = this[chamberId];
        }
    }

    /// <summary>
    /// A room of a drying chamber (table DRY_CHAMBER_AREA), with the room's global id and name.
    /// </summary>
    public class ChamberArea : BFTableRow<ChamberAreaRow, ChamberAreaDataTable>
    {
        public override void initialize()
        {
            AddKeys("CHAMBER_ID_NB,AREA_ID_NB");
            MaintainTransactionLog = false;
            IsMaintainUpdateAndCreationUserInfo = false;
        }

        public string AreaId
        {
            get { return Row.GetDataRowColumnValue("AREA_GUID_TX", string.Empty); }
        }

        public string AreaName
        {
            get { return Row.GetDataRowColumnValue("AREA_NM", string.Empty); }
        }

        /// <summary>
        /// The room itself.
        /// </summary>
        public Area Area
        {
            get { return new Area(AreaId, DBFactory); }
        }
    }

    /// <summary>
    /// The active rooms of a drying chamber.
    /// </summary>
    public class ChamberAreas : BFTableRows<ChamberArea, ChamberAreaDataTable, ChamberAreaRow>
    {
        public ChamberAreas() { }

        public ChamberAreas(string chamberId, GenericDataFactory dbFactory) : base(dbFactory)
        {
            IDbCommand command = DBFactory.GetCommand("SELECT DCA.CHAMBER_ID_NB, DCA.AREA_ID_NB, DA.GUID_TX AS AREA_GUID_TX, DA.AREA_NM FROM DRY_CHAMBER DC " +
                "INNER JOIN DRY_CHAMBER_AREA DCA ON DCA.CHAMBER_ID_NB = DC.CHAMBER_ID_NB " +
                "INNER JOIN DRY_AREA DA ON DA.AREA_ID_NB = DCA.AREA_ID_NB AND IsNull(DA.ACTIVE, 1) = 1 " +
                "WHERE DC.GUID_TX = @ChamberId ORDER BY DA.AREA_NM");
            DBFactory.AddParameter(command, "@ChamberId", DbType.String, chamberId);
            FillTable(command);
        }
    }
}
