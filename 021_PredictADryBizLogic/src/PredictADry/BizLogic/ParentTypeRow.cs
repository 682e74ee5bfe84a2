using System;
using System.Data;
using ZenveTo.BaseClasses;
using ZenveTo.DataLayer;

namespace PredictADry.BizLogic
{
    /// <summary>
    /// A row that belongs to a parent (PARENT_ID_TX) and is one of its kind there, such as a loss's contact of one type or a
    /// contact's address of one type; read by its parent and kind, or by its global id, which its first save gives it.
    /// </summary>
    public abstract class ParentTypeRow<TRow, TTable> : BFTableRow<TRow, TTable>
        where TRow : DataRow
        where TTable : DataTable, new()
    {
        protected ParentTypeRow() { }

        protected ParentTypeRow(GenericDataFactory dbFactory) : base(dbFactory) { }

        public override void initialize()
        {
            AddKey("GUID_TX");
            MaintainTransactionLog = false;
            IsMaintainUpdateAndCreationUserInfo = false;
        }

        public string GlobalId
        {
            get { return Row["GUID_TX"] as string ?? string.Empty; }
        }

        /// <summary>
        /// Reads the row of the parent and kind; a new one of that parent and kind when none is stored.
        /// </summary>
        protected void Load(string typeColumn, string parentId, string type)
        {
            IDbCommand command = DBFactory.GetCommand(string.Format("SELECT * FROM {0} WHERE PARENT_ID_TX = @ParentId AND {1} = @Type", TableName, typeColumn));
            DBFactory.AddParameter(command, "@ParentId", DbType.String, parentId);
            DBFactory.AddParameter(command, "@Type", DbType.String, type);
            SetRow(command);
            if (NewRow)
            {
                Row["PARENT_ID_TX"] = parentId;
                Row[typeColumn] = type;
            }
        }

        /// <summary>
        /// Reads the row of the global id.
        /// </summary>
        protected void Load(string globalId)
        {
            IDbCommand command = DBFactory.GetCommand(string.Format("SELECT * FROM {0} WHERE GUID_TX = @GlobalId", TableName));
            DBFactory.AddParameter(command, "@GlobalId", DbType.String, globalId);
            SetRow(command);
        }

        public override void Save()
        {
            if (string.IsNullOrEmpty(GlobalId))
                Row["GUID_TX"] = Guid.NewGuid().ToString();
            base.Save();
        }
    }
}
