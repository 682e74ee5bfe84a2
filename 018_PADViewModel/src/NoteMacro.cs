namespace PADViewModel
{
    /// <summary>
    /// A note macro of the franchise (table NOTE_MACRO): its name and the text it puts in a note.
    /// </summary>
    public class NoteMacro
    {
        public string NoteName { get; set; }
        public string NoteDescription { get; set; }

        public override string ToString()
        {
            return NoteName;
        }
    }
}
