using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using ZenveTo.DataLayer;

namespace ZenveTo.BaseClasses
{
    /// <summary>
    /// One row of a database table held in a typed DataTable: loaded by a query, saved by its key columns
    /// (insert when it does not exist yet, update when it does), removed by its key.
    /// </summary>
    /// <typeparam name="TRow">the typed row</typeparam>
    /// <typeparam name="TTable">the typed table</typeparam>
    public abstract class BFTableRow<TRow, TTable> : ITableRow, IDisposable
        where TRow : DataRow
        where TTable : DataTable, new()
    {
        #region Fields
        private readonly List<string> _keys = new List<string>();
        private string _tableName;
        #endregion

        #region Constructors
        protected BFTableRow()
        {
            Table = new TTable();
            initialize();
            Row = (TRow)Table.NewRow();
            Table.Rows.Add(Row);
        }

        protected BFTableRow(GenericDataFactory dbFactory)
            : this()
        {
            DBFactory = dbFactory;
        }

        protected BFTableRow(TRow row, GenericDataFactory dbFactory)
        {
            Table = (TTable)row.Table;
            initialize();
            Row = row;
            DBFactory = dbFactory;
            IsExists = true;
        }
        #endregion

        /// <summary>
        /// Sets the key columns, the table name and the logging options of the row class.
        /// </summary>
        public abstract void initialize();

        #region Properties
        public GenericDataFactory DBFactory { get; set; }

        public TTable Table { get; protected set; }

        public TRow Row { get; protected set; }

        /// <summary>
        /// The database table; the typed table's name when none is set.
        /// </summary>
        public string TableName
        {
            get { return string.IsNullOrEmpty(_tableName) ? Table.TableName : _tableName; }
            set { _tableName = value; }
        }

        /// <summary>
        /// True when the row is stored in the database.
        /// </summary>
        public bool IsExists { get; set; }

        /// <summary>
        /// True when the row is not stored yet: Save inserts it.
        /// </summary>
        public bool NewRow
        {
            get { return !IsExists; }
        }

        /// <summary>
        /// True while the row has changes that are not saved.
        /// </summary>
        public bool Dirty
        {
            get { return Row.RowState != DataRowState.Unchanged; }
            set
            {
                if (!value)
                    Row.AcceptChanges();
                else if (Row.RowState == DataRowState.Unchanged)
                    Row.SetModified();
            }
        }

        public bool MaintainTransactionLog { get; set; }

        /// <summary>
        /// When set, Save writes CREATION_USER_ID/CREATION_DT on insert and UPDATE_USER_ID/UPDATE_DT on update.
        /// </summary>
        public bool IsMaintainUpdateAndCreationUserInfo { get; set; }

        public string NotifyAction
        {
            get { return NewRow ? "INSERT" : "UPDATE"; }
        }

        public IList<string> Keys
        {
            get { return _keys; }
        }
        #endregion

        #region Keys
        public void AddKey(string columnName)
        {
            if (!_keys.Contains(columnName))
                _keys.Add(columnName);
        }

        public void AddKeys(string columnNames)
        {
            foreach (string columnName in columnNames.Split(','))
                AddKey(columnName.Trim());
        }
        #endregion

        #region Loading
        /// <summary>
        /// Loads the first row of the query; when there is none, a new row stands ready to be inserted.
        /// </summary>
        public void SetRow(string sql)
        {
            SetRow(DBFactory.GetCommand(sql));
        }

        public void SetRow(IDbCommand command)
        {
            Table.Clear();
            DBFactory.FillTable(command, Table);
            IsExists = Table.Rows.Count > 0;
            if (IsExists)
            {
                Row = (TRow)Table.Rows[0];
            }
            else
            {
                Row = (TRow)Table.NewRow();
                Table.Rows.Add(Row);
            }
        }

        /// <summary>
        /// Makes this object stand for a row of a loaded table.
        /// </summary>
        internal void Attach(TRow row, GenericDataFactory dbFactory, bool exists)
        {
            Table = (TTable)row.Table;
            Row = row;
            DBFactory = dbFactory;
            IsExists = exists;
        }

        public object GetDataValue(string columnName)
        {
            return Row.Table.Columns.Contains(columnName) ? Row[columnName] : null;
        }
        #endregion

        #region Saving
        /// <summary>
        /// Inserts the row when it is new, else updates it by its keys.
        /// </summary>
        public virtual void Save()
        {
            if (IsMaintainUpdateAndCreationUserInfo)
                SetAuditInfo();

            if (NewRow)
                Insert();
            else
                Update();

            Row.AcceptChanges();
            IsExists = true;
        }

        /// <summary>
        /// Writes the row's columns to the stored row of the same keys.
        /// </summary>
        public virtual void Update()
        {
            List<DataColumn> columns = StoredColumns().Where(c => !_keys.Contains(c.ColumnName)).ToList();
            if (columns.Count == 0)
                return;

            IDbCommand command = DBFactory.GetCommand(string.Format("UPDATE {0} SET {1} WHERE {2}", TableName,
                string.Join(", ", columns.Select((c, i) => string.Format("[{0}] = @p{1}", c.ColumnName, i))), KeyFilter()));
            for (int i = 0; i < columns.Count; i++)
                DBFactory.AddParameter(command, "@p" + i, DbTypeOf(columns[i]), Row[columns[i]]);
            AddKeyParameters(command);
            DBFactory.ExecuteNonQuery(command);
        }

        private void Insert()
        {
            List<DataColumn> columns = StoredColumns().Where(c => !Row.IsNull(c)).ToList();
            IDbCommand command = DBFactory.GetCommand(string.Format("INSERT INTO {0} ({1}) VALUES ({2})", TableName,
                string.Join(", ", columns.Select(c => "[" + c.ColumnName + "]")),
                string.Join(", ", columns.Select((c, i) => "@p" + i))));
            for (int i = 0; i < columns.Count; i++)
                DBFactory.AddParameter(command, "@p" + i, DbTypeOf(columns[i]), Row[columns[i]]);
            DBFactory.ExecuteNonQuery(command);
        }

        /// <summary>
        /// Deletes the stored row of this row's keys.
        /// </summary>
        public virtual void Remove()
        {
            IDbCommand command = DBFactory.GetCommand(string.Format("DELETE FROM {0} WHERE {1}", TableName, KeyFilter()));
            AddKeyParameters(command);
            DBFactory.ExecuteNonQuery(command);
            IsExists = false;
        }

        private void SetAuditInfo()
        {
            string user = NewRow ? "CREATION_USER_ID" : "UPDATE_USER_ID";
            string date = NewRow ? "CREATION_DT" : "UPDATE_DT";
            if (Table.Columns.Contains(user))
                Row[user] = DBFactory.CurrentUserId;
            if (Table.Columns.Contains(date))
                Row[date] = DateTime.Now;
        }

        /// <summary>
        /// The columns of the typed table (columns that a joined query added are not stored).
        /// </summary>
        private IEnumerable<DataColumn> StoredColumns()
        {
            DataColumnCollection own = new TTable().Columns;
            return Table.Columns.Cast<DataColumn>().Where(c => own.Contains(c.ColumnName) && !c.AutoIncrement);
        }

        private string KeyFilter()
        {
            return string.Join(" AND ", _keys.Select((k, i) => string.Format("[{0}] = @k{1}", k, i)));
        }

        private void AddKeyParameters(IDbCommand command)
        {
            for (int i = 0; i < _keys.Count; i++)
                DBFactory.AddParameter(command, "@k" + i, DbTypeOf(Table.Columns[_keys[i]]), Row[_keys[i]]);
        }

        private static DbType DbTypeOf(DataColumn column)
        {
            switch (Type.GetTypeCode(column.DataType))
            {
                case TypeCode.Boolean: return DbType.Boolean;
                case TypeCode.Int16: return DbType.Int16;
                case TypeCode.Int32: return DbType.Int32;
                case TypeCode.Int64: return DbType.Int64;
                case TypeCode.Single: return DbType.Single;
                case TypeCode.Double: return DbType.Double;
                case TypeCode.Decimal: return DbType.Decimal;
                case TypeCode.DateTime: return DbType.DateTime;
                default: return column.DataType == typeof(Guid) ? DbType.Guid : column.DataType == typeof(byte[]) ? DbType.Binary : DbType.String;
            }
        }
        #endregion

        public virtual void Dispose()
        {
            Row = null;
            DBFactory = null;
        }
    }
}
