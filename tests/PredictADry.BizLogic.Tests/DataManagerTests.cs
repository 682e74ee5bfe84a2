using System;
using System.Data;
using PredictADry.BizLogic.Services;
using PredictADry.GlobalShare;
using TORRERIO.Timecard.Data;
using Xunit;
using ZenveTo.DataLayer;
using ZenveTo.Tests.Shared;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PredictADry.BizLogic.Tests
{
    /// <summary>
    /// Sign-in, settings and database updates through DataManager, on a fresh stand-in database and the stand-in
    /// master service (which refuses every licence).
    /// </summary>
    public class DataManagerTests : IClassFixture<MasterServiceStandIn>
    {
        private readonly MasterServiceStandIn _server;
        /// <summary>
        /// xUnit creates a new instance for each test, so each test starts with its own database
        /// from StandInDatabase.Create.
        /// </summary>
        private readonly GenericDataFactory _db = StandInDatabase.Create();
        private readonly DataManager _data;

        public DataManagerTests(MasterServiceStandIn server)
        {
            _server = server;
            // Everything the tests do goes through this manager on the test's own database, and
            // the config saved next is written to that same database.
            _data = new DataManager(_db);
            // As the log-in screen stores the service address of the site code.
            _data.CommonDataUtils.SaveConfig("ServiceUrl", "SU", server.Host.Url + "service.asmx");
        }

        /// <summary>
        /// Counts the rows of a table by name, so a test can assert that a call wrote nothing or a
        /// known number of rows.
        /// </summary>
        private int Count(string table)
        {
            return Convert.ToInt32(_db.ExecuteScalar("SELECT COUNT(*) FROM " + table));
        }

        [Fact]
        public void SignInWithALicenceIsRefusedAndSaysWhy()
        {
            // UserData is static and outlives a test, so the username is cleared first to show
            // that a refused sign-in leaves it unset; this shared state is also why the assembly
            // runs tests one at a time.
            UserData.Username = null;

            Assert.False(_data.UserManagement.AuthenticateUserInfo("jdoe", "secret", "LIC-1", true));

            // The refusal message names the licence that was tried.
            Assert.Contains("LIC-1", _data.UserManagement.ServiceHandler.Message);
            Assert.False(_data.UserManagement.IsUserValidated);
            Assert.True(_data.UserManagement.NeedLogin);
            Assert.Null(UserData.Username);
            // No user row is written when sign-in fails.
            Assert.Equal(0, Count("USERS"));
            // The service received a request under ISVALWOUSR, and its header carries the username
            // that was typed.
            DataRow request = _server.LastReceived("ISVALWOUSR");
            Assert.Contains("jdoe", request["Header"].ToString());
            // A refused key leaves no licence, which the home window's overlay reads by name (Enum.Parse).
            Assert.Equal(LicenceOptions.NONE, Enum.Parse(typeof(LicenceOptions), _data.CommonDataUtils.GetLicenceStatus()));
        }

        [Fact]
        public void SettingsAreSavedAndReadBack()
        {
            CommonDataUtils settings = _data.CommonDataUtils;
            // Timer periods are saved in minutes and read in milliseconds; unset ones have their defaults.
            Assert.Equal(30 * 60000, settings.GetAutoLogOffFreqency());
            // Each value is given as text in minutes and the getters return it times 60000, so "5"
            // reads back as 300000.
            settings.SaveMaintenanceCallFreqency("5");
            settings.SaveAssignedLossFreqency("7");
            settings.SaveSynchDbFreqency("9");
            settings.SaveAutoLogOffFreqency("11");
            Assert.Equal(5 * 60000, settings.GetMaintenanceCallFreqency());
            Assert.Equal(7 * 60000, settings.GetAssignedLossFreqency());
            Assert.Equal(9 * 60000, settings.GetSynchDataDbFreqency());
            Assert.Equal(11 * 60000, settings.GetAutoLogOffFreqency());
            // Saving a period again replaces it: 12 reads back, and the last assert shows only one
            // AutoLogOff row is stored.
            settings.SaveAutoLogOffFreqency("12");
            Assert.Equal(12 * 60000, settings.GetAutoLogOffFreqency());

            // The window fills the screen (the working area) until a custom size is stored.
            settings.WindowWidth = 1280;
            // With only WindowWidth set there is no custom size, so full screen holds and the
            // custom width falls back to the window width, 1280.
            Assert.True(settings.GetFullScreen());
            Assert.Equal(1280, settings.CUSTOMWINDOWWIDTH);
            settings.CUSTOMWINDOWWIDTH = 1000;
            settings.CUSTOMWINDOWHEIGHT = 700;
            // Storing a custom width and height turns full screen off.
            Assert.False(settings.GetFullScreen());
            // A new DataManager on the same database reads 1000, so the custom width is kept in
            // the database and not only in this object.
            Assert.Equal(1000, new DataManager(_db).CommonDataUtils.CUSTOMWINDOWWIDTH);
            Assert.Equal(700, settings.CUSTOMWINDOWHEIGHT);

            // Flags read false until saved, and saving some flags leaves the others, such as the
            // loss copy, at false.
            Assert.False(settings.GetCopyWalls());
            settings.SaveCopyWalls(true);
            settings.SaveDisableItems(true);
            settings.IsPingDisabled = true;
            Assert.True(settings.GetCopyWalls());
            Assert.True(settings.GetDisableItems());
            Assert.False(settings.GetLossCopy());
            Assert.True(settings.IsPingDisabled);
            // Dragger width and the air mover default are stored and returned as text.
            settings.SaveDraggerWidth("3");
            settings.SaveAirmoverDefault("Centrifugal");
            Assert.Equal("3", settings.GetDraggerWidth());
            Assert.Equal("Centrifugal", settings.GetAirmoverDefault());

            settings.SaveLanguage("fr-CA");
            // The language is stored under LICENCE with code LG and can be read without a
            // DataManager through the static GetConfigValue.
            Assert.Equal("fr-CA", CommonDataUtils.GetConfigValue("LICENCE", "LG", _db));
            // This overload returns the given default when no such config exists.
            Assert.Equal("none", CommonDataUtils.GetConfigValue("LICENCE", "XX", "none", _db));
            Assert.Equal(1, Convert.ToInt32(_db.ExecuteScalar("SELECT COUNT(*) FROM UserConfigurations WHERE TYPE = 'FREQ' AND USER_ID = 'AutoLogOff'")));
        }

        [Fact]
        public void LicenceNumberIsStoredAndReadBackByTheProgramAndTheTimecard()
        {
            // The second save replaces the first, so every reader below sees only LIC-8.
            _data.CommonDataUtils.SaveLicence("LIC-7");
            _data.CommonDataUtils.SaveLicence("LIC-8");

            Assert.Equal("LIC-8", _data.CommonDataUtils.GetLicence());
            // The static reader on the database, the timecard's own reader and the instance getter
            // all return the same stored number.
            Assert.Equal("LIC-8", CommonDataUtils.GetLicence(_db));
            Assert.Equal("LIC-8", TimecardConfigurations.Licence(_db));
            // Building a service header for a request puts the stored licence number into it.
            _data.ServiceHandler.SetServiceHeader("GETWOTYPES");
            Assert.Equal("LIC-8", _data.ServiceHandler.Header.LicenceNumber);
        }

        [Fact]
        public void ASitesIdInTheIdentityServiceIsItsOwnElseTheProgramsOne()
        {
            // A site with no AI config of its own gets 7 back.
            Assert.Equal(7, _data.CommonDataUtils.GetAppIdFromSitecode("demo"));

            // Stored under the upper-case site code; the lookup below trims " demo " and matches
            // it here, while another site still gets 7.
            _data.CommonDataUtils.SaveConfig("DEMO", "AI", "42");

            Assert.Equal(42, _data.CommonDataUtils.GetAppIdFromSitecode(" demo "));
            Assert.Equal(7, _data.CommonDataUtils.GetAppIdFromSitecode("other"));
        }

        [Fact]
        public void ALicenceStatusOpensTheScreensOfItsPartsOnly()
        {
            // As the home window's licence overlay reads the status of a new key and tests a screen's report with it.
            _data.CommonDataUtils.SaveConfig("LICENCESTAT", "LS", "Mitigation");
            // The status text is parsed by name into LicenceOptions flags.
            LicenceOptions status = (LicenceOptions)Enum.Parse(typeof(LicenceOptions), _data.CommonDataUtils.GetLicenceStatus());

            // The Mitigation value includes the PAD and PICTURE flags but not Asset or TimeClock.
            Assert.True(status.HasFlag(LicenceOptions.PAD));
            Assert.True(status.HasFlag(LicenceOptions.PICTURE));
            Assert.False(status.HasFlag(LicenceOptions.Asset));
            Assert.False(status.HasFlag(LicenceOptions.TimeClock));
            // NONE does not include ASSET, and FullLicence includes ShadowAdjuster.
            Assert.False(LicenceOptions.NONE.HasFlag(LicenceOptions.ASSET));
            Assert.True(LicenceOptions.FullLicence.HasFlag(LicenceOptions.ShadowAdjuster));
        }

        [Fact]
        public void ADatabaseScriptRaisesTheVersionAndAFailingOneDoesNot()
        {
            Assert.Equal("317", _data.CommonDataUtils.GetDatabaseVersion());

            // The script is split into batches at the GO line. Both batches run, so Patch318 gets
            // its table and one row, and the call returns true.
            Assert.True(_data.CommonDataUtils.UpdateDatabase(318, "CREATE TABLE Patch318(ID int)\nGO\nINSERT INTO Patch318(ID) VALUES(1)"));
            // DatabaseVersion on the manager follows the update, as text.
            Assert.Equal("318", _data.DatabaseVersion);
            // The one row that the installer reads.
            Assert.Equal(318, Convert.ToInt32(_db.ExecuteScalar("SELECT VersionNo FROM DatabaseVersion")));
            Assert.Equal(1, Count("Patch318"));

            // A failing script returns false, and the version stays at 318.
            Assert.False(_data.CommonDataUtils.UpdateDatabase(319, "INSERT INTO NoSuchTable(ID) VALUES(1)"));
            Assert.Equal("318", _data.CommonDataUtils.GetDatabaseVersion());
        }
    }
}
