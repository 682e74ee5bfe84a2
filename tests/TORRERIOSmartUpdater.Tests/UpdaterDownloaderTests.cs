using System;
using System.Collections.Generic;
using System.Reflection;
using PredictADry.BizLogic;
using Xunit;
using ZenveTo.DataLayer;
using ZenveTo.ServiceUtils.TORRERIOUpdaterService;
using ZenveTo.Tests.Shared;

namespace TORRERIOSmartUpdater.Tests
{
    /// <summary>
    /// The updater's script step: the database scripts that the updater service sends are applied to the program's
    /// database (a fresh stand-in database, at version 317, in place of the installed one).
    /// </summary>
    public class UpdaterDownloaderTests
    {
        private readonly GenericDataFactory _db = StandInDatabase.Create();
        private readonly UpdaterDownloader _downloader = new UpdaterDownloader();

        /// <summary>
        /// The field is static, so each new test instance replaces it with its own database. xUnit
        /// runs the tests of one class one at a time, so no two tests use it at once.
        /// </summary>
        public UpdaterDownloaderTests()
        {
            // The updater works on the installed database (DataUtil); here on the test's.
            typeof(UpdaterDownloader).GetField("_dataUtil", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, new DataManager(_db));
        }

        private static Script Script(int version, string content)
        {
            return new Script { FileVersion = version, FileContent = content };
        }

        private string Version
        {
            get { return UpdaterDownloader.DataUtil.CommonDataUtils.GetDatabaseVersion(); }
        }

        [Fact]
        public void TheScriptsAreAppliedInVersionOrderAndRaiseTheVersion()
        {
            // The list is out of version order, and script 999 contains a GO line. The table must
            // exist before either insert runs, so 999 has to run first and be split into batches.
            List<Script> scripts = new List<Script>
            {
                Script(1000, "INSERT INTO Patch999(ID) VALUES(2)"),
                Script(999, "CREATE TABLE Patch999(ID int)\nGO\nINSERT INTO Patch999(ID) VALUES(1)"),
            };

            // Null is the success result.
            Assert.Null(_downloader.UpdateDatabaseScripts(scripts));

            Assert.Equal("1000", Version);
            // There is one row from each script: 999 inserts 1 and 1000 inserts 2.
            Assert.Equal(2, Convert.ToInt32(_db.ExecuteScalar("SELECT COUNT(*) FROM Patch999")));
        }

        [Fact]
        public void AFailingScriptIsReportedAndLeavesTheVersionAtTheLastOneApplied()
        {
            List<Script> scripts = new List<Script>
            {
                Script(318, "CREATE TABLE Patch318(ID int)"),
                Script(319, "INSERT INTO NoSuchTable(ID) VALUES(1)"),
            };

            // Script 318 runs, then 319 fails on the missing table. The version stays at 318 and
            // the failure comes back as this message.
            Assert.Equal("Exception occurred on evaluating script", _downloader.UpdateDatabaseScripts(scripts));

            Assert.Equal("318", Version);
        }

        [Fact]
        public void TheSuperUserAppliesOnlyTheScriptsOfTheChosenRange()
        {
            List<Script> scripts = new List<Script>
            {
                Script(318, "CREATE TABLE Patch318(ID int)"),
                Script(319, "CREATE TABLE Patch319(ID int)"),
                Script(320, "CREATE TABLE Patch320(ID int)"),
            };

            // The assertions show the range 318 to 319 includes both ends: the version reaches
            // 319, and Patch320 is never created, so querying it throws.
            _downloader.UpdateDatabaseScripts(scripts, 318, 319);

            Assert.Equal("319", Version);
            Assert.ThrowsAny<Exception>(() => _db.ExecuteScalar("SELECT COUNT(*) FROM Patch320"));
        }
    }
}
