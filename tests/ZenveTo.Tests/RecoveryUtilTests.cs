/*
 * Tests that RecoveryUtil can reindex, shrink, back up and repair the MICAWIN database through a
 * GenericDataFactory from StandInDatabase.Create. BreakAnIndex corrupts an index and asserts that
 * DBCC CHECKDB fails. The reindex and repair tests then run CHECKDB again, which must now succeed.
 * The shrink test compares file sizes before and after, and the backup test compares the paths
 * returned by two calls.
 */
using System;
using System.Data.Common;
using System.IO;
using ZenveTo.DataLayer;
using ZenveTo.Tests.Shared;
using Xunit;

namespace ZenveTo.Tests
{
    public class RecoveryUtilTests
    {
        /// <summary>
        /// xUnit creates a new class instance for each test, so each test gets its own factory from
        /// Create.
        /// </summary>
        private readonly GenericDataFactory _factory = StandInDatabase.Create();

        /// <summary>
        /// Copies the connection string with initial catalog switched to master, so repair gets a
        /// connection that is not to the damaged catalog.
        /// </summary>
        private GenericDataFactory MasterFactory()
        {
            var builder = new DbConnectionStringBuilder { ConnectionString = _factory.ConnectionString };
            builder["initial catalog"] = "master";
            return new GenericDataFactory(builder.ConnectionString);
        }

        /// <summary>
        /// An index that no longer matches its table: the stand-in's file is SQLite, whose index is made to name
        /// another column than the one it was built on. CHECKDB then finds consistency errors until it is rebuilt.
        /// </summary>
        private void BreakAnIndex()
        {
            // Rows go in first so the index has entries that can disagree with the table.
            _factory.ExecuteNonQuery("INSERT INTO UserConfigurations (USER_ID, TYPE, CONFIG_VALUE) VALUES ('u', 'SU', 'x'), ('v', 'LN', 'y')");
            _factory.ExecuteNonQuery("CREATE INDEX IX_UserConfigurations_TYPE ON UserConfigurations (TYPE)");
            // writable_schema lets the stored CREATE INDEX text be rewritten while the index
            // itself still holds TYPE values.
            _factory.ExecuteNonQuery("PRAGMA writable_schema = ON; UPDATE sqlite_master SET sql = replace(sql, '(TYPE)', '(CONFIG_VALUE)') WHERE name = 'IX_UserConfigurations_TYPE'");
            // Confirms the corruption took hold before the test calls RecoveryUtil.
            Assert.ThrowsAny<Exception>(() => _factory.ExecuteNonQuery("DBCC CHECKDB"));
        }

        [Fact]
        public void ReindexRebuildsAnIndexThatNoLongerMatchesItsTable()
        {
            BreakAnIndex();

            new RecoveryUtil("MICAWIN", _factory).ReindexDb();

            _factory.ExecuteNonQuery("DBCC CHECKDB");
        }

        [Fact]
        public void ShrinkGivesBackTheSpaceOfDeletedRowsAndKeepsTheData()
        {
            // The recursive CTE counts from 1 to 2000 and inserts one row per number, each with a
            // 500-character value, so about 1 MB is written and then deleted.
            _factory.ExecuteNonQuery("WITH n(i) AS (SELECT 1 UNION ALL SELECT i + 1 FROM n WHERE i < 2000) "
                + "INSERT INTO UserConfigurations (USER_ID, TYPE, CONFIG_VALUE) SELECT 'u' || i, 'XX', printf('%.500c', 'x') FROM n");
            _factory.ExecuteNonQuery("DELETE FROM UserConfigurations");
            // The file is the catalog-named .sqlite file inside the data source directory from the
            // connection string.
            var file = new FileInfo(Path.Combine(new DbConnectionStringBuilder { ConnectionString = _factory.ConnectionString }["data source"].ToString(), "MICAWIN.sqlite"));
            long before = file.Length;

            new RecoveryUtil("MICAWIN", _factory).ShrinkAndRecover();

            file.Refresh();
            // The file must be under half its old size; for example, 1,100,000 bytes before needs
            // fewer than 550,000 after.
            Assert.True(file.Length < before / 2, file.Length + " bytes after the shrink, " + before + " before");
            // The version row was not deleted, so reading it back shows that kept data survived
            // the shrink.
            Assert.Equal(317L, Convert.ToInt64(_factory.ExecuteScalar("SELECT VersionNo FROM DatabaseVersion")));
        }

        [Fact]
        public void BackupReturnsTheNewestBackupFile()
        {
            var recovery = new RecoveryUtil("MICAWIN", _factory);
            string first = recovery.BackupDatabase();
            // The pause separates the two calls in time, and the test then requires two distinct
            // paths.
            System.Threading.Thread.Sleep(20);
            string second = recovery.BackupDatabase();

            Assert.True(File.Exists(second));
            Assert.NotEqual(first, second);
            Assert.StartsWith("MICAWIN", Path.GetFileName(second));
        }

        [Fact]
        public void RepairOfACorruptDatabaseMakesItConsistent()
        {
            BreakAnIndex();

            new RecoveryUtil("MICAWIN", _factory).RepairDatabase(MasterFactory());

            _factory.ExecuteNonQuery("DBCC CHECKDB");
        }
    }
}
