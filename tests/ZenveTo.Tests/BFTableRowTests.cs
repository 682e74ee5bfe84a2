/*
 * Exercises BFTableRow and BFTableRows through a small UserConfigurations model. ConfigTable fixes
 * the columns, Config loads one row by its USER_ID and TYPE key or starts a new one, and Configs
 * fills every row of one type. The tests insert, load, update and delete a single row. They then
 * fill a set by query, look rows up by key and remove them all, checking the database count along
 * the way.
 */
using System.Data;
using ZenveTo.BaseClasses;
using ZenveTo.DataLayer;
using ZenveTo.Tests.Shared;
using Xunit;

namespace ZenveTo.Tests
{
    public class BFTableRowTests
    {
        public class ConfigTable : DataTable
        {
            public ConfigTable() : base("UserConfigurations")
            {
                Columns.Add("USER_ID");
                Columns.Add("TYPE");
                Columns.Add("CONFIG_VALUE");
            }
        }

        /// <summary>A row class as the program's table classes write them: keys in initialize, a keyed query.</summary>
        public class Config : BFTableRow<DataRow, ConfigTable>
        {
            public override void initialize()
            {
                // USER_ID and TYPE together form the key, and Configs is indexed by the same two
                // values.
                AddKeys("USER_ID,TYPE");
                TableName = Table.TableName;
                // No created-by or updated-by columns are kept, which matches the three columns of
                // ConfigTable.
                IsMaintainUpdateAndCreationUserInfo = false;
            }

            public Config() { }

            public Config(string user, string type, GenericDataFactory dbFactory) : base(dbFactory)
            {
                IDbCommand command = DBFactory.GetCommand("Select * From UserConfigurations Where USER_ID = @User And TYPE = @Type");
                DBFactory.AddParameter(command, "@User", DbType.String, user);
                DBFactory.AddParameter(command, "@Type", DbType.String, type);
                // Loads the matching row, or leaves a new one with NewRow true when none exists.
                SetRow(command);
                // The key values are set after loading, so a new row carries them when saved.
                Row["USER_ID"] = user;
                Row["TYPE"] = type;
            }

            public string Value
            {
                // Returns an empty string when CONFIG_VALUE holds no value.
                get { return Row.GetDataRowColumnValue("CONFIG_VALUE", string.Empty); }
                set { Row["CONFIG_VALUE"] = value; }
            }
        }

        public class Configs : BFTableRows<Config, ConfigTable, DataRow>
        {
            public Configs(string type, GenericDataFactory dbFactory) : base(dbFactory)
            {
                // Ordered by USER_ID, so configs[0] is the alphabetically first user.
                IDbCommand command = DBFactory.GetCommand("Select * From UserConfigurations Where TYPE = @Type Order By USER_ID");
                DBFactory.AddParameter(command, "@Type", DbType.String, type);
                FillTable(command);
            }
        }

        private readonly GenericDataFactory _factory = StandInDatabase.Create();

        [Fact]
        public void RowIsInsertedLoadedByKeyUpdatedAndDeleted()
        {
            var config = new Config("anna", "SU", _factory);
            // No row exists yet, so the first Save inserts one.
            Assert.True(config.NewRow);
            config.Value = "http://127.0.0.1/a";
            config.Save();

            var loaded = new Config("anna", "SU", _factory);
            Assert.True(loaded.IsExists);
            Assert.Equal("http://127.0.0.1/a", loaded.Value);

            loaded.Value = "http://127.0.0.1/b";
            loaded.Save();
            Assert.Equal("http://127.0.0.1/b", new Config("anna", "SU", _factory).Value);
            // APPID rows are left out, so the count sees only rows written here. A count of 1
            // shows that the second Save updated rather than inserted.
            Assert.Equal(1L, System.Convert.ToInt64(_factory.ExecuteScalar("SELECT COUNT(*) FROM UserConfigurations WHERE [TYPE] <> 'APPID'")));

            loaded.Remove();
            Assert.False(new Config("anna", "SU", _factory).IsExists);
        }

        [Fact]
        public void RowsFillFromAParameterisedQueryAndAreFoundByKey()
        {
            foreach (string user in new[] { "ben", "anna" })
            {
                var config = new Config(user, "DMAT", _factory);
                config.Value = user + "-material";
                config.Save();
            }
            new Config("carl", "SU", _factory).Save();

            var configs = new Configs("DMAT", _factory);
            Assert.Equal(2, configs.Count);
            Assert.Equal("anna", configs[0].Row["USER_ID"]);
            Assert.Equal("ben-material", configs["ben", "DMAT"].Value);
            // The SU row exists in the database but was not loaded into this DMAT set, so the key
            // lookup gives null.
            Assert.Null(configs["carl", "SU"]);

            // RemoveAll deletes only the loaded DMAT rows; the SU row stays, so the count is back
            // to 1.
            configs.RemoveAll();
            Assert.Equal(0, configs.Count);
            Assert.Equal(1L, System.Convert.ToInt64(_factory.ExecuteScalar("SELECT COUNT(*) FROM UserConfigurations WHERE [TYPE] <> 'APPID'")));
        }
    }
}
