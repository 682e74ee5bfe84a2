namespace PADViewModel.Documents
{
    /// <summary>
    /// A document of the library: its name and its file on this machine.
    /// </summary>
    public class DocumentItem : PropertyBase
    {
        public string DocumentId { get; set; }

        public string DocumentName { get; set; }

        public string DocumentPath { get; set; }
    }
}
