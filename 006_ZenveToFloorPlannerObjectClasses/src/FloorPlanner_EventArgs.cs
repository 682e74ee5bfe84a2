/*
 * Generic cancelable event arguments that carry one floor object, fixed at construction, plus a
 * settable Tag; a derived type also records a MoistureMenuType.
 */
using System;

namespace ZenveTo.FloorPlanner.ObjectClasses
{
    public class FloorPlannerEventArgs<T> :System.ComponentModel.CancelEventArgs
    {
        private T _floorObject;
        public FloorPlannerEventArgs(T obj)
        {
            _floorObject = obj;
        }
        /// <summary>
        /// Read-only: returns whatever the constructor received, including null.
        /// </summary>
        public T AddedObject
        {
            get
            {
                return _floorObject;
            }
        }


        public Object Tag { get; set; }
    }

    public class MoistureMenuEventArgs<T> : FloorPlannerEventArgs<T>
    {
        public MoistureMenuEventArgs(T obj, MoistureMenuType menuType)
            : base(obj)
        {
            // MenuType stays settable after construction.
            MenuType = menuType;
        }

        public MoistureMenuType MenuType { get; set; }
    }
}
