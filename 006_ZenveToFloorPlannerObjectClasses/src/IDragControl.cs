using System.Collections.Generic;

namespace ZenveTo.FloorPlanner.ObjectClasses
{
    /// <summary>
    /// A handle on the floor-planner surface that moves or resizes the points of a floor object
    /// (implemented by <see cref="Drag"/>; the host control owns one of each kind).
    /// </summary>
    public interface IDragControl
    {
        int Left { get; set; }
        int Top { get; set; }
        int Width { get; set; }
        int Height { get; set; }
        bool Visible { get; set; }

        /// <summary>The points that the handle moves.</summary>
        List<BFPoint> Points { get; set; }

        /// <summary>The floor object that the handle currently edits.</summary>
        FloorObject ParentControl { get; set; }
    }
}
