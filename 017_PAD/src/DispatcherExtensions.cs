using System;
using System.Windows.Threading;

namespace PAD
{
    /// <summary>
    /// Runs work of a background thread on the thread of a screen.
    /// </summary>
    public static class DispatcherExtensions
    {
        /// <summary>
        /// Runs the action at once on the screen's thread, else queues it there.
        /// </summary>
        public static void Dispatch(this DispatcherObject target, Action action)
        {
            if (target.Dispatcher.CheckAccess())
                action();
            else
                target.Dispatcher.BeginInvoke(action);
        }
    }
}
