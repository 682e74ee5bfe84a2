using System.Collections.Generic;

namespace ZenveTo.FloorPlanner.ObjectClasses
{
    /// <summary>
    /// Handler of the floor-planner events that carry several floor objects (such as deleting
    /// all the objects of a floor).
    /// </summary>
    public delegate void FloorPlannersHandler(object sender, FloorPlannerEventArgs<List<FloorObject>> e);
}
