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
    }
}
