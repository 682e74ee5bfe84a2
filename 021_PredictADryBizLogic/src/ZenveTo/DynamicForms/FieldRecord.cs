using System.Data;
using ZenveTo.DataLayer;

namespace ZenveTo.DynamicForms
{
    /// <summary>
    /// The saved value of a field in a record of a smart form (SMART_FIELD_VALUE).
    /// </summary>
    public class FieldRecord
    {
        public FieldRecord(string recordId, string fieldId, GenericDataFactory dbFactory)
        {
            RecordId = recordId;
            FieldId = fieldId;
            IDbCommand command = dbFactory.GetCommand("SELECT FIELD_VALUE FROM SMART_FIELD_VALUE WHERE RECORD_ID = @RecordId AND FIELD_ID = @FieldId");
            dbFactory.AddParameter(command, "@RecordId", DbType.String, recordId ?? string.Empty);
            dbFactory.AddParameter(command, "@FieldId", DbType.String, fieldId ?? string.Empty);
            object value = dbFactory.ExecuteScalar(command);
            Value = value == null || value == System.DBNull.Value ? null : value.ToString();
        }

        public string RecordId { get; private set; }

        public string FieldId { get; private set; }

        /// <summary>
        /// The saved value; null when the record has none for the field.
        /// </summary>
        public string Value { get; private set; }
    }
}
