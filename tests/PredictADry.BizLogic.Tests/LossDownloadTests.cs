/*
 * Tests the download of losses by DataManager against a MasterServiceStandIn fixture that all
 * tests of the class share, while each test gets its own database from StandInDatabase.Create. The
 * constructor stores the fixture's address as the ServiceUrl config and sets the static UserData
 * fields and CommonDataUtils.OverwriteLocalChanges, so every test starts as the same user with
 * local changes kept. Tests then call LossExplorer, DownLoadDataUtil, ServiceHandler or
 * ServiceHandlerUtil. They check the rows stored locally and, through the fixture's LastReceived,
 * what the service was sent.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using PredictADry.GlobalShare;
using Xunit;
using ZenveTo.DataLayer;
using ZenveTo.ServiceUtils;
using ZenveTo.Tests.Shared;

namespace PredictADry.BizLogic.Tests
{
    /// <summary>
    /// Losses searched for, downloaded and checked for updates on the stand-in master service, and the parts of a loss
    /// that the loss explorer edits (contacts, addresses, phones, the mold note), on a fresh stand-in database.
    /// </summary>
    public class LossDownloadTests : IClassFixture<MasterServiceStandIn>
    {
        /// <summary>
        /// Kept so tests can read, through LastReceived, the request the fixture got for a service
        /// name right after their own call.
        /// </summary>
        private readonly MasterServiceStandIn _server;
        /// <summary>
        /// Built again for each test, since xUnit makes a new class instance per test, so no test
        /// sees rows written by another.
        /// </summary>
        private readonly GenericDataFactory _db = StandInDatabase.Create();
        private readonly DataManager _data;

        public LossDownloadTests(MasterServiceStandIn server)
        {
            _server = server;
            _data = new DataManager(_db);
            // The service address is set only here, as the fixture's host URL plus service.asmx;
            // none of the calls below is given an address.
            _data.CommonDataUtils.SaveConfig("ServiceUrl", "SU", server.Host.Url + "service.asmx");
            // UserData is static and process-wide, so it is set again before every test; franchise
            // 1001 and account PA01 match the arguments the tests pass.
            UserData.Username = "jdoe";
            UserData.FranId = "1001";
            UserData.PrimaryAccount = "PA01";
            // Also static: a test that turns overwriting on would leave it on for later tests, so
            // each constructor turns it off again.
            CommonDataUtils.OverwriteLocalChanges = false;
        }

        [Fact]
        public void ALossIsSearchedForByNameAndDownloadedWithItsContacts()
        {
            // The three-argument GetLoss looks the loss up on the service by name for a franchise
            // and account and stores it. Its ReturnValue is the global id, which the one-argument
            // GetLoss then reads from the local database.
            ReturnMessage<string> result = _data.LossExplorer.GetLoss("1001", "Smith flood", "PA01");

            Assert.True(result.Status, result.TextMessage);
            Assert.Equal("G-701", result.ReturnValue);
            Loss loss = _data.LossExplorer.GetLoss("G-701");
            Assert.Equal("John Smith", loss.OwnerName);
            Assert.Equal(3, loss.VERSION_ID_NB);
            // The owner is stored as a Contact of type Property Owner under the loss id, and is
            // found with a new Contact over the same database.
            Assert.Equal("John Smith", new Contact("G-701", "Property Owner", _db).Row.CONTACT_NM);
            // A name the service does not know makes Status false instead of throwing.
            Assert.False(_data.LossExplorer.GetLoss("1001", "No such loss", "PA01").Status);
        }

        [Fact]
        public void TheFranchisesLossesAreSearchedByOwner()
        {
            // The second argument is in lower case and still finds the loss, so matching on that
            // field is case-insensitive; the result is a DataTable with a LOSS_NM column.
            ReturnMessage<DataTable> found = _data.LossExplorer.SearchServerLosses("", "smith", "", "");

            Assert.True(found.Status);
            Assert.Equal(new[] { "Smith flood" }, found.ReturnValue.Rows.Cast<DataRow>().Select(r => r["LOSS_NM"].ToString()));
        }

        [Fact]
        public void LocalChangesAreKeptUnlessTheUserChoosesToOverwriteThem()
        {
            // The first download stores G-701 unchanged, so the edit below is its only difference
            // from the server copy.
            Assert.True(_data.LossExplorer.GetLosses("1001", new[] { "G-701" }, "G").Status);
            Loss loss = _data.LossExplorer.GetLoss("G-701");
            loss.Row.CONTACT_NM = "Changed here";
            loss.Save();
            // Marks the loss as changed on the device; while OverwriteLocalChanges is false, the
            // next GetLosses is expected to skip it.
            _data.CommonDataUtils.ResetLossDirtyStatus(loss, true);

            // ReturnValue holds the ids that were actually stored: empty here because the changed
            // loss was skipped, even though Status is still true.
            ReturnMessage<string, List<Exception>> kept = _data.LossExplorer.GetLosses("1001", new[] { "G-701" }, "G");
            Assert.True(kept.Status);
            Assert.Equal(string.Empty, kept.ReturnValue);
            // OwnerName reads CONTACT_NM, so the local edit is what comes back.
            Assert.Equal("Changed here", _data.LossExplorer.GetLoss("G-701").OwnerName);

            // Changes the static flag; the constructor turns it off again for the next test.
            CommonDataUtils.OverwriteLocalChanges = true;
            Assert.Equal("G-701", _data.LossExplorer.GetLosses("1001", new[] { "G-701" }, "G").ReturnValue);
            Loss overwritten = _data.LossExplorer.GetLoss("G-701");
            Assert.Equal("John Smith", overwritten.OwnerName);
            // Overwriting with the server copy also clears the changed mark.
            Assert.False(overwritten.Dirty);

            // A loss of another franchise is not given.
            Assert.False(_data.LossExplorer.GetLosses("1001", new[] { "G-801" }, "G").Status);
        }

        [Fact]
        public void AssignedLossesAreDownloadedForTheSignedInUser()
        {
            // The user is taken from UserData, not passed in. The assigned list includes G-801 of
            // another franchise, which GetLosses refuses.
            ReturnMessage<string> result = _data.DownLoadDataUtil.DownloadAssignedLoss();

            Assert.True(result.Status, result.TextMessage);
            // Sorted by id, so the check does not depend on the order of the explorer's list.
            Assert.Equal(new[] { "G-702", "G-801" }, _data.LossExplorer.Losses.Select(l => l.GlobalId).OrderBy(id => id));
            // The user name travels in the request's Header as a UN element, checked against what
            // the fixture received.
            Assert.Contains("<UN>jdoe</UN>", _server.LastReceived("GETASSIGNEDLOSSES")["Header"].ToString());
        }

        [Fact]
        public void LossesWithANewerVersionOnTheServerAreFound()
        {
            // The request is a LOSS table whose GUID_TX and VERSION_ID_NB columns are written as
            // XML attributes, not elements.
            DataTable losses = new DataTable("LOSS");
            losses.Columns.Add("GUID_TX", typeof(string)).ColumnMapping = MappingType.Attribute;
            losses.Columns.Add("VERSION_ID_NB", typeof(string)).ColumnMapping = MappingType.Attribute;
            // Both losses are sent at version 1; G-701 was downloaded above at version 3, so it is
            // the one reported newer.
            losses.Rows.Add("G-701", "1");
            losses.Rows.Add("G-702", "1");

            // DataString wraps the table as XML without a schema; the answer is a table of the
            // GUID_TX values that have a newer version on the server.
            DataTable updated = _data.ServiceHandler.GetUpdatedLossNamesFromServer(new DataString(losses, XmlWriteMode.IgnoreSchema));

            Assert.Equal(new[] { "G-701" }, updated.Rows.Cast<DataRow>().Select(r => r["GUID_TX"].ToString()));
        }

        [Fact]
        public void ContactsAddressesPhonesAndTheMoldNoteAreSavedAndReadBack()
        {
            // The loss is stored first, so the contact, address and phone below belong to a stored
            // loss that the cleanup at the end can find gone.
            new Loss("L-1", _db).Save();
            Contact owner = new Contact("L-1", "Property Owner", _db);
            // A Contact made from a loss id and a type is a new, unsaved row when none of that
            // type exists; Save inserts it and sets its ContactID.
            Assert.True(owner.NewRow);
            owner.Row.CONTACT_NM = "Ann Lee";
            owner.Save();
            // Address and Phone are keyed by the contact's ContactID plus a type, so each loss
            // leads to its contact and from there to the contact's addresses and phones.
            Address home = new Address(owner.ContactID, "Home", _db);
            home.Row.ADDRESS_TX = "1 Main St";
            home.Save();
            Phone phone = new Phone(owner.ContactID, "Work", _db);
            phone.Row.PHONE_NB = "555-0100";
            phone.Save();

            // One contact of a type per loss: the same one is read again, by type or by id.
            Contact read = new Contact("L-1", "Property Owner", _db);
            Assert.Equal(owner.ContactID, read.ContactID);
            Assert.Equal("Ann Lee", new Contact(owner.ContactID, _db).Row.CONTACT_NM);
            // An address is read back by its own GlobalId, a phone by contact and type.
            Assert.Equal("1 Main St", new Address(home.GlobalId, _db).Row.ADDRESS_TX);
            Assert.Equal("555-0100", new Phone(owner.ContactID, "Work", _db).Row.PHONE_NB);

            // The mold note is a Comment keyed by the loss id and the type LOSSMOLDMSG, and is
            // read back the same way.
            Comment note = new Comment("L-1", "LOSSMOLDMSG", _db);
            note.CommentText = "Mold behind the sink";
            note.Timestamp = DateTime.Now;
            note.Save();
            Assert.Equal("Mold behind the sink", new Comment("L-1", "LOSSMOLDMSG", _db).CommentText);

            // Deleting the loss leaves orphans that are then deleted.
            new Loss("L-1", _db).Remove();
            // A static call over the given database that removes rows whose parent is gone: here
            // the contact, and then the phone under that contact.
            DataManager.DeleteOrphanRows(_db);
            Assert.False(new Contact(owner.ContactID, _db).IsExists);
            Assert.False(new Phone(phone.GlobalId, _db).IsExists);
        }

        [Fact]
        public void TheUsersQueuedRequestsAreSentOnceAndMarkedSent()
        {
            // Queues one request per user straight into ServiceData, so the queue holds one row
            // for the signed-in user and one for another user.
            foreach (string user in new[] { "jdoe", "other" })
            {
                // IsProcessed 0 marks the row as not yet sent; GetDate stamps the time.
                IDbCommand command = _db.GetCommand("INSERT INTO ServiceData (ClientId, Header, Body, Footer, IsProcessed, TimeStamp) VALUES (@Id, @Header, @Body, '', 0, GetDate())");
                _db.AddParameter(command, "@Id", DbType.String, "Q-" + user);
                // The header is a TopInfo with the user and service names and a Chabikathi from
                // UserInfo.EncryptPassword, turned into text by ToString.
                _db.AddParameter(command, "@Header", DbType.String, new TopInfo { UserName = user, ServiceName = "NOTIFYDISPATCHED", Chabikathi = TORRERIO.Timecard.Data.TableClasses.UserInfo.EncryptPassword("secret") }.ToString());
                _db.AddParameter(command, "@Body", DbType.String, "moved by " + user);
                _db.ExecuteNonQuery(command);
            }

            // With true only the user's unsent rows are read, so the other user's row is left out;
            // the counts after sending show the difference from false.
            Services.ServiceDatas queued = new Services.ServiceDatas("jdoe", true, _db);
            Assert.Equal(1, queued.Count);
            Services.ServiceHandlerUtil handler = new Services.ServiceHandlerUtil("M1", _db);
            // Sends the body of each queued request to the service named in its header; the
            // fixture then reports that body under NOTIFYDISPATCHED.
            Assert.True(handler.SynchronizeExternalEqpWithServer(queued));
            Assert.Equal("moved by jdoe", _server.LastReceived("NOTIFYDISPATCHED")["Body"]);

            // Sent once: the request stays in the queue, marked as sent.
            Assert.Equal(0, new Services.ServiceDatas("jdoe", true, _db).Count);
            // With false the already sent rows are read as well, so the request is still in the
            // table.
            Assert.Equal(1, new Services.ServiceDatas("jdoe", false, _db).Count);
            // With nothing left to send, the same call returns false.
            Assert.False(handler.SynchronizeExternalEqpWithServer(new Services.ServiceDatas("jdoe", true, _db)));
        }
    }
}
