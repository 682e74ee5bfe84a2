using System;
using System.Data;
using System.IO;
using System.Text.RegularExpressions;
using ZenveTo.DataLayer;

namespace ZenveTo.Tests.Shared
{
    /// <summary>
    /// A fresh database made from 013's Database_Script.sql through GenericDataFactory and the SQL Server stand-in.
    /// </summary>
    public static class StandInDatabase
    {
        public static GenericDataFactory Create(string database = "MICAWIN")
        {
            string folder = Path.Combine(Path.GetTempPath(), "standin-" + Guid.NewGuid().ToString("N"));
            var factory = new GenericDataFactory(string.Format("Data Source={0};Initial Catalog={1}", folder, database));
            // The script runs as 013 runs it: on one connection to master, whose USE line moves it into the new database.
            var master = new GenericDataFactory(string.Format("Data Source={0};Initial Catalog=master", folder));
            string script = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Database_Script.sql"));
            IDbCommand command = master.GetCommand(string.Empty, true);
            using (command.Connection)
                foreach (string batch in Regex.Split(script, @"^\s*GO\s*$", RegexOptions.Multiline | RegexOptions.IgnoreCase))
                    if (batch.Trim().Length > 0)
                    {
                        command.CommandText = batch;
                        master.ExecuteNonQuery(command);
                    }
            return factory;
        }
    }
}
