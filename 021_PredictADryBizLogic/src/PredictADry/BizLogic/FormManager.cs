using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using ZenveTo.DataLayer;
using ZenveTo.DynamicForms;

namespace PredictADry.BizLogic
{
    /// <summary>
    /// The smart forms: the forms of a franchise by type, their fields and expressions, and the records saved for a
    /// parent (a loss, a line item, ...) with a value per field.
    /// </summary>
    public class FormManager
    {
        public FormManager(DataManager bridge)
        {
            Bridge = bridge;
        }

        public DataManager Bridge { get; private set; }

        private GenericDataFactory DBFactory
        {
            get { return Bridge.DBFactory; }
        }

        #region Forms
        /// <summary>
        /// The active forms of the type for the franchise (those of every franchise included).
        /// </summary>
        public List<Form> GetForms(string franId, string formType)
        {
            IDbCommand command = DBFactory.GetCommand("SELECT * FROM SMART_FORM WHERE IsNull(ACTIVE, 1) = 1 AND FORM_TYPE = @FormType " +
                "AND (IsNull(FRANID, '') = '' OR FRANID = @FranId) ORDER BY FORM_NM");
            DBFactory.AddParameter(command, "@FormType", DbType.String, formType);
            DBFactory.AddParameter(command, "@FranId", DbType.String, franId ?? string.Empty);
            return DBFactory.ExecuteTable(command).Rows.Cast<DataRow>().Select(row => new Form(row)).ToList();
        }

        /// <summary>
        /// The fields of the form by row, each with its options.
        /// </summary>
        public List<Field> GetFields(string formId)
        {
            IDbCommand command = DBFactory.GetCommand("SELECT * FROM SMART_FIELD WHERE FORM_ID = @FormId AND IsNull(ACTIVE, 1) = 1 ORDER BY ROW_NB");
            DBFactory.AddParameter(command, "@FormId", DbType.String, formId);
            DataRow[] rows = DBFactory.ExecuteTable(command).Rows.Cast<DataRow>().ToArray();
            List<Field> all = rows.Select(row => new Field(row, DBFactory)).ToList();
            Dictionary<string, string> parents = rows.ToDictionary(row => row["FIELD_ID"].ToString(), row => row["PARENT_FIELD_ID"].ToString());
            foreach (Field option in all.Where(f => parents[f.Id].Length > 0))
                all.First(f => f.Id == parents[option.Id]).Options.Add(option);
            return all.Where(f => parents[f.Id].Length == 0).ToList();
        }

        /// <summary>
        /// The expressions that the field's value sets off.
        /// </summary>
        public List<FieldExpression> GetAssociatedFields(string fieldId, GenericDataFactory dbFactory)
        {
            return GetAssociatedFields(fieldId, string.Empty, dbFactory);
        }

        /// <summary>
        /// The expressions that the field's value sets off on the loss: those of every franchise and those of the
        /// loss's franchise.
        /// </summary>
        public List<FieldExpression> GetAssociatedFields(string fieldId, string lossId, GenericDataFactory dbFactory)
        {
            IDbCommand command = dbFactory.GetCommand("SELECT * FROM SMART_FIELD_EXPRESSION WHERE SOURCE_FIELD_ID = @FieldId " +
                "AND (IsNull(FRANID, '') = '' OR FRANID IN (SELECT FRANID FROM LOSS WHERE GUID_TX = @LossId))");
            dbFactory.AddParameter(command, "@FieldId", DbType.String, fieldId);
            dbFactory.AddParameter(command, "@LossId", DbType.String, lossId ?? string.Empty);
            return dbFactory.ExecuteTable(command).Rows.Cast<DataRow>().Select(row => new FieldExpression(row)).ToList();
        }
        #endregion

        #region Records
        /// <summary>
        /// The records of the form saved for the parent (RECORD_ID, CREATION_DT), oldest first.
        /// </summary>
        public DataTable GetRecords(string formId, string parentId)
        {
            IDbCommand command = DBFactory.GetCommand("SELECT RECORD_ID, CREATION_DT FROM SMART_RECORD WHERE FORM_ID = @FormId AND PARENT_ID = @ParentId ORDER BY CREATION_DT");
            DBFactory.AddParameter(command, "@FormId", DbType.String, formId);
            DBFactory.AddParameter(command, "@ParentId", DbType.String, parentId ?? string.Empty);
            return DBFactory.ExecuteTable(command);
        }

        /// <summary>
        /// The saved values of the record by field id.
        /// </summary>
        public Dictionary<string, string> GetRecordValues(string recordId)
        {
            IDbCommand command = DBFactory.GetCommand("SELECT FIELD_ID, FIELD_VALUE FROM SMART_FIELD_VALUE WHERE RECORD_ID = @RecordId");
            DBFactory.AddParameter(command, "@RecordId", DbType.String, recordId ?? string.Empty);
            return DBFactory.ExecuteTable(command).Rows.Cast<DataRow>().ToDictionary(row => row["FIELD_ID"].ToString(), row => row["FIELD_VALUE"].ToString());
        }

        /// <summary>
        /// Saves the values of a record of the form (a new record when recordId is empty) for the parent. Nothing is
        /// saved when a value breaks its field's rules: TextMessage then names the fields and why. ReturnValue is the
        /// record's id.
        /// </summary>
        /// <param name="values">the values by field id; fields that are hidden are left out</param>
        public ReturnMessage<string> SaveRecord(string formId, string recordId, string parentId, string parentName, IDictionary<string, string> values)
        {
            ReturnMessage<string> result = new ReturnMessage<string>();
            try
            {
                List<string> errors = GetFields(formId).Where(f => values.ContainsKey(f.Id))
                    .Select(f => new { f.Caption, Error = f.Validate(values[f.Id]) }).Where(e => e.Error != null)
                    .Select(e => e.Caption + ": " + e.Error).ToList();
                if (errors.Count > 0)
                {
                    result.TextMessage = string.Join(Environment.NewLine, errors);
                    return result;
                }
                IDbCommand command;
                if (string.IsNullOrEmpty(recordId))
                {
                    recordId = Guid.NewGuid().ToString();
                    command = DBFactory.GetCommand("INSERT INTO SMART_RECORD (RECORD_ID, FORM_ID, PARENT_ID, PARENT_NM, CREATION_DT) VALUES (@RecordId, @FormId, @ParentId, @ParentName, @Now)");
                    DBFactory.AddParameter(command, "@RecordId", DbType.String, recordId);
                    DBFactory.AddParameter(command, "@FormId", DbType.String, formId);
                    DBFactory.AddParameter(command, "@ParentId", DbType.String, parentId ?? string.Empty);
                    DBFactory.AddParameter(command, "@ParentName", DbType.String, parentName ?? string.Empty);
                    DBFactory.AddParameter(command, "@Now", DbType.DateTime, DateTime.Now);
                    DBFactory.ExecuteNonQuery(command);
                }
                foreach (KeyValuePair<string, string> value in values)
                {
                    command = DBFactory.GetCommand("DELETE FROM SMART_FIELD_VALUE WHERE RECORD_ID = @RecordId AND FIELD_ID = @FieldId");
                    DBFactory.AddParameter(command, "@RecordId", DbType.String, recordId);
                    DBFactory.AddParameter(command, "@FieldId", DbType.String, value.Key);
                    DBFactory.ExecuteNonQuery(command);
                    command = DBFactory.GetCommand("INSERT INTO SMART_FIELD_VALUE (RECORD_ID, FIELD_ID, FIELD_VALUE) VALUES (@RecordId, @FieldId, @Value)");
                    DBFactory.AddParameter(command, "@RecordId", DbType.String, recordId);
                    DBFactory.AddParameter(command, "@FieldId", DbType.String, value.Key);
                    DBFactory.AddParameter(command, "@Value", DbType.String, (object)value.Value ?? DBNull.Value);
                    DBFactory.ExecuteNonQuery(command);
                }
                result.Status = true;
                result.ReturnValue = recordId;
            }
            catch (Exception ex)
            {
                ex.LogThis();
                result.TextMessage = result.ExceptionMessage = ex.Message;
            }
            return result;
        }

        public void DeleteRecord(string recordId)
        {
            foreach (string sql in new[] { "DELETE FROM SMART_FIELD_VALUE WHERE RECORD_ID = @RecordId", "DELETE FROM SMART_RECORD WHERE RECORD_ID = @RecordId" })
            {
                IDbCommand command = DBFactory.GetCommand(sql);
                DBFactory.AddParameter(command, "@RecordId", DbType.String, recordId);
                DBFactory.ExecuteNonQuery(command);
            }
        }
        #endregion
    }
}
