/*
 * Runs the master data downloads of DataManager.DownLoadDataUtil and TimecardBridge against a
 * MasterServiceStandIn fixture shared by the class, each test on its own database. The constructor
 * stores the fixture's address as the ServiceUrl config and sets the static franchise and account
 * in UserData, which the downloads and the read-back queries use. Results are checked by counting
 * local rows with Count, by the helpers that read them back, and, for the user, by the header the
 * fixture received.
 */
using System;
using System.Collections.Generic;
using PredictADry.GlobalShare;
using Xunit;
using ZenveTo.DataLayer;
using ZenveTo.ServiceUtils;
using ZenveTo.Tests.Shared;

namespace PredictADry.BizLogic.Tests
{
    /// <summary>
    /// The downloads of master data that the downloads screen and the first log-in run, on a fresh stand-in database
    /// and the stand-in master service.
    /// </summary>
    public class MasterDataDownloadTests : IClassFixture<MasterServiceStandIn>
    {
        private readonly MasterServiceStandIn _server;
        private readonly GenericDataFactory _db = StandInDatabase.Create();
        private readonly DataManager _data;

        public MasterDataDownloadTests(MasterServiceStandIn server)
        {
            _server = server;
            _data = new DataManager(_db);
            _data.CommonDataUtils.SaveConfig("ServiceUrl", "SU", server.Host.Url + "service.asmx");
            UserData.FranId = "1001";
            UserData.PrimaryAccount = "PA01";
        }

        /// <summary>
        /// Appends the argument to SELECT COUNT(*) FROM, so a caller can pass a table name followed
        /// by a WHERE clause, as several checks do.
        /// </summary>
        private int Count(string table)
        {
            return Convert.ToInt32(_db.ExecuteScalar("SELECT COUNT(*) FROM " + table));
        }

        [Fact]
        public void DownloadAllFillsTheFranchisesMasterDataAndItsWorkflow()
        {
            // Receives one label per step of DownloadAll, in the order the steps start.
            List<string> progress = new List<string>();

            // With true the first label is franchise; the run with false below starts at insurance
            // companies.
            ReturnMessage<bool> result = _data.DownLoadDataUtil.DownloadAll(true, progress.Add);

            Assert.True(result.Status, result.TextMessage);
            // IsDownloadOn is still true after a successful run.
            Assert.True(_data.DownLoadDataUtil.IsDownloadOn);
            Assert.Equal("franchise", progress[0]);
            Assert.Equal("Dry Fast Restoration", _db.ExecuteScalar("SELECT FRAN_NM FROM FRANCHISE"));
            Assert.Equal(1, Count("FRANCHISE"));
            Assert.Equal(2, Count("INSURANCE_COMPANY"));
            Assert.Equal(1, Count("DRY_MOISTURE_CONTENT WHERE MAT_NM = 'Drywall'"));
            Assert.Equal("Pin meter", new MoistureMeters("1001", "PA01", true, _db)[0].MeterName);
            Assert.Equal(1, Count("EQUIPMENT"));
            Assert.Equal(1, Count("NOTE_MACRO"));
            Assert.Equal(1, Count("SMART_FORM WHERE FORM_ID = 'F-1'"));
            // The fixture's data is expected to give franchise 1001 exactly 25 workflow steps.
            Assert.Equal(25, Count("WORKFLOW_STEPS WHERE FRANID = '1001'"));
            // Loss-specific modules come with the download: ADJREPORT is present, DATES is not.
            Assert.True(_data.CommonDataUtils.IsLossSpecificModulePresent("ADJREPORT"));
            Assert.False(_data.CommonDataUtils.IsLossSpecificModulePresent("DATES"));
        }

        [Fact]
        public void EquipmentDetailsThirdPartyEquipmentAssetTypesAndSettingsAreDownloaded()
        {
            DownLoadDataUtil downloads = _data.DownLoadDataUtil;

            // These downloads run on their own, outside DownloadAll; each returns true in
            // ReturnValue on success.
            Assert.True(downloads.DownloadEquipmentDetailsList().ReturnValue);
            Assert.True(downloads.DownloadThirdPartyEquipments().ReturnValue);
            Assert.True(downloads.DownloadAssetTypes().ReturnValue);
            Assert.True(downloads.SynchItems().ReturnValue);

            Assert.Equal("AM-0001", _db.ExecuteScalar("SELECT BARCODE_TX FROM EQUIPMENT_DETAIL WHERE EQUIPMENT_ID = 'E-1'"));
            // GetOtherEquipmentTypes filters by franchise and account; for 1001 and PA01 only
            // Heater is listed.
            Assert.Equal(new[] { "Heater" }, _data.CommonDataUtils.GetOtherEquipmentTypes("1001", "PA01"));
            Assert.Equal(1, Count("EXTERNAL_EQUIPMENT WHERE BARCODE_TX = 'EXT-100'"));
            Assert.Equal(1, Count("ASSET_TYPE"));
            // SynchItems stores the settings, and the fixture's data leaves IsSimpleRecommendation
            // false.
            Assert.False(_data.CommonDataUtils.IsSimpleRecommendation);
        }

        [Fact]
        public void RolodexAndUtilitiesAreDownloadedAsTheSignedInUser()
        {
            // User 42 is stored through UpdateUserData, and the request header below carries its
            // user name.
            User user = new User(42, _db);
            user.Row.USER_NAME = "jdoe";
            user.Row.FRANID = "1001";
            user.Row.PRI_ACCT_CD = "PA01";
            _data.UserManagement.UpdateUserData(user);

            // As the downloads screen's Rolodex and Utilities rows run them.
            Assert.Equal(string.Empty, _data.TimecardBridge.DownloadRolodex());
            Assert.Equal(string.Empty, _data.TimecardBridge.DownloadWorkorderTypes());

            // The received header is parsed into a TopInfo to read the user name.
            Assert.Equal("jdoe", new TopInfo(_server.LastReceived("GETMEMBERS")["Header"].ToString()).UserName);
            Assert.Equal(2, Count("ROLODEX"));
            Assert.NotEqual(0, Count("WorkOrderTypes"));
        }

        [Fact]
        public void DownloadAllStopsAtTheFirstFailure()
        {
            // Port 1 on the loopback address, where no service is expected to answer, so the first
            // request fails.
            _data.CommonDataUtils.SaveConfig("ServiceUrl", "SU", "http://127.0.0.1:1/service.asmx");
            List<string> progress = new List<string>();

            ReturnMessage<bool> result = _data.DownLoadDataUtil.DownloadAll(false, progress.Add);

            Assert.False(result.Status);
            // Only the first step's label is reported: no step after the failure runs.
            Assert.Equal(new[] { "insurance companies" }, progress);
            // Nothing is stored for the failed step.
            Assert.Equal(0, Count("INSURANCE_COMPANY"));
        }
    }
}
