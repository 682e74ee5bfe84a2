/*
 * Event payload carrying the current floor selection and a module name.
 */
using ZenveTo.FloorPlanner.ObjectClasses;
using System;

namespace PADViewModel
{
    public class FloorEventArgs : EventArgs
    {
        public CurrentFloorSelection CurrentFloorData { get; set; }
        public string ModuleName { get; set; }
    }
}
