/*
 * Event payload with no data of its own beyond the base EventArgs.
 */
using System;

namespace PADViewModel
{
    public class FloorPlannerEventArgs : EventArgs { }
}
