namespace PADViewModel.FloorPlanner
{
    /// <summary>
    /// A wall of a room on the sketch pad, with the note that its description box edits.
    /// </summary>
    public class FloorWall : PropertyBase
    {
        private string _description;

        public string Description
        {
            get { return _description; }
            set { _description = value; OnPropertyChanged("Description"); }
        }
    }
}
