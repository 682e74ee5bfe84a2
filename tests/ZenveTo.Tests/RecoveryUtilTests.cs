using System.Data.Common;
using System.IO;
using ZenveTo.DataLayer;
using ZenveTo.Tests.Shared;
using Xunit;

namespace ZenveTo.Tests
{
    public class RecoveryUtilTests
    {
        private readonly GenericDataFactory _factory = StandInDatabase.Create();

        private GenericDataFactory MasterFactory()
        {
            var builder = new DbConnectionStringBuilder { ConnectionString = _factory.ConnectionString };
            builder["initial catalog"] = "master";
            return new GenericDataFactory(builder.ConnectionString);
        }

        [Fact]
        public void ReindexAndShrinkKeepTheData()
        {
            var recovery = new RecoveryUtil("MICAWIN", _factory);
            recovery.ReindexDb();
            recovery.ShrinkAndRecover();

            Assert.Equal(317L, System.Convert.ToInt64(_factory.ExecuteScalar("SELECT VersionNo FROM DatabaseVersion")));
        }

        [Fact]
        public void BackupReturnsTheNewestBackupFile()
        {
            var recovery = new RecoveryUtil("MICAWIN", _factory);
            string first = recovery.BackupDatabase();
            System.Threading.Thread.Sleep(20);
            string second = recovery.BackupDatabase();

            Assert.True(File.Exists(second));
            Assert.NotEqual(first, second);
            Assert.StartsWith("MICAWIN", Path.GetFileName(second));
        }

        [Fact]
        public void RepairOfAHealthyDatabaseLeavesItInUse()
        {
            var recovery = new RecoveryUtil("MICAWIN", _factory);
            recovery.RepairDatabase(MasterFactory());

            _factory.ExecuteNonQuery("INSERT INTO UserConfigurations (USER_ID, TYPE, CONFIG_VALUE) VALUES ('u', 'SU', 'x')");
            Assert.Equal("x", _factory.ExecuteScalar("SELECT CONFIG_VALUE FROM UserConfigurations WHERE TYPE = 'SU'"));
        }
    }
}
