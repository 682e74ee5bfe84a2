// SqlServerStandIn: a stand-in for the SQL Server server on this machine, on SQLite (not Microsoft's product).
// The provider factory, registered in DbProviderFactories under the invariant name "SqlServerStandIn".
using System.Data.Common;

namespace SqlServerStandIn
{
    /// <summary>The factory of the stand-in's ADO.NET objects.</summary>
    public sealed class StandInFactory : DbProviderFactory
    {
        /// <summary>The one instance, as DbProviderFactories requires.</summary>
        public static readonly StandInFactory Instance = new StandInFactory();

        private StandInFactory() { }

        public override DbConnection CreateConnection()
        {
            return new StandInConnection();
        }

        public override DbCommand CreateCommand()
        {
            return new StandInCommand();
        }

        public override DbParameter CreateParameter()
        {
            return new StandInParameter();
        }

        public override DbDataAdapter CreateDataAdapter()
        {
            return new StandInDataAdapter();
        }

        public override DbConnectionStringBuilder CreateConnectionStringBuilder()
        {
            return new DbConnectionStringBuilder();
        }
    }

    /// <summary>A data adapter: ADO.NET's own, filling through the stand-in's commands.</summary>
    public sealed class StandInDataAdapter : DbDataAdapter
    {
        public StandInDataAdapter() { }

        public StandInDataAdapter(DbCommand selectCommand)
        {
            SelectCommand = selectCommand;
        }
    }
}
