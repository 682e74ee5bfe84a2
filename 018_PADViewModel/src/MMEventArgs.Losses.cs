using System;
using ZenveTo.FloorPlanner.ObjectClasses;

namespace PADViewModel
{
    /// <summary>
    /// The floor object (a room) whose moisture mapping is asked for.
    /// </summary>
    public class MMEventArgs : EventArgs
    {
        public FloorObject FloorObject { get; set; }
    }
}
