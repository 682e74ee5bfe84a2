using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using ZenveTo.DataLayer;

namespace ZenveTo.BaseClasses
{
    /// <summary>
    /// The rows of a query, each as its row class, in a typed DataTable.
    /// </summary>
    /// <typeparam name="TItem">the row class</typeparam>
    /// <typeparam name="TTable">the typed table</typeparam>
    /// <typeparam name="TRow">the typed row</typeparam>
    public class BFTableRows<TItem, TTable, TRow> : IEnumerable<TItem>, System.IDisposable
        where TItem : BFTableRow<TRow, TTable>, new()
        where TTable : DataTable, new()
        where TRow : DataRow
    {
        #region Fields
        private readonly List<TItem> _items = new List<TItem>();
        #endregion

        #region Constructors
        public BFTableRows()
        {
            Table = new TTable();
        }

        public BFTableRows(GenericDataFactory dbFactory)
            : this()
        {
            DBFactory = dbFactory;
        }
        #endregion

        #region Properties
        public GenericDataFactory DBFactory { get; set; }

        public TTable Table { get; set; }

        public TItem CurrentRow { get; set; }

        public int Count
        {
            get { return _items.Count; }
        }

        public TItem this[int index]
        {
            get { return _items[index]; }
        }

        /// <summary>
        /// The item whose key columns hold these values, in the order of the row class's keys.
        /// </summary>
        public TItem this[params string[] keyValues]
        {
            get
            {
                return _items.FirstOrDefault(item => item.Keys.Count >= keyValues.Length
                    && keyValues.Select((value, i) => string.Equals(item.Row[item.Keys[i]].ToString().Trim(), value)).All(equal => equal));
            }
        }
        #endregion

        #region Methods
        public void FillTable(string sql)
        {
            FillTable(DBFactory.GetCommand(sql));
        }

        /// <summary>
        /// Loads the rows of the command; each becomes an item that exists in the database.
        /// </summary>
        public void FillTable(IDbCommand command)
        {
            _items.Clear();
            Table.Clear();
            DBFactory.FillTable(command, Table);
            foreach (TRow row in Table.Rows)
                _items.Add(CreateItem(row, true));
        }

        /// <summary>
        /// A new item on a new row of this table, not yet added nor saved.
        /// </summary>
        public TItem GetNewRow()
        {
            return CreateItem((TRow)Table.NewRow(), false);
        }

        public void AddRow(TItem item)
        {
            if (item.Row.RowState == DataRowState.Detached && item.Row.Table == Table)
                Table.Rows.Add(item.Row);
            _items.Add(item);
        }

        /// <summary>
        /// Removes every item from the database and from this collection.
        /// </summary>
        public void RemoveAll()
        {
            foreach (TItem item in _items.Where(i => i.IsExists))
                item.Remove();
            _items.Clear();
            Table.Clear();
        }

        private TItem CreateItem(TRow row, bool exists)
        {
            TItem item = new TItem();
            item.Attach(row, DBFactory, exists);
            return item;
        }

        public IEnumerator<TItem> GetEnumerator()
        {
            return _items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public virtual void Dispose()
        {
            foreach (TItem item in _items)
                item.Dispose();
            _items.Clear();
        }
        #endregion
    }
}
