using System;
using ZenveTo.FloorPlanner.ObjectClasses;

namespace PADViewModel
{
    /// <summary>
    /// The floor object (a moisture area, a room) an event of the floor plan or the moisture map is about.
    /// </summary>
    public class FloorObjectEventArgs : EventArgs
    {
        public FloorObject FloorObject { get; set; }
    }
}
