/*
 * Carries the module name, parent id and item id of a chosen alert to whoever handles the
 * alert-selection event.
 */
using System;

namespace PAD.Loss
{
    public class AlertEventArgs : EventArgs
    {
        public string ModuleName { get; set; }
        public string ParentId { get; set; }
        public string ItemId { get; set; }

        public AlertEventArgs(string moduleName, string parentid, string itemid)
        {
            ModuleName = moduleName;
            ParentId = parentid;
            ItemId = itemid;
        }
    }
}
