// SqlServerStandIn: a stand-in for the SQL Server server on this machine, on SQLite (not Microsoft's product).
// Command parameters; their values are handed on to SQLite's parameters when the command runs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;

namespace SqlServerStandIn
{
    /// <summary>A parameter of a stand-in command (@name, as T-SQL writes it).</summary>
    public sealed class StandInParameter : DbParameter
    {
        private string _name = string.Empty;
        private DbType? _dbType;
        private object _value;

        public StandInParameter() { }

        public StandInParameter(string name, object value)
        {
            ParameterName = name;
            Value = value;
        }

        public override DbType DbType
        {
            get { return _dbType ?? TypeOf(_value); }
            set { _dbType = value; }
        }

        public override ParameterDirection Direction { get; set; } = ParameterDirection.Input;
        public override bool IsNullable { get; set; } = true;

        /// <summary>The name, always with its @.</summary>
        public override string ParameterName
        {
            get { return _name; }
            // A missing @ is added, and SQLite's : and $ prefixes are kept. SqlParameter's
            // ParameterName gives back the name exactly as it was set.
            set { _name = string.IsNullOrEmpty(value) || value[0] == '@' || value[0] == ':' || value[0] == '$' ? value ?? string.Empty : "@" + value; }
        }

        public override int Size { get; set; }
        public override string SourceColumn { get; set; } = string.Empty;
        public override bool SourceColumnNullMapping { get; set; }
        public override DataRowVersion SourceVersion { get; set; } = DataRowVersion.Current;

        public override object Value
        {
            get { return _value; }
            set { _value = value; }
        }

        public override void ResetDbType()
        {
            _dbType = null;
        }

        /// <summary>The DbType of a value, for a parameter whose DbType was never set (as SqlClient infers it).</summary>
        private static DbType TypeOf(object value)
        {
            switch (Convert.GetTypeCode(value))
            {
                case TypeCode.Boolean: return DbType.Boolean;
                case TypeCode.Byte: return DbType.Byte;
                case TypeCode.Int16: return DbType.Int16;
                case TypeCode.Int32: return DbType.Int32;
                case TypeCode.Int64: return DbType.Int64;
                case TypeCode.Single:
                case TypeCode.Double: return DbType.Double;
                case TypeCode.Decimal: return DbType.Decimal;
                case TypeCode.DateTime: return DbType.DateTime;
                // Single maps to Double, and any type not listed, such as TimeSpan or
                // DateTimeOffset, maps to String. SqlClient infers Single, Time and DateTimeOffset
                // for these.
                default: return value is byte[] ? DbType.Binary : value is Guid ? DbType.Guid : DbType.String;
            }
        }

        /// <summary>The value as SQLite takes it: null is DBNull, a Guid its text, an enum its number.</summary>
        internal object SqliteValue
        {
            get
            {
                if (_value == null) return DBNull.Value;
                if (_value is Guid) return _value.ToString();
                if (_value is Enum) return Convert.ToInt64(_value);
                return _value;
            }
        }

        /// <summary>The DbType that SQLite binds by (Guids are kept as text).</summary>
        internal DbType SqliteDbType
        {
            get
            {
                if (_value is Guid || DbType == DbType.Guid) return DbType.String;
                if (_value is Enum) return DbType.Int64;
                return DbType;
            }
        }
    }

    /// <summary>The parameters of a stand-in command.</summary>
    public sealed class StandInParameterCollection : DbParameterCollection
    {
        private readonly List<StandInParameter> _items = new List<StandInParameter>();

        internal IEnumerable<StandInParameter> Items
        {
            get { return _items; }
        }

        public override int Count
        {
            get { return _items.Count; }
        }

        public override object SyncRoot
        {
            get { return ((ICollection)_items).SyncRoot; }
        }

        public override int Add(object value)
        {
            // A null is stored here. SqlParameterCollection throws ArgumentNullException for null
            // and ArgumentException for a parameter already held by another collection.
            _items.Add((StandInParameter)value);
            return _items.Count - 1;
        }

        public override void AddRange(Array values)
        {
            foreach (object value in values) Add(value);
        }

        public override void Clear()
        {
            _items.Clear();
        }

        public override bool Contains(object value)
        {
            return _items.Contains(value as StandInParameter);
        }

        public override bool Contains(string value)
        {
            return IndexOf(value) >= 0;
        }

        public override void CopyTo(Array array, int index)
        {
            ((ICollection)_items).CopyTo(array, index);
        }

        public override IEnumerator GetEnumerator()
        {
            return _items.GetEnumerator();
        }

        public override int IndexOf(object value)
        {
            return _items.IndexOf(value as StandInParameter);
        }

        public override int IndexOf(string parameterName)
        {
            string name = new StandInParameter { ParameterName = parameterName }.ParameterName;
            return _items.FindIndex(p => string.Equals(p.ParameterName, name, StringComparison.OrdinalIgnoreCase));
        }

        public override void Insert(int index, object value)
        {
            _items.Insert(index, (StandInParameter)value);
        }

        public override void Remove(object value)
        {
            _items.Remove(value as StandInParameter);
        }

        public override void RemoveAt(int index)
        {
            _items.RemoveAt(index);
        }

        public override void RemoveAt(string parameterName)
        {
            // An unknown name gives index -1 and so ArgumentOutOfRangeException from the list,
            // where SqlParameterCollection throws IndexOutOfRangeException.
            RemoveAt(IndexOf(parameterName));
        }

        protected override DbParameter GetParameter(int index)
        {
            return _items[index];
        }

        protected override DbParameter GetParameter(string parameterName)
        {
            int index = IndexOf(parameterName);
            if (index < 0) throw new IndexOutOfRangeException("No parameter named " + parameterName);
            return _items[index];
        }

        protected override void SetParameter(int index, DbParameter value)
        {
            _items[index] = (StandInParameter)value;
        }

        protected override void SetParameter(string parameterName, DbParameter value)
        {
            _items[IndexOf(parameterName)] = (StandInParameter)value;
        }
    }
}
