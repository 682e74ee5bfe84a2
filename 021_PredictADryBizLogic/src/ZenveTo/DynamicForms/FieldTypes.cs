namespace ZenveTo.DynamicForms
{
    /// <summary>
    /// The kinds of smart-form fields (SMART_FIELD.FIELD_TYPE), which choose the data item and control of a field.
    /// </summary>
    public enum FieldTypes
    {
        TEXT,
        NUMERIC,
        DATE,
        CHECKBOX,
        RADIO,
        VERTICALLIST,
        DROPDOWNLIST
    }
}
