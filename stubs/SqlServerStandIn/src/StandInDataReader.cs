// SqlServerStandIn: a stand-in for the SQL Server server on this machine, on SQLite (not Microsoft's product).
// The reader: SQLite's rows, with SQL Server's type for integer expressions.
using System;
using System.Collections;
using System.Data;
using System.Data.Common;

namespace SqlServerStandIn
{
    /// <summary>
    /// Hands on SQLite's reader. A column that is an expression (no declared type) holding integers is SQL Server's
    /// int there (a literal, CASE ... THEN 1, COUNT(*)), so it is read as Int32 rather than SQLite's Int64.
    /// </summary>
    internal sealed class StandInDataReader : DbDataReader
    {
        private readonly DbDataReader _inner;
        private bool[] _asInt32;

        public StandInDataReader(DbDataReader inner)
        {
            _inner = inner;
        }

        /// <summary>Whether column <paramref name="i"/> of the current result is an integer expression.</summary>
        private bool AsInt32(int i)
        {
            if (_asInt32 == null)
            {
                _asInt32 = new bool[_inner.FieldCount];
                for (int c = 0; c < _asInt32.Length; c++)
                    _asInt32[c] = string.IsNullOrEmpty(_inner.GetDataTypeName(c)) && _inner.GetFieldType(c) == typeof(long);
            }
            return _asInt32[i];
        }

        public override object GetValue(int i)
        {
            object value = _inner.GetValue(i);
            // A value outside Int32's range stays Int64 here, so one column can give both types,
            // while SqlDataReader gives every value of a column the column's type.
            return AsInt32(i) && value is long && (long)value >= int.MinValue && (long)value <= int.MaxValue ? (object)(int)(long)value : value;
        }

        public override int GetValues(object[] values)
        {
            int count = Math.Min(values.Length, FieldCount);
            for (int i = 0; i < count; i++) values[i] = GetValue(i);
            return count;
        }

        public override Type GetFieldType(int i)
        {
            return AsInt32(i) ? typeof(int) : _inner.GetFieldType(i);
        }

        public override DataTable GetSchemaTable()
        {
            DataTable schema = _inner.GetSchemaTable();
            if (schema != null)
                foreach (DataRow row in schema.Rows)
                    if (AsInt32(Convert.ToInt32(row["ColumnOrdinal"]))) row["DataType"] = typeof(int);
            return schema;
        }

        public override bool NextResult()
        {
            _asInt32 = null;
            return _inner.NextResult();
        }

        public override int GetInt32(int i) { return AsInt32(i) ? Convert.ToInt32(_inner.GetValue(i)) : _inner.GetInt32(i); }
        public override object this[int i] { get { return GetValue(i); } }
        public override object this[string name] { get { return GetValue(GetOrdinal(name)); } }
        public override IEnumerator GetEnumerator() { return new DbEnumerator(this); }
        public override int Depth { get { return _inner.Depth; } }
        public override int FieldCount { get { return _inner.FieldCount; } }
        public override bool HasRows { get { return _inner.HasRows; } }
        public override bool IsClosed { get { return _inner.IsClosed; } }
        public override int RecordsAffected { get { return _inner.RecordsAffected; } }
        public override bool Read() { return _inner.Read(); }
        public override void Close() { _inner.Close(); }
        public override bool GetBoolean(int i) { return _inner.GetBoolean(i); }
        public override byte GetByte(int i) { return _inner.GetByte(i); }
        public override long GetBytes(int i, long offset, byte[] buffer, int bufferOffset, int length) { return _inner.GetBytes(i, offset, buffer, bufferOffset, length); }
        public override char GetChar(int i) { return _inner.GetChar(i); }
        public override long GetChars(int i, long offset, char[] buffer, int bufferOffset, int length) { return _inner.GetChars(i, offset, buffer, bufferOffset, length); }
        /// <summary>
        /// This gives SQLite's declared type, which is null or empty for an expression even where
        /// GetFieldType says Int32. SqlDataReader gives SQL Server's type names, such as int.
        /// </summary>
        public override string GetDataTypeName(int i) { return _inner.GetDataTypeName(i); }
        public override DateTime GetDateTime(int i) { return _inner.GetDateTime(i); }
        public override decimal GetDecimal(int i) { return _inner.GetDecimal(i); }
        public override double GetDouble(int i) { return _inner.GetDouble(i); }
        public override float GetFloat(int i) { return _inner.GetFloat(i); }
        public override Guid GetGuid(int i) { return _inner.GetGuid(i); }
        public override short GetInt16(int i) { return _inner.GetInt16(i); }
        public override long GetInt64(int i) { return _inner.GetInt64(i); }
        public override string GetName(int i) { return _inner.GetName(i); }
        public override int GetOrdinal(string name) { return _inner.GetOrdinal(name); }
        public override string GetString(int i) { return _inner.GetString(i); }
        public override bool IsDBNull(int i) { return _inner.IsDBNull(i); }

        protected override void Dispose(bool disposing)
        {
            if (disposing) _inner.Dispose();
            base.Dispose(disposing);
        }
    }
}
