namespace WPFWindow
{
    /// <summary>
    /// One line of the instruction list that wndMessageBox shows above its note box: the text
    /// shown, and the value (a field id, rule code or validation type) that it stands for.
    /// </summary>
    public class InstructionObject
    {
        /// <summary>
        /// The text shown in the list.
        /// </summary>
        public string Text { get; set; }

        /// <summary>
        /// What the line stands for, kept for the caller.
        /// </summary>
        public string Value { get; set; }
    }
}
