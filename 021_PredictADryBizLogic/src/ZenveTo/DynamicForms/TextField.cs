namespace ZenveTo.DynamicForms
{
    /// <summary>
    /// The properties of a text field: its text type (DATE for a date typed as text) and whether it has several lines.
    /// </summary>
    public class TextField
    {
        public string Type { get; set; }

        public bool Multiline { get; set; }
    }
}
