using System;
using ZenveTo.FloorPlanner.ObjectClasses;

namespace PADViewModel
{
    /// <summary>
    /// The floor object a moisture-map or floor-plan screen was opened for (WindowFactory keeps the last one).
    /// </summary>
    public class MMEventArgs : EventArgs
    {
        public FloorObject FloorObject { get; set; }
    }

    /// <summary>
    /// As MMEventArgs, for the equipment screen, with the tab to show.
    /// </summary>
    public class EQEventArgs : MMEventArgs
    {
        public int TabIndex { get; set; }
    }
}
