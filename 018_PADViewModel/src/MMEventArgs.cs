using System;

namespace PADViewModel
{
    /// <summary>
    /// The notice that the user asked a quick-entry screen's moisture map for the moisture-mapping step
    /// (the CurrentMoistureMappingInvoker of its model).
    /// </summary>
    public class MMEventArgs : EventArgs { }
}
