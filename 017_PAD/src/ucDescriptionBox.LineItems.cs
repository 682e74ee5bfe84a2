namespace PAD
{
    public partial class ucDescriptionBox
    {
        /// <summary>
        /// The text of the box, as the line-item screen reads and clears a new item's notes.
        /// </summary>
        public string Text
        {
            get { return GetText(); }
            set { SetText(value); }
        }
    }
}
