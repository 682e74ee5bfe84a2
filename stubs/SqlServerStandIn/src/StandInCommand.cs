// SqlServerStandIn: a stand-in for the SQL Server server on this machine, on SQLite (not Microsoft's product).
// The command: runs what SQLite cannot (EXEC of stored procedures, IF, CREATE PROCEDURE/FUNCTION, DBCC, BACKUP,
// ALTER/CREATE DATABASE, sp_MSforeachtable) itself, and hands everything else, rewritten, on to SQLite.
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace SqlServerStandIn
{
    /// <summary>A command of the stand-in server.</summary>
    public sealed class StandInCommand : DbCommand
    {
        private const RegexOptions IC = RegexOptions.IgnoreCase | RegexOptions.Singleline;
        private const string Name = @"((?:\[?\w+\]?\s*\.\s*)*\[?\w+\]?)";
        private readonly StandInParameterCollection _parameters = new StandInParameterCollection();
        private StandInConnection _connection;

        private enum Mode { NonQuery, Scalar, Reader }

        public override string CommandText { get; set; } = string.Empty;
        public override int CommandTimeout { get; set; } = 30;
        public override CommandType CommandType { get; set; } = CommandType.Text;
        public override bool DesignTimeVisible { get; set; }
        public override UpdateRowSource UpdatedRowSource { get; set; }

        protected override DbConnection DbConnection
        {
            get { return _connection; }
            set { _connection = (StandInConnection)value; }
        }

        protected override DbParameterCollection DbParameterCollection
        {
            get { return _parameters; }
        }

        protected override DbTransaction DbTransaction { get; set; }

        /// <summary>
        /// Cancel does nothing in this stub, so a running statement goes on to the end.
        /// SqlCommand.Cancel asks SQL Server to stop the command.
        /// </summary>
        public override void Cancel() { }

        /// <summary>
        /// Prepare does nothing here. SqlCommand.Prepare readies a prepared statement on the
        /// server.
        /// </summary>
        public override void Prepare() { }

        protected override DbParameter CreateDbParameter()
        {
            return new StandInParameter();
        }

        public override int ExecuteNonQuery()
        {
            object result = Execute(Mode.NonQuery, CommandBehavior.Default);
            return result is int ? (int)result : -1;
        }

        public override object ExecuteScalar()
        {
            return Execute(Mode.Scalar, CommandBehavior.Default);
        }

        protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior)
        {
            return (DbDataReader)Execute(Mode.Reader, behavior);
        }

        private object Execute(Mode mode, CommandBehavior behavior)
        {
            // The message always names ExecuteNonQuery, even when ExecuteScalar or ExecuteReader
            // was called. SqlClient names the method that was actually called.
            if (_connection == null || _connection.State != ConnectionState.Open)
                throw new InvalidOperationException("ExecuteNonQuery requires an open connection.");
            var parameters = _parameters.Items.ToList();
            if (CommandType == CommandType.StoredProcedure)
                return CallProcedure(CommandText.Trim(), parameters.Select(p => new KeyValuePair<string, object>(p.ParameterName, p.Value)).ToList(), mode, behavior);
            return Dispatch(CommandText, parameters, mode, behavior);
        }

        #region Statements that the stand-in runs itself

        private object Dispatch(string tsql, List<StandInParameter> parameters, Mode mode, CommandBehavior behavior)
        {
            var p = new ProtectedSql();
            string s = p.Protect(tsql).Trim().TrimStart(';').Trim();
            Match m;
            if (!Regex.IsMatch(s, @"^(CREATE|ALTER)(\s+OR\s+ALTER)?\s+(PROC|PROCEDURE|FUNCTION|TRIGGER|VIEW)\b", IC))
            {
                // A batch of several statements: each in turn; the last one answers.
                List<string> statements = TSqlRewriter.SplitStatements(s);
                if (statements.Count > 1)
                {
                    int rows = 0;
                    for (int i = 0; i < statements.Count - 1; i++) rows += Math.Max(0, (int)Dispatch(p.Restore(statements[i]), parameters, Mode.NonQuery, behavior));
                    object last = Dispatch(p.Restore(statements[statements.Count - 1]), parameters, mode, behavior);
                    return mode == Mode.NonQuery ? rows + Math.Max(0, (int)last) : last;
                }
            }
            if ((m = Regex.Match(s, @"^EXEC(?:UTE)?\s+(?:@\w+\s*=\s*)?" + Name + @"\s*(.*?);?$", IC)).Success)
            {
                var args = new List<KeyValuePair<string, object>>();
                foreach (string arg in TSqlRewriter.SplitTopLevel(m.Groups[2].Value, ','))
                {
                    Match a = Regex.Match(arg, @"^\s*(?:(@\w+)\s*=\s*)?(.*?)(?:\s+OUT(?:PUT)?)?\s*$", IC);
                    args.Add(new KeyValuePair<string, object>(a.Groups[1].Success ? a.Groups[1].Value : null, Evaluate(p.Restore(a.Groups[2].Value), parameters)));
                }
                return CallProcedure(m.Groups[1].Value, args, mode, behavior);
            }
            if (Regex.IsMatch(s, @"^IF\b", IC)) return RunIf(s, p, parameters, mode, behavior);
            if ((m = Regex.Match(s, @"^(CREATE(?:\s+OR\s+ALTER)?|ALTER)\s+PROC(?:EDURE)?\s+" + Name + @"\s*(.*?)\s*(?:WITH\s+\w+(?:\s*,\s*\w+)*\s+)?\bAS\b\s*(.*)$", IC)).Success)
                return StoreRoutine(m.Groups[1].Value, m.Groups[2].Value, "P", p.Restore(m.Groups[3].Value), p.Restore(Unwrap(m.Groups[4].Value)), mode);
            if ((m = Regex.Match(s, @"^(CREATE(?:\s+OR\s+ALTER)?|ALTER)\s+FUNCTION\s+" + Name + @"\s*\((.*?)\)\s*RETURNS\s+(\w+).*?\bAS\b\s*(.*)$", IC)).Success)
            {
                string body = Unwrap(m.Groups[5].Value);
                Match r = Regex.Match(body, @"^RETURN\s*(.*?);?$", IC);
                if (!r.Success) throw new StandInException("The SQL Server stand-in keeps only functions whose body is one RETURN.");
                string value = r.Groups[1].Value.Trim();
                if (value.StartsWith("(") && TSqlRewriter.MatchingParen(value, 0) == value.Length - 1) value = value.Substring(1, value.Length - 2);
                bool table = m.Groups[4].Value.Equals("TABLE", StringComparison.OrdinalIgnoreCase);
                return StoreRoutine(m.Groups[1].Value, m.Groups[2].Value, table ? "IF" : "FN", p.Restore(m.Groups[3].Value), p.Restore(table ? value : "SELECT " + value), mode);
            }
            if ((m = Regex.Match(s, @"^DROP\s+(PROC|PROCEDURE|FUNCTION)\s+(IF\s+EXISTS\s+)?" + Name + @"\s*;?$", IC)).Success)
            {
                int count = RunSqlite("DELETE FROM __standin_routines WHERE name = @name", new List<StandInParameter> { new StandInParameter("@name", RoutineName(m.Groups[3].Value)) }, Mode.NonQuery, behavior) as int? ?? 0;
                if (count == 0 && !m.Groups[2].Success) throw new StandInException("Cannot drop the " + m.Groups[1].Value.ToLowerInvariant() + " '" + m.Groups[3].Value + "', because it does not exist.");
                return Done(mode, behavior);
            }
            if ((m = Regex.Match(s, @"^DBCC\s+DBREINDEX\s*\((.*?)\)", IC)).Success)
            {
                string table = Regex.Replace(p.LiteralValue(TSqlRewriter.SplitTopLevel(m.Groups[1].Value, ',')[0]) ?? m.Groups[1].Value, @"^.*\.", "").Trim('[', ']', ' ');
                RunSqlite("REINDEX [" + table + "]", parameters, Mode.NonQuery, behavior);
                return Done(mode, behavior);
            }
            if ((m = Regex.Match(s, @"^DBCC\s+SHRINKDATABASE\s*\((.*?)\)", IC)).Success)
            {
                WithDatabase(DatabaseArgument(m.Groups[1].Value, p), c => StandInConnection.Run(c, "VACUUM"));
                return Done(mode, behavior);
            }
            if ((m = Regex.Match(s, @"^DBCC\s+CHECKDB\b\s*(?:\((.*?)\))?", IC)).Success)
            {
                CheckDatabase(m.Groups[1].Value, p);
                return Done(mode, behavior);
            }
            if ((m = Regex.Match(s, @"^BACKUP\s+DATABASE\s+" + Name + @"\s+TO\s+DISK\s*=\s*(\S+)", IC)).Success)
            {
                Backup(m.Groups[1].Value.Trim('[', ']'), p.LiteralValue(m.Groups[2].Value) ?? Convert.ToString(Evaluate(p.Restore(m.Groups[2].Value), parameters)));
                return Done(mode, behavior);
            }
            if ((m = Regex.Match(s, @"^ALTER\s+DATABASE\s+" + Name + @"\s+SET\s+(SINGLE_USER|MULTI_USER|RESTRICTED_USER|EMERGENCY|OFFLINE|ONLINE)\b", IC)).Success)
            {
                WithDatabase(m.Groups[1].Value, c => { }); // the database must exist; the state itself means nothing to SQLite
                return Done(mode, behavior);
            }
            if ((m = Regex.Match(s, @"^CREATE\s+DATABASE\s+" + Name, IC)).Success)
            {
                if (File.Exists(_connection.DatabaseFile(m.Groups[1].Value)))
                    throw new StandInException("Database '" + m.Groups[1].Value.Trim('[', ']') + "' already exists. Choose a different database name.");
                _connection.OpenDatabase(m.Groups[1].Value, true).Dispose();
                return Done(mode, behavior);
            }
            if ((m = Regex.Match(s, @"^DROP\s+DATABASE\s+" + Name, IC)).Success)
            {
                // File.Delete raises no error when the file is absent, so dropping a database that
                // does not exist succeeds in this stub. SQL Server raises an error for it.
                File.Delete(_connection.DatabaseFile(m.Groups[1].Value));
                return Done(mode, behavior);
            }
            if ((m = Regex.Match(s, @"^USE\s+" + Name + @"\s*;?$", IC)).Success)
            {
                _connection.ChangeDatabase(m.Groups[1].Value);
                return Done(mode, behavior);
            }
            if (Regex.IsMatch(s, @"^BEGIN\b(?!\s+TRAN)", IC) && Regex.IsMatch(s, @"\bEND\s*;?$", IC))
                return Dispatch(p.Restore(Unwrap(s)), parameters, mode, behavior);
            // PRINT text is thrown away here. SQL Server sends it to the client as an
            // informational message, which SqlConnection raises through its InfoMessage event.
            if (Regex.IsMatch(s, @"^PRINT\b", IC)) return Done(mode, behavior);
            if (Regex.IsMatch(s, @"\bsys\s*\.\s*databases\b", IC)) ListDatabases();
            string sqlite = TSqlRewriter.ToSqlite(tsql, Routines(false));
            if (sqlite.Trim().TrimEnd(';').Trim().Length == 0) return Done(mode, behavior); // SET NOCOUNT ON and the like
            return RunSqlite(sqlite, parameters, mode, behavior);
        }

        /// <summary>What a statement without rows answers.</summary>
        private object Done(Mode mode, CommandBehavior behavior)
        {
            if (mode == Mode.Reader) return RunSqlite("SELECT 1 WHERE 0", new List<StandInParameter>(), mode, behavior);
            return mode == Mode.NonQuery ? (object)(-1) : null;
        }

        /// <summary>BEGIN ... END around a block: the block.</summary>
        private static string Unwrap(string s)
        {
            s = s.Trim().TrimEnd(';').Trim();
            Match m = Regex.Match(s, @"^BEGIN\b(.*)\bEND$", IC);
            return m.Success ? m.Groups[1].Value.Trim() : s;
        }

        /// <summary>IF condition statement-or-block [ELSE statement-or-block].</summary>
        private object RunIf(string s, ProtectedSql p, List<StandInParameter> parameters, Mode mode, CommandBehavior behavior)
        {
            var words = new Regex(@"\b(BEGIN|END|CASE|ELSE|SELECT|UPDATE|INSERT|DELETE|DROP|CREATE|ALTER|EXEC|EXECUTE|PRINT|SET|TRUNCATE|RETURN|DECLARE|IF|WITH|RAISERROR)\b", RegexOptions.IgnoreCase);
            int depth = 0, thenStart = -1, blockEnd = -1, elseStart = -1, nesting = 0;
            for (int i = 2; i < s.Length; i++)
            {
                char c = s[i];
                if (c == '(') { depth++; continue; }
                if (c == ')') { depth--; continue; }
                if (c == ';' && depth == 0 && nesting == 0 && thenStart >= 0 && blockEnd < 0) { blockEnd = i; continue; }
                if (i > 0 && ProtectedSql.IsWordChar(s[i - 1])) continue;
                Match w = words.Match(s, i);
                if (!w.Success || w.Index != i) continue;
                string word = w.Value.ToUpperInvariant();
                if (thenStart < 0)
                {
                    if (depth == 0 && word != "CASE" && word != "END" && word != "ELSE") thenStart = i;
                    else { i += w.Length - 1; continue; }
                }
                if (word == "BEGIN" || word == "CASE") nesting++;
                else if (word == "END") { if (--nesting == 0 && blockEnd < 0 && Regex.IsMatch(s.Substring(thenStart), @"^BEGIN\b", IC)) blockEnd = i + 3; }
                else if (word == "ELSE" && depth == 0 && nesting == 0) { if (blockEnd < 0) blockEnd = i; elseStart = i + 4; break; }
                i += w.Length - 1;
            }
            if (thenStart < 0) throw new StandInException("Incorrect syntax near the IF condition.");
            if (blockEnd < 0) blockEnd = s.Length;
            if (elseStart < 0)
            {
                Match e = Regex.Match(s.Substring(blockEnd), @"^\s*;?\s*ELSE\b", IC);
                if (e.Success) elseStart = blockEnd + e.Length;
            }
            object holds = Dispatch("SELECT CASE WHEN " + p.Restore(s.Substring(2, thenStart - 2)) + " THEN 1 ELSE 0 END", parameters, Mode.Scalar, behavior);
            if (Convert.ToInt64(holds) == 1)
                return Dispatch(p.Restore(Unwrap(s.Substring(thenStart, blockEnd - thenStart))), parameters, mode, behavior);
            if (elseStart >= 0)
                return Dispatch(p.Restore(Unwrap(s.Substring(elseStart))), parameters, mode, behavior);
            return Done(mode, behavior);
        }

        /// <summary>The value of a T-SQL expression (a literal, a parameter, a function call).</summary>
        private object Evaluate(string expression, List<StandInParameter> parameters)
        {
            if (expression.Trim().Length == 0) return DBNull.Value;
            StandInParameter named = parameters.FirstOrDefault(x => string.Equals(x.ParameterName, expression.Trim(), StringComparison.OrdinalIgnoreCase));
            if (named != null) return named.Value;
            return RunSqlite(TSqlRewriter.ToSqlite("SELECT " + expression, null), parameters, Mode.Scalar, CommandBehavior.Default);
        }

        #endregion

        #region Stored procedures and functions

        private static string RoutineName(string name)
        {
            return Regex.Replace(name, @"^.*\.", "").Trim('[', ']', ' ');
        }

        /// <summary>The stored routines (all, or only the functions), by name.</summary>
        private Dictionary<string, Routine> Routines(bool all)
        {
            var routines = new Dictionary<string, Routine>(StringComparer.OrdinalIgnoreCase);
            using (var reader = (DbDataReader)RunSqlite("SELECT name, kind, params, body FROM __standin_routines" + (all ? "" : " WHERE kind IN ('IF','FN')"), new List<StandInParameter>(), Mode.Reader, CommandBehavior.Default))
            {
                while (reader.Read())
                    routines[reader.GetString(0)] = new Routine { Name = reader.GetString(0), Kind = reader.GetString(1), Parameters = reader.GetString(2), Body = reader.GetString(3) };
            }
            return routines;
        }

        private object StoreRoutine(string verb, string name, string kind, string parameters, string body, Mode mode)
        {
            name = RoutineName(name);
            bool exists = Routines(true).ContainsKey(name);
            if (exists && Regex.IsMatch(verb, @"^CREATE$", IC))
                throw new StandInException("There is already an object named '" + name + "' in the database.");
            if (!exists && Regex.IsMatch(verb, @"^ALTER$", IC))
                throw new StandInException("Cannot alter '" + name + "' because it does not exist.");
            RunSqlite("INSERT OR REPLACE INTO __standin_routines (name, kind, params, body) VALUES (@name, @kind, @params, @body)",
                new List<StandInParameter> { new StandInParameter("@name", name), new StandInParameter("@kind", kind), new StandInParameter("@params", parameters), new StandInParameter("@body", body) },
                Mode.NonQuery, CommandBehavior.Default);
            return Done(mode, CommandBehavior.Default);
        }

        /// <summary>Runs a stored procedure's body with its parameters bound (by name, else by place; defaults for the others).</summary>
        private object CallProcedure(string name, List<KeyValuePair<string, object>> args, Mode mode, CommandBehavior behavior)
        {
            name = RoutineName(name);
            if (name.Equals("sp_MSforeachtable", StringComparison.OrdinalIgnoreCase))
            {
                // Only @command1, or else the first unnamed argument, is run. '?' is always the
                // placeholder, and every table is named under [dbo]. The real procedure also takes
                // @replacechar, @command2, @command3 and @whereand, which this stub ignores.
                string command = Convert.ToString(args.Where(a => a.Key == null || a.Key.Equals("@command1", StringComparison.OrdinalIgnoreCase)).Select(a => a.Value).FirstOrDefault());
                var tables = new List<string>();
                using (var reader = (DbDataReader)RunSqlite("SELECT name FROM sqlite_master WHERE type = 'table' AND name NOT LIKE 'sqlite!_%' ESCAPE '!' AND name NOT LIKE '!_!_standin%' ESCAPE '!' ORDER BY name", new List<StandInParameter>(), Mode.Reader, behavior))
                    while (reader.Read()) tables.Add(reader.GetString(0));
                foreach (string table in tables)
                    Dispatch(command.Replace("?", "[dbo].[" + table + "]"), new List<StandInParameter>(), Mode.NonQuery, behavior);
                return Done(mode, behavior);
            }
            Routine routine;
            if (!Routines(true).TryGetValue(name, out routine) || routine.Kind != "P")
                throw new StandInException("Could not find stored procedure '" + name + "'.");
            var bound = new List<StandInParameter>();
            List<KeyValuePair<string, string>> declared = routine.ParameterList();
            for (int i = 0; i < declared.Count; i++)
            {
                int index = args.FindIndex(a => string.Equals(a.Key, declared[i].Key, StringComparison.OrdinalIgnoreCase));
                if (index < 0 && i < args.Count && args[i].Key == null) index = i;
                object value = index >= 0 ? args[index].Value : declared[i].Value != null ? Evaluate(declared[i].Value, bound) : DBNull.Value;
                bound.Add(new StandInParameter(declared[i].Key, value));
            }
            return Dispatch(routine.Body, bound, mode, behavior);
        }

        #endregion

        #region Maintenance (DBCC, BACKUP)

        /// <summary>The database that a DBCC argument names ('name', name, or 0 for the current one).</summary>
        private string DatabaseArgument(string args, ProtectedSql p)
        {
            string first = TSqlRewriter.SplitTopLevel(args ?? string.Empty, ',').Select(a => a.Trim()).FirstOrDefault() ?? string.Empty;
            string name = p.LiteralValue(first) ?? first.Trim('[', ']');
            return name.Length == 0 || name == "0" ? _connection.Database : name;
        }

        /// <summary>Runs <paramref name="action"/> on the SQLite connection of database <paramref name="name"/>.</summary>
        private void WithDatabase(string name, Action<DbConnection> action)
        {
            name = name.Trim('[', ']');
            if (name.Equals(_connection.Database, StringComparison.OrdinalIgnoreCase))
            {
                action(_connection.Inner);
                return;
            }
            using (DbConnection other = _connection.OpenDatabase(name, false))
                action(other);
        }

        /// <summary>DBCC CHECKDB: SQLite's integrity check; a REPAIR_ option rebuilds the indexes and the file first.</summary>
        private void CheckDatabase(string args, ProtectedSql p)
        {
            bool repair = Regex.IsMatch(args ?? string.Empty, @"\bREPAIR_\w+", IC);
            WithDatabase(DatabaseArgument(args, p), c =>
            {
                if (repair)
                {
                    StandInConnection.Run(c, "REINDEX");
                    StandInConnection.Run(c, "VACUUM");
                }
                var problems = new List<string>();
                using (DbCommand check = c.CreateCommand())
                {
                    check.CommandText = "PRAGMA integrity_check";
                    using (DbDataReader reader = check.ExecuteReader())
                        while (reader.Read()) problems.Add(reader.GetString(0));
                }
                if (problems.Count != 1 || problems[0] != "ok")
                    throw new StandInException("CHECKDB found consistency errors: " + string.Join("; ", problems));
            });
        }

        /// <summary>BACKUP DATABASE: a copy of the database file, recorded in msdb's backup history.</summary>
        private void Backup(string database, string file)
        {
            if (!Path.IsPathRooted(file)) file = Path.Combine(Path.GetFullPath(_connection.Folder), "Backup", file);
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            if (File.Exists(file)) File.Delete(file);
            string started = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture);
            WithDatabase(database, c => StandInConnection.Run(c, "VACUUM main INTO '" + file.Replace("'", "''") + "'"));
            var values = new List<StandInParameter>
            {
                new StandInParameter("@db", database), new StandInParameter("@start", started),
                new StandInParameter("@finish", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture)), new StandInParameter("@file", file)
            };
            RunSqlite("INSERT INTO msdb.backupset (media_set_id, database_name, backup_start_date, backup_finish_date, type) "
                      + "VALUES ((SELECT IFNULL(MAX(media_set_id), 0) + 1 FROM msdb.backupset), @db, @start, @finish, 'D'); "
                      + "INSERT INTO msdb.backupmediafamily (media_set_id, family_sequence_number, physical_device_name) "
                      + "VALUES ((SELECT MAX(media_set_id) FROM msdb.backupset), 1, @file)", values, Mode.NonQuery, CommandBehavior.Default);
        }

        #endregion

        #region Handing on to SQLite

        /// <summary>sys.databases: the database files in the folder.</summary>
        private void ListDatabases()
        {
            StandInConnection.Run(_connection.Inner, "CREATE TEMP TABLE IF NOT EXISTS __standin_databases (name TEXT COLLATE NOCASE, database_id INTEGER)");
            StandInConnection.Run(_connection.Inner, "DELETE FROM temp.__standin_databases");
            int id = 0;
            foreach (string file in Directory.GetFiles(Path.GetFullPath(_connection.Folder), "*.sqlite").OrderBy(f => f))
                RunSqlite("INSERT INTO temp.__standin_databases VALUES (@name, @id)",
                    new List<StandInParameter> { new StandInParameter("@name", Path.GetFileNameWithoutExtension(file)), new StandInParameter("@id", ++id) }, Mode.NonQuery, CommandBehavior.Default);
        }

        private object RunSqlite(string sql, List<StandInParameter> parameters, Mode mode, CommandBehavior behavior)
        {
            DbCommand command = _connection.Inner.CreateCommand();
            command.CommandText = sql;
            command.CommandTimeout = CommandTimeout;
            if (_connection.CurrentTransaction != null) command.Transaction = _connection.CurrentTransaction.Inner;
            foreach (StandInParameter parameter in parameters)
            {
                DbParameter inner = command.CreateParameter();
                inner.ParameterName = parameter.ParameterName;
                inner.DbType = parameter.SqliteDbType;
                inner.Value = parameter.SqliteValue;
                command.Parameters.Add(inner);
            }
            if (mode == Mode.Reader) return new StandInDataReader(command.ExecuteReader(behavior));
            using (command)
                return mode == Mode.Scalar ? command.ExecuteScalar() : command.ExecuteNonQuery();
        }

        #endregion
    }
}
