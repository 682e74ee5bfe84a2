using System;
using System.Collections.Generic;
using System.Data;
using PredictADry.BizLogic;

namespace PADViewModel
{
    /// <summary>
    /// The note macros that a note of the given kind (e.g. LOSS_ALERTNOTE) is offered: those of the franchise that
    /// the master service sent (table NOTE_MACRO).
    /// </summary>
    public class NotesModel
    {
        #region Fields
        private readonly string _franId;
        private readonly DataManager _manager;
        private List<NoteMacro> _macros;
        #endregion

        /// <param name="noteType">The kind of note; the table keeps no kind, so every kind is offered the same macros.</param>
        public NotesModel(string noteType, string franId, DataManager manager)
        {
            _franId = franId;
            _manager = manager;
        }

        #region Properties
        /// <summary>
        /// The franchise's note macros by name.
        /// </summary>
        public IEnumerable<NoteMacro> Macros
        {
            get { return _macros ?? (_macros = LoadMacros()); }
        }
        #endregion

        private List<NoteMacro> LoadMacros()
        {
            List<NoteMacro> macros = new List<NoteMacro>();
            try
            {
                IDbCommand command = _manager.DBFactory.GetCommand("SELECT MACRO_NM, MACRO_TX FROM NOTE_MACRO WHERE FRANID = @FranId ORDER BY MACRO_NM");
                _manager.DBFactory.AddParameter(command, "@FranId", DbType.String, _franId ?? string.Empty);
                foreach (DataRow row in _manager.DBFactory.ExecuteTable(command).Rows)
                    macros.Add(new NoteMacro { NoteName = row["MACRO_NM"].ToString(), NoteDescription = row["MACRO_TX"].ToString() });
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
            return macros;
        }
    }
}
