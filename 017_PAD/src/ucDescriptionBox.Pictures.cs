namespace PAD
{
    public partial class ucDescriptionBox
    {
        /// <summary>
        /// Empties the box, as the picture screen does when another place's pictures are shown.
        /// </summary>
        public void ClearText()
        {
            txtDescription.Clear();
        }
    }
}
