using System;
using System.Collections.Generic;
using System.Data;
using System.Text.RegularExpressions;
using ZenveTo.DataLayer;

namespace ZenveTo.DynamicForms
{
    /// <summary>
    /// A field of a smart form (SMART_FIELD): its caption, type and rules, where its value comes from when the
    /// program holds it (DataSourceName, AttributeCode), and the options of a radio, list or drop-down field.
    /// </summary>
    public class Field
    {
        public Field(DataRow row, GenericDataFactory dbFactory)
        {
            DBFactory = dbFactory;
            Id = row["FIELD_ID"].ToString();
            FormId = row["FORM_ID"].ToString();
            Caption = row["CAPTION"].ToString();
            FieldTypes type;
            FieldType = Enum.TryParse(row["FIELD_TYPE"].ToString(), true, out type) ? type : FieldTypes.TEXT;
            AttributeCode = row["ATTRIBUTE_CD"].ToString();
            DataSourceName = row["DATA_SOURCE_NM"].ToString();
            IsReadOnly = row.IsNull("IS_READONLY") ? (bool?)null : Convert.ToBoolean(row["IS_READONLY"]);
            IsRequired = !row.IsNull("IS_REQUIRED") && Convert.ToBoolean(row["IS_REQUIRED"]);
            ValidationExpression = row["VALIDATION_EXP"].ToString();
            ValidationMessage = row["VALIDATION_MSG"].ToString();
            DefaultValue = row["DEFAULT_VALUE"].ToString();
            Row = row.IsNull("ROW_NB") ? 0 : Convert.ToInt32(row["ROW_NB"]);
            if (FieldType == FieldTypes.TEXT)
                Properties = new TextField { Type = row["TEXT_TYPE"].ToString(), Multiline = !row.IsNull("IS_MULTILINE") && Convert.ToBoolean(row["IS_MULTILINE"]) };
            Options = new List<Field>();
        }

        public GenericDataFactory DBFactory { get; private set; }

        public string Id { get; private set; }

        public string FormId { get; private set; }

        public string Caption { get; private set; }

        public FieldTypes FieldType { get; private set; }

        public string AttributeCode { get; private set; }

        public string DataSourceName { get; private set; }

        public bool? IsReadOnly { get; private set; }

        public bool IsRequired { get; private set; }

        public string ValidationExpression { get; private set; }

        public string ValidationMessage { get; private set; }

        public string DefaultValue { get; private set; }

        public int Row { get; private set; }

        /// <summary>
        /// The properties of the field's type (TextField for a text field).
        /// </summary>
        public object Properties { get; private set; }

        /// <summary>
        /// The options of a radio, list or drop-down field, each a field whose id is the value it gives.
        /// </summary>
        public List<Field> Options { get; private set; }

        /// <summary>
        /// Why the value breaks the field's rules (required, its validation expression); null when it keeps them.
        /// </summary>
        public string Validate(string value)
        {
            if (string.IsNullOrEmpty(value))
                return IsRequired ? "Required Field Left Blank" : null;
            if (!string.IsNullOrEmpty(ValidationExpression) && !Regex.IsMatch(value, ValidationExpression))
                return string.IsNullOrEmpty(ValidationMessage) ? "The value is not valid." : ValidationMessage;
            return null;
        }
    }
}
