namespace PAD
{
    public partial class ucDescriptionBox
    {
        /// <summary>
        /// Puts the caret in the box, as the notes screen does when a note is opened for editing.
        /// </summary>
        public void SetFocus()
        {
            txtDescription.Focus();
        }

        /// <summary>
        /// The hint shown over the box (its tooltip); none when empty.
        /// </summary>
        public string Message
        {
            get { return txtDescription.ToolTip as string; }
            set { txtDescription.ToolTip = string.IsNullOrEmpty(value) ? null : value; }
        }
    }
}
