using System;
using System.Data;
using System.IO;
using System.Text.RegularExpressions;
using ZenveTo.DataLayer;

namespace ZenveTo.Tests.Shared
{
    /// <summary>
    /// A fresh database made from 013's Database_Script.sql through GenericDataFactory and the SQL Server stand-in:
    /// as 013 does, the batches (split on GO lines) run on one connection to master, which the script's USE switches.
    /// </summary>
    public static class StandInDatabase
    {
        public static GenericDataFactory Create(string database = "MICAWIN")
        {
            string folder = Path.Combine(Path.GetTempPath(), "standin-" + Guid.NewGuid().ToString("N"));
            string script = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Database_Script.sql"));
            using (IDbConnection connection = new GenericDataFactory("Data Source=" + folder + ";Initial Catalog=master").CreateConnection())
            {
                connection.Open();
                foreach (string batch in Regex.Split(script, @"^\s*GO\s*$", RegexOptions.Multiline | RegexOptions.IgnoreCase))
                {
                    if (batch.Trim().Length == 0)
                        continue;
                    using (IDbCommand command = connection.CreateCommand())
                    {
                        command.CommandText = batch;
                        command.ExecuteNonQuery();
                    }
                }
            }
            return new GenericDataFactory(string.Format("Data Source={0};Initial Catalog={1}", folder, database));
        }
    }
}
