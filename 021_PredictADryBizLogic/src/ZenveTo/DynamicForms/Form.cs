using System.Data;

namespace ZenveTo.DynamicForms
{
    /// <summary>
    /// A smart form (SMART_FORM): its name, the instruction shown above it and its type (the parent its records
    /// belong to: LOSS, LINEITEM, ...).
    /// </summary>
    public class Form
    {
        public Form(DataRow row)
        {
            Id = row["FORM_ID"].ToString();
            Name = row["FORM_NM"].ToString();
            Description = row["FORM_DESC"].ToString();
            FormType = row["FORM_TYPE"].ToString();
        }

        public string Id { get; private set; }

        public string Name { get; private set; }

        public string Description { get; private set; }

        public string FormType { get; private set; }
    }
}
