// SqlServerStandIn: a stand-in for the SQL Server server on this machine, on SQLite (not Microsoft's product).
// The connection: "Data Source" names the folder that holds the databases, "Initial Catalog"/"Database" the
// database, kept as the SQLite file <folder>/<database>.sqlite; the work is handed on to Mono.Data.Sqlite.
using System;
using System.Data;
using System.Data.Common;
using System.IO;

namespace SqlServerStandIn
{
    /// <summary>A connection to one database of the stand-in server.</summary>
    public sealed class StandInConnection : DbConnection
    {
        private static DbProviderFactory _sqlite;
        private string _connectionString = string.Empty;
        private string _folder = string.Empty;
        private string _database = "master";
        private DbConnection _inner;

        public StandInConnection() { }

        public StandInConnection(string connectionString)
        {
            ConnectionString = connectionString;
        }

        /// <summary>Mono's SQLite provider, found at run time.</summary>
        internal static DbProviderFactory Sqlite
        {
            get { return _sqlite ?? (_sqlite = DbProviderFactories.GetFactory("Mono.Data.Sqlite")); }
        }

        /// <summary>The SQLite connection underneath (open while this one is open).</summary>
        internal DbConnection Inner
        {
            get { return _inner; }
        }

        /// <summary>The folder that holds the database files.</summary>
        internal string Folder
        {
            get { return _folder; }
        }

        internal StandInTransaction CurrentTransaction { get; set; }

        public override string ConnectionString
        {
            get { return _connectionString; }
            set
            {
                _connectionString = value ?? string.Empty;
                var builder = new DbConnectionStringBuilder { ConnectionString = _connectionString };
                object folder, database;
                // Any keyword is accepted here, while SqlConnection throws ArgumentException for
                // an unknown keyword and InvalidOperationException when the string is set while
                // the connection is open.
                _folder = builder.TryGetValue("Data Source", out folder) || builder.TryGetValue("Server", out folder) ? Convert.ToString(folder) : string.Empty;
                _database = builder.TryGetValue("Initial Catalog", out database) || builder.TryGetValue("Database", out database) ? Convert.ToString(database) : "master";
            }
        }

        public override string Database
        {
            get { return _database; }
        }

        public override string DataSource
        {
            get { return _folder; }
        }

        public override string ServerVersion
        {
            // This is a fixed text, even while closed. SqlConnection's ServerVersion reports the
            // server's own version and throws InvalidOperationException on a closed connection.
            get { return "11.00.0000 (SQL Server stand-in on SQLite)"; }
        }

        public override ConnectionState State
        {
            get { return _inner == null ? ConnectionState.Closed : _inner.State; }
        }

        /// <summary>The file that holds database <paramref name="name"/>.</summary>
        internal string DatabaseFile(string name)
        {
            return Path.Combine(Path.GetFullPath(_folder), name.Trim('[', ']') + ".sqlite");
        }

        /// <summary>Opens a SQLite connection to database <paramref name="name"/>, creating its file when <paramref name="create"/>.</summary>
        internal DbConnection OpenDatabase(string name, bool create)
        {
            string file = DatabaseFile(name);
            if (!create && !File.Exists(file) && !string.Equals(name, "master", StringComparison.OrdinalIgnoreCase) && !string.Equals(name, "msdb", StringComparison.OrdinalIgnoreCase))
                throw new StandInException(string.Format("Cannot open database \"{0}\" requested by the login. The login failed.", name));
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            DbConnection connection = Sqlite.CreateConnection();
            connection.ConnectionString = "Data Source=" + file + ";Version=3;BinaryGUID=False;Pooling=False";
            connection.Open();
            Run(connection, "CREATE TABLE IF NOT EXISTS __standin_routines (name TEXT PRIMARY KEY COLLATE NOCASE, kind TEXT, params TEXT, body TEXT)");
            return connection;
        }

        internal static void Run(DbConnection connection, string sql)
        {
            using (DbCommand command = connection.CreateCommand())
            {
                command.CommandText = sql;
                command.ExecuteNonQuery();
            }
        }

        public override void Open()
        {
            // A second Open returns quietly here, whereas SqlConnection.Open throws
            // InvalidOperationException on a connection that is already open.
            if (_inner != null) return;
            _inner = OpenDatabase(_database, false);
            string msdb = "main";
            if (!string.Equals(_database, "msdb", StringComparison.OrdinalIgnoreCase))
            {
                // msdb's backup history, reachable from every database as on SQL Server.
                Run(_inner, "ATTACH DATABASE '" + DatabaseFile("msdb").Replace("'", "''") + "' AS msdb");
                msdb = "msdb";
            }
            Run(_inner, "CREATE TABLE IF NOT EXISTS " + msdb + ".backupset (backup_set_id INTEGER PRIMARY KEY AUTOINCREMENT, media_set_id INTEGER, database_name TEXT COLLATE NOCASE, backup_start_date DATETIME, backup_finish_date DATETIME, type TEXT)");
            Run(_inner, "CREATE TABLE IF NOT EXISTS " + msdb + ".backupmediafamily (media_set_id INTEGER, family_sequence_number INTEGER, physical_device_name TEXT)");
        }

        public override void Close()
        {
            if (_inner == null) return;
            _inner.Dispose();
            _inner = null;
            CurrentTransaction = null;
        }

        public override void ChangeDatabase(string databaseName)
        {
            // This also works on a closed connection and only changes the name the next Open uses.
            // SqlConnection.ChangeDatabase throws InvalidOperationException when the connection is
            // not open.
            bool open = _inner != null;
            Close();
            _database = databaseName.Trim('[', ']');
            if (open) Open();
        }

        protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel)
        {
            // The isolation level is ignored and SQLite's default transaction is begun, whereas
            // SqlConnection starts the transaction at the level asked for.
            if (_inner == null) throw new InvalidOperationException("The connection is not open.");
            CurrentTransaction = new StandInTransaction(this, _inner.BeginTransaction());
            return CurrentTransaction;
        }

        protected override DbCommand CreateDbCommand()
        {
            return new StandInCommand { Connection = this };
        }

        protected override DbProviderFactory DbProviderFactory
        {
            get { return StandInFactory.Instance; }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing) Close();
            base.Dispose(disposing);
        }
    }

    /// <summary>A transaction of the stand-in: SQLite's own transaction underneath.</summary>
    public sealed class StandInTransaction : DbTransaction
    {
        private readonly StandInConnection _connection;

        internal StandInTransaction(StandInConnection connection, DbTransaction inner)
        {
            _connection = connection;
            Inner = inner;
        }

        internal DbTransaction Inner { get; private set; }

        protected override DbConnection DbConnection
        {
            get { return _connection; }
        }

        public override IsolationLevel IsolationLevel
        {
            get { return Inner.IsolationLevel; }
        }

        public override void Commit()
        {
            Inner.Commit();
            End();
        }

        public override void Rollback()
        {
            Inner.Rollback();
            End();
        }

        private void End()
        {
            if (_connection.CurrentTransaction == this) _connection.CurrentTransaction = null;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                Inner.Dispose();
                End();
            }
            base.Dispose(disposing);
        }
    }

    /// <summary>An error that the stand-in server reports (as SQL Server would report it).</summary>
    [Serializable]
    public sealed class StandInException : DbException
    {
        /// <summary>
        /// This carries only a message. Unlike SqlException, it has no Number, Class or Errors for
        /// callers to inspect.
        /// </summary>
        public StandInException(string message) : base(message) { }
    }
}
