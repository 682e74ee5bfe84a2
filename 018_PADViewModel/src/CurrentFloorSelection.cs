using ZenveTo.FloorPlanner.ObjectClasses;

namespace PADViewModel
{
    /// <summary>
    /// What was selected on the floor plan when another module is opened from it: the level, the floor object and
    /// the module's tab (Tag).
    /// </summary>
    public class CurrentFloorSelection
    {
        public string LevelId { get; set; }

        public FloorObject CurrentFloorObject { get; set; }

        public object Tag { get; set; }
    }
}
