/*
 * Tests ClassCategoryModel. When the apply command runs, the checked rooms of a loss take the
 * chosen class and category and unchecked rooms keep theirs, and the applied values become the
 * loss's CLS_ID_NB and CAT_ID_NB. Before building the model, each test sets the static
 * DataManager.Bridge to a manager over its own new database and passes that manager in.
 */
using System.Linq;
using PredictADry.BizLogic;
using Xunit;
using ZenveTo.DataLayer;
using ZenveTo.Tests.Shared;

namespace PADViewModel.Tests
{
    /// <summary>
    /// The class-and-category screen's model on a fresh stand-in database with two rooms.
    /// </summary>
    public class ClassCategoryModelTests
    {
        private readonly GenericDataFactory _db = StandInDatabase.Create();

        [Fact]
        public void TheChosenClassAndCategoryAreStoredOnTheCheckedRooms()
        {
            foreach (string sql in new[] {
                "INSERT INTO LOSS (GUID_TX, FRANID, PRI_ACCT_CD, LOSS_NM) VALUES ('L-1', '1001', 'PA01', 'Smith flood')",
                "INSERT INTO DRY_LEVEL (GUID_TX, PARENT_ID_TX, LEVEL_NM, ACTIVE) VALUES ('L-1-L', 'L-1', 'Main', 1)",
                "INSERT INTO DRY_AREA (GUID_TX, PARENT_ID_TX, AREA_NM, AREA_AFFECTED_SQ_FEET, ACTIVE) VALUES ('A1', 'L-1-L', 'Kitchen', 40, 1)",
                "INSERT INTO DRY_AREA (GUID_TX, PARENT_ID_TX, AREA_NM, ACTIVE) VALUES ('A2', 'L-1-L', 'Hall', 1)" })
                _db.ExecuteNonQuery(sql);
            DataManager.Bridge = new DataManager(_db);
            ClassCategoryModel model = new ClassCategoryModel(new Loss("L-1", _db), null, null, DataManager.Bridge);

            // Areas come sorted by name, Hall before Kitchen, not in the order they were inserted.
            Assert.Equal(new[] { "Hall", "Kitchen" }, model.Areas.Select(a => a.AreaName));
            model.Areas.Single(a => a.AreaName == "Kitchen").IsChecked = true;
            // The stored values below show that ClassList[3] gives "3" and CategoryList[2] gives
            // "2". The kitchen's affected area of 40 is kept.
            model.CurrentClassItem = model.ClassList[3];
            model.CurrentCategoryItem = model.CategoryList[2];
            model.ApplyCategoryClassCommand.Execute(null);

            ClassCategoryItem kitchen = model.Areas.Single(a => a.AreaName == "Kitchen");
            Assert.Equal(new[] { "3", "2", "40" }, new[] { kitchen.RoomClass, kitchen.Category, kitchen.AreaAffected });
            // Hall was not checked, so it does not take class 3.
            Assert.NotEqual("3", model.Areas.Single(a => a.AreaName == "Hall").RoomClass);

            // A category alone ("-" as the class) keeps the room's class.
            model.Areas.Single(a => a.AreaName == "Kitchen").IsChecked = true;
            // ClassList[0] is the "-" entry and CategoryList[1] gives category "1".
            model.CurrentClassItem = model.ClassList[0];
            model.CurrentCategoryItem = model.CategoryList[1];
            model.ApplyCategoryClassCommand.Execute(null);
            kitchen = model.Areas.Single(a => a.AreaName == "Kitchen");
            Assert.Equal(new[] { "3", "1" }, new[] { kitchen.RoomClass, kitchen.Category });
        }

        [Fact]
        public void TheAppliedClassAndCategoryBecomeTheLosssOverallOnes()
        {
            // LossWithChamber comes from QuickLinksModelTests and gives loss L-1 exactly one room,
            // which Areas.Single() relies on.
            foreach (string sql in QuickLinksModelTests.LossWithChamber)
                _db.ExecuteNonQuery(sql);
            DataManager.Bridge = new DataManager(_db);
            ClassCategoryModel model = new ClassCategoryModel(new Loss("L-1", _db), null, null, DataManager.Bridge);

            model.Areas.Single().IsChecked = true;
            model.CurrentClassItem = model.ClassList[2];
            model.CurrentCategoryItem = model.CategoryList[3];
            model.ApplyCategoryClassCommand.Execute(null);

            Loss loss = new Loss("L-1", _db);
            // Class index 2 and category index 3 land on the loss row as 2 and 3, read through a
            // newly loaded Loss.
            Assert.Equal(new[] { 2, 3 }, new[] { loss.Row.CLS_ID_NB, loss.Row.CAT_ID_NB });
        }
    }
}
