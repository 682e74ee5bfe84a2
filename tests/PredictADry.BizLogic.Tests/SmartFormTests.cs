/*
 * Tests the smart forms of a loss. The constructor seeds one loss of franchise 1001, two active
 * LOSS forms, the fields of F1 and three field expressions. The first test reads the form and its
 * fields through FormManager, then checks that SaveRecord refuses invalid values without writing
 * anything. It then saves, updates, reads back and deletes a record. The second test checks which
 * expressions apply to a field and loss, and how each one is evaluated.
 */
using System.Collections.Generic;
using System.Linq;
using Xunit;
using ZenveTo.DataLayer;
using ZenveTo.DynamicForms;
using ZenveTo.Tests.Shared;

namespace PredictADry.BizLogic.Tests
{
    /// <summary>
    /// A smart form of a loss, filled, validated, saved and read back on a fresh stand-in database.
    /// </summary>
    public class SmartFormTests
    {
        private readonly GenericDataFactory _db = StandInDatabase.Create();
        private readonly DataManager _data;

        public SmartFormTests()
        {
            _data = new DataManager(_db);
            // The loss ties L-1 to franchise 1001, which the loss-taking GetAssociatedFields
            // overload filters by.
            _db.ExecuteNonQuery("INSERT INTO LOSS (GUID_TX, FRANID) VALUES ('L-1', '1001')");
            _db.ExecuteNonQuery("INSERT INTO SMART_FORM (FORM_ID, FORM_NM, FORM_DESC, FORM_TYPE, ACTIVE) VALUES ('F1', 'Site survey', 'Survey the site', 'LOSS', 1)");
            // F2 belongs to franchise 2002 and must not be offered to 1001, while F1, which has no
            // FRANID, must be.
            _db.ExecuteNonQuery("INSERT INTO SMART_FORM (FORM_ID, FORM_NM, FORM_TYPE, FRANID, ACTIVE) VALUES ('F2', 'Other franchise', 'LOSS', '2002', 1)");
            // PETS is required, and its options are the rows whose PARENT_FIELD_ID is PETS. Both
            // options and top-level fields follow ROW_NB, giving PETS, COUNT, SEEN and then
            // PETS_Y, PETS_N.
            _db.ExecuteNonQuery("INSERT INTO SMART_FIELD (FIELD_ID, FORM_ID, CAPTION, FIELD_TYPE, IS_REQUIRED, ROW_NB) VALUES ('PETS', 'F1', 'Pets on site', 'RADIO', 1, 0)");
            _db.ExecuteNonQuery("INSERT INTO SMART_FIELD (FIELD_ID, FORM_ID, PARENT_FIELD_ID, CAPTION, FIELD_TYPE, ROW_NB) VALUES ('PETS_Y', 'F1', 'PETS', 'Yes', 'CHECKBOX', 0)");
            _db.ExecuteNonQuery("INSERT INTO SMART_FIELD (FIELD_ID, FORM_ID, PARENT_FIELD_ID, CAPTION, FIELD_TYPE, ROW_NB) VALUES ('PETS_N', 'F1', 'PETS', 'No', 'CHECKBOX', 1)");
            // Only digits pass the pattern, and VALIDATION_MSG becomes the error text.
            _db.ExecuteNonQuery("INSERT INTO SMART_FIELD (FIELD_ID, FORM_ID, CAPTION, FIELD_TYPE, VALIDATION_EXP, VALIDATION_MSG, ROW_NB) VALUES ('COUNT', 'F1', 'How many', 'NUMERIC', '^[0-9]+$', 'Enter a whole number.', 1)");
            _db.ExecuteNonQuery("INSERT INTO SMART_FIELD (FIELD_ID, FORM_ID, CAPTION, FIELD_TYPE, TEXT_TYPE, ROW_NB) VALUES ('SEEN', 'F1', 'Seen on', 'TEXT', 'DATE', 2)");
            // E1 shows COUNT when PETS equals PETS_Y.
            _db.ExecuteNonQuery("INSERT INTO SMART_FIELD_EXPRESSION (EXPRESSION_ID, SOURCE_FIELD_ID, FIELD_ID, EXPRESSION_TYPE, OPERATOR_CD, EXPRESSION_VALUE) VALUES ('E1', 'PETS', 'COUNT', 'Visibility', '=', 'PETS_Y')");
            // E2 (franchise 1001) fires at COUNT >= 3, and E3 (franchise 2002) must be filtered
            // out for L-1.
            _db.ExecuteNonQuery("INSERT INTO SMART_FIELD_EXPRESSION (EXPRESSION_ID, SOURCE_FIELD_ID, FIELD_ID, EXPRESSION_TYPE, OPERATOR_CD, EXPRESSION_VALUE, EXPRESSION_MSG, FRANID) VALUES ('E2', 'COUNT', '', 'Popup', '>=', '3', 'Plan for the animals.', '1001')");
            _db.ExecuteNonQuery("INSERT INTO SMART_FIELD_EXPRESSION (EXPRESSION_ID, SOURCE_FIELD_ID, FIELD_ID, EXPRESSION_TYPE, OPERATOR_CD, EXPRESSION_VALUE, EXPRESSION_MSG, FRANID) VALUES ('E3', 'COUNT', '', 'Popup', '>', '0', 'Other franchise.', '2002')");
        }

        [Fact]
        public void ASmartFormIsFilledValidatedSavedAndReadBack()
        {
            FormManager forms = _data.FormManager;
            // Single holds only because F2 is filtered out by franchise.
            Form form = forms.GetForms("1001", "LOSS").Single();
            List<Field> fields = forms.GetFields(form.Id);
            // Options are not top-level fields; they are listed under their parent field.
            Assert.Equal(new[] { "PETS", "COUNT", "SEEN" }, fields.Select(f => f.Id));
            Assert.Equal(new[] { "PETS_Y", "PETS_N" }, fields[0].Options.Select(o => o.Id));
            Assert.Equal("DATE", ((TextField)fields[2].Properties).Type);

            // A required field left blank and a count that is not a number are refused, and nothing is saved.
            ReturnMessage<string> refused = forms.SaveRecord(form.Id, "", "L-1", "Loss", new Dictionary<string, string> { { "PETS", "" }, { "COUNT", "two" } });
            Assert.False(refused.Status);
            // Each error reads as the caption, a colon, then either the fixed blank message or the
            // field's VALIDATION_MSG.
            Assert.Contains("Pets on site: Required Field Left Blank", refused.TextMessage);
            Assert.Contains("How many: Enter a whole number.", refused.TextMessage);
            Assert.Equal(0, forms.GetRecords(form.Id, "L-1").Rows.Count);

            // An empty record id creates a record, and ReturnValue holds its id.
            ReturnMessage<string> saved = forms.SaveRecord(form.Id, "", "L-1", "Loss", new Dictionary<string, string> { { "PETS", "PETS_Y" }, { "COUNT", "4" } });
            Assert.True(saved.Status);
            // The update omits PETS, yet PETS still reads PETS_Y afterwards, so fields left out of
            // the dictionary keep their stored values.
            Assert.True(forms.SaveRecord(form.Id, saved.ReturnValue, "L-1", "Loss", new Dictionary<string, string> { { "COUNT", "5" }, { "SEEN", "12/01/2026 10:00 AM" } }).Status);
            Assert.Equal(saved.ReturnValue, forms.GetRecords(form.Id, "L-1").Rows.Cast<System.Data.DataRow>().Single()["RECORD_ID"]);
            Dictionary<string, string> values = forms.GetRecordValues(saved.ReturnValue);
            Assert.Equal("PETS_Y", values["PETS"]);
            Assert.Equal("5", values["COUNT"]);
            // Loading a single FieldRecord by record and field id gives the same value as the
            // whole-record read.
            Assert.Equal("5", new FieldRecord(saved.ReturnValue, "COUNT", _db).Value);

            forms.DeleteRecord(saved.ReturnValue);
            Assert.Empty(forms.GetRecordValues(saved.ReturnValue));
        }

        [Fact]
        public void TheExpressionsOfAFieldApplyByLossAndCondition()
        {
            // Without a loss, the lookup returns the expressions whose SOURCE_FIELD_ID is PETS,
            // which here is only E1.
            FieldExpression visibility = _data.FormManager.GetAssociatedFields("PETS", _db).Single();
            // "pets_y" meets "= PETS_Y", so the equality check ignores case.
            Assert.True(visibility.IsMet("pets_y"));
            Assert.False(visibility.IsMet("PETS_N"));

            // Only the expressions of every franchise and of the loss's own.
            FieldExpression popup = _data.FormManager.GetAssociatedFields("COUNT", "L-1", _db).Single();
            Assert.Equal("Plan for the animals.", popup.ExpressionMessage);
            // With ">= 3", 3 meets the condition and 2 does not. The non-numeric "many" is simply
            // not met rather than throwing.
            Assert.True(popup.IsMet("3"));
            Assert.False(popup.IsMet("2"));
            Assert.False(popup.IsMet("many"));
        }
    }
}
