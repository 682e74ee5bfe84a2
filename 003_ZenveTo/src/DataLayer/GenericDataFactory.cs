using System;
using System.Data;
using System.Linq;

namespace ZenveTo.DataLayer
{
    /// <summary>
    /// The data access of the program: commands, parameters and results on the configured provider.
    /// Each command gets a connection of its own; a command the factory runs is opened and closed around the run.
    /// </summary>
    public class GenericDataFactory : ProviderFactory
    {
        #region Constructors
        public GenericDataFactory(string connectionString)
            : base(connectionString)
        {
        }
        #endregion

        #region Properties
        /// <summary>
        /// The id of the user whose changes are written (audit columns).
        /// </summary>
        public long CurrentUserId { get; set; }
        #endregion

        #region Commands
        /// <summary>
        /// Creates a text command on a new connection that is not opened.
        /// </summary>
        public IDbCommand GetCommand(string sql)
        {
            return GetCommand(sql, false);
        }

        /// <summary>
        /// Creates a text command on a new connection, opened when <paramref name="openConnection"/> is true
        /// (for callers that execute the command themselves).
        /// </summary>
        public IDbCommand GetCommand(string sql, bool openConnection)
        {
            IDbConnection connection = CreateConnection();
            IDbCommand command = connection.CreateCommand();
            command.CommandText = sql;
            command.CommandType = CommandType.Text;
            if (openConnection)
                connection.Open();
            return command;
        }

        /// <summary>
        /// Creates a command on a new connection; the caller sets its type.
        /// </summary>
        public IDbCommand CreateCommand(string sql)
        {
            return GetCommand(sql);
        }

        /// <summary>
        /// Adds a parameter with its value (null is sent as DBNull).
        /// </summary>
        public IDbDataParameter AddParameter(IDbCommand command, string name, DbType type, object value)
        {
            IDbDataParameter parameter = CreateDataParameter(name, type);
            parameter.Value = value ?? DBNull.Value;
            command.Parameters.Add(parameter);
            return parameter;
        }

        /// <summary>
        /// Adds a parameter with its typed value (null is sent as DBNull).
        /// </summary>
        public IDbDataParameter AddParameter<T>(IDbCommand command, string name, DbType type, T value)
        {
            return AddParameter(command, name, type, (object)value);
        }
        #endregion

        #region Execution
        public int ExecuteNonQuery(string sql)
        {
            return ExecuteNonQuery(GetCommand(sql));
        }

        public int ExecuteNonQuery(IDbCommand command)
        {
            return Run(command, c => c.ExecuteNonQuery());
        }

        public object ExecuteScalar(string sql)
        {
            return ExecuteScalar(GetCommand(sql));
        }

        public object ExecuteScalar(IDbCommand command)
        {
            return Run(command, c => c.ExecuteScalar());
        }

        /// <summary>
        /// Runs SQL whose values are given by position (each ? in the text is the next value).
        /// </summary>
        public object ExecuteScalar(string sql, params object[] values)
        {
            string[] parts = sql.Split('?');
            IDbCommand command = GetCommand(string.Concat(parts.Select((part, i) => i == 0 ? part : "@p" + (i - 1) + part)));
            for (int i = 0; i < values.Length; i++)
                AddParameter(command, "@p" + i, values[i] is string ? DbType.String : DbType.Object, values[i]);
            return ExecuteScalar(command);
        }

        public DataTable ExecuteTable(string sql)
        {
            return ExecuteTable(GetCommand(sql));
        }

        public DataTable ExecuteTable(IDbCommand command)
        {
            return FillTable(command, new DataTable());
        }

        /// <summary>
        /// Loads the rows of the command into <paramref name="table"/>; columns it lacks are added.
        /// </summary>
        public DataTable FillTable(IDbCommand command, DataTable table)
        {
            return Run(command, c =>
            {
                using (IDataReader reader = c.ExecuteReader())
                    table.Load(reader);
                return table;
            });
        }

        /// <summary>
        /// Runs the command on its connection, opening and closing it when it was closed.
        /// </summary>
        private T Run<T>(IDbCommand command, Func<IDbCommand, T> work)
        {
            if (command.Connection == null)
                command.Connection = CreateConnection();

            bool opened = command.Connection.State != ConnectionState.Open;
            if (opened)
                command.Connection.Open();
            try
            {
                return work(command);
            }
            finally
            {
                if (opened)
                    command.Connection.Close();
            }
        }
        #endregion
    }
}
