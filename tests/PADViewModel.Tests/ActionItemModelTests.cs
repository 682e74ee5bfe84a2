/*
 * Tests a loss's action items through ActionItemModel and ActionModel. A note saved on an item
 * shows in its NoteList once that list is reset, and Done changes the status of the checked items
 * only.
 */
using System.Linq;
using PredictADry.BizLogic;
using PredictADry.GlobalShare;
using Xunit;
using ZenveTo.DataLayer;
using ZenveTo.Tests.Shared;

namespace PADViewModel.Tests
{
    /// <summary>
    /// The notes of an action item through the action-item screen's model, on a fresh stand-in database.
    /// </summary>
    public class ActionItemModelTests
    {
        /// <summary>
        /// xUnit creates a new instance for each test, so each test gets its own database from
        /// StandInDatabase.Create.
        /// </summary>
        private readonly GenericDataFactory _db = StandInDatabase.Create();

        [Fact]
        public void TheNotesOfAnActionItemAreShown()
        {
            // UserData is set through its type, so these values are static and outlast the test.
            // Each test sets the fields it reads.
            UserData.Username = "jdoe";
            UserData.PrimaryAccount = "PA01";
            _db.ExecuteNonQuery("INSERT INTO LOSS (GUID_TX, FRANID, PRI_ACCT_CD, LOSS_NM) VALUES ('L-1', '1001', 'PA01', 'Smith flood')");
            ActionItemModel model = new ActionItemModel(new Loss("L-1", _db), new DataManager(_db));
            model.SaveActionItem(false, "Call the adjuster", null);
            ActionItem item = model.ActionItemList.Single();
            Assert.Empty(item.NoteList);

            // As ucActionItems.btnAINoteSave_Click does: the note is saved, and the list read again.
            Comment note = new Comment(string.Empty, _db);
            note.CommentText = "Left a message";
            note.ParentId = item.ActionID;
            note.ProjectId = "L-1";
            note.ParentType = "ACTIONITEM";
            note.Save();
            // Setting NoteList to null makes the next read load the notes from the database again,
            // so the note saved just before appears.
            item.NoteList = null;
            Assert.Equal("Left a message", item.NoteList.Single().CommentText);
            // A model built afresh reads the same note, so the note was stored and is not only
            // held on the item.
            Assert.Equal("Left a message", new ActionItemModel(new Loss("L-1", _db), new DataManager(_db)).ActionItemList.Single().NoteList.Single().CommentText);
        }

        [Fact]
        public void TheLossExplorersStatusButtonsActOnTheCheckedActionItemsOnly()
        {
            UserData.Username = "jdoe";
            _db.ExecuteNonQuery("INSERT INTO LOSS (GUID_TX, FRANID, PRI_ACCT_CD, LOSS_NM) VALUES ('L-1', '1001', 'PA01', 'Smith flood')");
            ActionItemModel items = new ActionItemModel(new Loss("L-1", _db), new DataManager(_db));
            items.SaveActionItem(false, "Call the adjuster", null);
            items.SaveActionItem(false, "Order the dumpster", null);

            // As the explorer's popup does: the list is read, one item is checked through its check box, Done is pressed.
            ActionModel model = new ActionModel(new Loss("L-1", _db), new DataManager(_db));
            model.Load();
            model.ActionItemList.Single(i => i.ActionName == "Call the adjuster").IsChecked = true;
            model.SaveActionItemsStatus("D");
            Assert.Equal("D", model.ActionItemList.Single(i => i.ActionName == "Call the adjuster").Status);
            // The unchecked item keeps "C", the status it had after SaveActionItem.
            Assert.Equal("C", model.ActionItemList.Single(i => i.ActionName == "Order the dumpster").Status);
        }
    }
}
