namespace ZenveTo.FloorPlanner.ObjectClasses
{
    /// <summary>
    /// Kinds of change recorded for undo.
    /// </summary>
    public enum UnDoTypes
    {
        CREATION,
        NEW_WALL,
        MOVING,
        SPLIT,
        POSITIONCHANGED,
        Edit,
        Deleted
    }

    /// <summary>
    /// Entries of the moisture menu of a floor object: moisture mapping or wall breakdown.
    /// </summary>
    public enum MoistureMenuType
    {
        MM,
        WB
    }

    /// <summary>
    /// Handler of the floor-planner events that carry a floor object.
    /// </summary>
    public delegate void FloorPlannerHandler(object sender, FloorPlannerEventArgs<FloorObject> e);
}
