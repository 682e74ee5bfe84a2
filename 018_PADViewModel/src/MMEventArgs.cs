/*
 * Event payload holding a floor object; its subclass adds a tab index and an equipment model.
 */
using ZenveTo.FloorPlanner.ObjectClasses;
using System;

namespace PADViewModel
{
    public class MMEventArgs : EventArgs
    {
        public FloorObject FloorObject { get; set; }
    }
    public class EQEventArgs : MMEventArgs
    {
        public int TabIndex { get; set; }
        public EquipmentsModel Model { get; set; }
    }
}
