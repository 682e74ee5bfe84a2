/*
 * Checks that a notes model built for franchise 1001 offers only that franchise's note macro, with
 * the macro's name and text mapped to NoteName and NoteDescription.
 */
using System.Linq;
using PredictADry.BizLogic;
using Xunit;
using ZenveTo.DataLayer;
using ZenveTo.Tests.Shared;

namespace PADViewModel.Tests
{
    /// <summary>
    /// The note macros that a reading's note is offered, on a fresh stand-in database.
    /// </summary>
    public class NotesModelTests
    {
        private readonly GenericDataFactory _db = StandInDatabase.Create();

        [Fact]
        public void ANoteIsOfferedTheMacrosOfItsFranchise()
        {
            _db.ExecuteNonQuery("INSERT INTO NOTE_MACRO (MACRO_ID, MACRO_NM, MACRO_TX, FRANID) VALUES ('N-1', 'Arrival', 'Arrived on site.', '1001')");
            _db.ExecuteNonQuery("INSERT INTO NOTE_MACRO (MACRO_ID, MACRO_NM, MACRO_TX, FRANID) VALUES ('N-2', 'Departure', 'Left the site.', '2002')");

            // Single fails unless the 2002 macro is left out.
            NoteMacro macro = new NotesModel("LOSS_ALERTNOTE", "1001", new DataManager(_db)).Macros.Single();

            Assert.Equal("Arrival", macro.NoteName);
            Assert.Equal("Arrived on site.", macro.NoteDescription);
        }
    }
}
