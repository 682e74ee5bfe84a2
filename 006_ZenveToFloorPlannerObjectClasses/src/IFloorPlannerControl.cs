namespace ZenveTo.FloorPlanner.ObjectClasses
{
    /// <summary>
    /// The floor-planner host that is told when an object is selected.
    /// </summary>
    public interface IFloorPlannerControl
    {
        int Left { get; set; }
        int Top { get; set; }
        int Width { get; set; }
        int Height { get; set; }
        void OnSelected(FloorObject obj);
    }
}
