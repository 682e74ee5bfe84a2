using System;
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
            string script = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Database_Script.sql"));
            foreach (string batch in Regex.Split(script, @"^\s*GO\s*$", RegexOptions.Multiline | RegexOptions.IgnoreCase))
                if (batch.Trim().Length > 0)
                    factory.ExecuteNonQuery(batch);
            return factory;
        }
    }
}
