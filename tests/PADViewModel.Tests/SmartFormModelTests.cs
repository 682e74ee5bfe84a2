/*
 * Opens a loss's smart form through SmartFormModel and checks its single data item in two cases.
 * In the first, a field mapped to a LOSS column holds no value of its own, yet the loss's column
 * can be read through WorkAuthorizationUtils. In the second, a required field left empty reports
 * an error through IDataErrorInfo. Each test inserts a loss, one active LOSS form and one field,
 * builds the model, makes the only form CurrentForm and calls ResetCurrentRecord before reading
 * DataItems. xUnit creates a new class instance, and so a new _db, for every test.
 */
using System.ComponentModel;
using System.Linq;
using PredictADry.BizLogic;
using Xunit;
using ZenveTo.DataLayer;
using ZenveTo.Tests.Shared;

namespace PADViewModel.Tests
{
    /// <summary>
    /// A smart form of a loss opened through the smart-form screens' model, on a fresh stand-in database.
    /// </summary>
    public class SmartFormModelTests
    {
        private readonly GenericDataFactory _db = StandInDatabase.Create();

        [Fact]
        public void AnEmptyFieldOfALossColumnIsLeftForTheLossValue()
        {
            _db.ExecuteNonQuery("INSERT INTO LOSS (GUID_TX, FRANID, CONTACT_NM) VALUES ('L-1', '1001', 'Ann Lee')");
            _db.ExecuteNonQuery("INSERT INTO SMART_FORM (FORM_ID, FORM_NM, FORM_TYPE, ACTIVE) VALUES ('F1', 'Site survey', 'LOSS', 1)");
            _db.ExecuteNonQuery("INSERT INTO SMART_FIELD (FIELD_ID, FORM_ID, CAPTION, FIELD_TYPE, ATTRIBUTE_CD, DATA_SOURCE_NM, ROW_NB) VALUES ('OWNER', 'F1', 'Owner', 'TEXT', 'CONTACT_NM', 'LOSS', 0)");
            DataManager data = new DataManager(_db);
            // The franchise "1001" matches the loss row's FRANID; the trailing arguments are
            // passed as the screens pass them.
            SmartFormModel model = new SmartFormModel(new Loss("L-1", _db), data, "1001", true, "PA01");
            // Single throws unless Forms lists exactly one form, so this also checks that the
            // active LOSS form F1 is offered.
            model.CurrentForm = model.Forms.Single();
            model.ResetCurrentRecord();

            // FormProviders fills a field that has no value from the loss's column.
            IDataItem owner = model.CurrentForm.DataItems.Single();
            Assert.Null(owner.ObjectValue);
            // The column list is the field's attribute code followed by the two encryption
            // columns. The first row's CONTACT_NM must be the name inserted for L-1 above.
            Assert.Equal("Ann Lee", data.WorkAuthorizationUtils.SmartFormTemplateWithReplaceValue("L-1", owner.DataField.DataSourceName,
                owner.DataField.AttributeCode + ",ISDATAENCRYPTED,ENCRYPTIONLEVEL ").Rows[0]["CONTACT_NM"]);
        }

        [Fact]
        public void ARequiredFieldLeftEmptyIsReportedBlank()
        {
            _db.ExecuteNonQuery("INSERT INTO LOSS (GUID_TX, FRANID) VALUES ('L-1', '1001')");
            _db.ExecuteNonQuery("INSERT INTO SMART_FORM (FORM_ID, FORM_NM, FORM_TYPE, ACTIVE) VALUES ('F1', 'Site survey', 'LOSS', 1)");
            _db.ExecuteNonQuery("INSERT INTO SMART_FIELD (FIELD_ID, FORM_ID, CAPTION, FIELD_TYPE, IS_REQUIRED, ROW_NB) VALUES ('NOTE', 'F1', 'Note', 'TEXT', 1, 0)");
            SmartFormModel model = new SmartFormModel(new Loss("L-1", _db), new DataManager(_db), "1001", true, "PA01");
            model.CurrentForm = model.Forms.Single();
            model.ResetCurrentRecord();

            // The indexer is given the property name "Value". The NOTE field is required and got
            // no value, so the indexer returns the blank-field message instead of an empty string.
            IDataErrorInfo note = (IDataErrorInfo)model.CurrentForm.DataItems.Single();
            Assert.Equal("Required Field Left Blank", note["Value"]);
        }
    }
}
