using System;
using System.Data;
using System.Globalization;

namespace ZenveTo.DynamicForms
{
    /// <summary>
    /// What a field's value sets off (SMART_FIELD_EXPRESSION): when the value meets the condition (an operator and a
    /// value), the field FieldId is shown (Type Visibility) or the message is shown (Type Popup).
    /// </summary>
    public class FieldExpression
    {
        public FieldExpression(DataRow row)
        {
            Id = row["EXPRESSION_ID"].ToString();
            SourceFieldId = row["SOURCE_FIELD_ID"].ToString();
            FieldId = row["FIELD_ID"].ToString();
            Type = row["EXPRESSION_TYPE"].ToString();
            Operator = row["OPERATOR_CD"].ToString();
            Value = row["EXPRESSION_VALUE"].ToString();
            ExpressionMessage = row["EXPRESSION_MSG"].ToString();
        }

        public string Id { get; private set; }

        /// <summary>
        /// The field whose value is tested.
        /// </summary>
        public string SourceFieldId { get; private set; }

        /// <summary>
        /// The field that the expression shows or hides.
        /// </summary>
        public string FieldId { get; private set; }

        public string Type { get; private set; }

        public string Operator { get; private set; }

        public string Value { get; private set; }

        public string ExpressionMessage { get; set; }

        /// <summary>
        /// True when the value meets the condition: = and &lt;&gt; compare text (case aside), &lt;, &lt;=, &gt;, &gt;=
        /// compare numbers; an empty operator is met by any value that is not empty.
        /// </summary>
        public bool IsMet(string value)
        {
            value = value ?? string.Empty;
            switch (Operator.Trim())
            {
                case "":
                    return value.Length > 0;
                case "=":
                    return string.Equals(value, Value, StringComparison.OrdinalIgnoreCase);
                case "<>":
                    return !string.Equals(value, Value, StringComparison.OrdinalIgnoreCase);
            }
            double actual, expected;
            if (!double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out actual)
                || !double.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out expected))
                return false;
            switch (Operator.Trim())
            {
                case "<": return actual < expected;
                case "<=": return actual <= expected;
                case ">": return actual > expected;
                case ">=": return actual >= expected;
                default: return false;
            }
        }
    }
}
