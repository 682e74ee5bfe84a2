/*
 * Starts delegates with typed arguments, either on a new dedicated Thread or on the thread pool,
 * carrying the arguments in lambda closures. Static callback events are raised through the
 * OnInvokeCallBack overloads. SetTimeout runs an action once after a delay on the calling thread's
 * Dispatcher by pairing a DispatcherTimer subclass with one shared Tick handler.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using BizLogic = PredictADry.BizLogic;

namespace PAD.DataAccessors
{
    public class RunThread
    {
        /// <summary>
        /// Creates a foreground thread, which keeps the process alive until start returns; the
        /// Thread is returned so callers can Join it. Nothing catches exceptions from start, so one
        /// thrown there is unhandled on that thread and ends the process.
        /// </summary>
        public static Thread Start<T>(ParameterizedThreadStart<T> start, T value)
        {
            // The null check runs on the caller's thread, so a missing delegate fails at once
            // rather than on the new thread.
            if (start == null)
                throw new ArgumentNullException("start");

            Thread thread = new Thread(
                () =>
                {
                    start(value);
                });
            thread.Start();
            return thread;
        }

        public static Thread Start<T1, T2>(ParameterizedThreadStart<T1, T2> start, T1 param1, T2 param2)
        {
            if (start == null)
                throw new ArgumentNullException("start");

            Thread thread = new Thread(
                () =>
                {
                    start(param1, param2);
                });
            thread.Start();
            return thread;
        }

        public static Thread Start<T1, T2, T3>(ParameterizedThreadStart<T1, T2, T3> start, T1 param1, T2 param2, T3 param3)
        {
            if (start == null)
                throw new ArgumentNullException("start");

            Thread thread = new Thread(
                () =>
                {
                    start(param1, param2, param3);
                });
            thread.Start();
            return thread;
        }

        public static Thread Start(ThreadStart start)
        {
            if (start == null)
                throw new ArgumentNullException("start");

            Thread thread = new Thread(start);
            thread.Start();
            return thread;
        }

        /// <summary>
        /// Queued work returns no handle. Pool threads are background threads, so the work may be
        /// cut off if the process exits first. Values reach start through the closure, not through
        /// the pool's state object.
        /// </summary>
        public static void StartOnThreadPool<T>(ParameterizedThreadStart<T> start, T value)
        {
            if (start == null)
                throw new ArgumentNullException("start");

            ThreadPool.QueueUserWorkItem(
                obj =>
                {
                    start(value);
                });
        }

        public static void StartOnThreadPool<T1, T2>(ParameterizedThreadStart<T1, T2> start, T1 value1, T2 value2)
        {
            if (start == null)
                throw new ArgumentNullException("start");

            ThreadPool.QueueUserWorkItem(
                obj =>
                {
                    start(value1, value2);
                });
        }

        public static void StartOnThreadPool<T1, T2, T3>(ParameterizedThreadStart<T1, T2, T3> start, T1 value1, T2 value2, T3 value3)
        {
            if (start == null)
                throw new ArgumentNullException("start");

            ThreadPool.QueueUserWorkItem(
                obj =>
                {
                    start(value1, value2, value3);
                });
        }

        public delegate void CallBackDelegate();
        public delegate void CallBackDelegate<T1>(T1 val1);
        public delegate void CallBackDelegate<T1, T2>(T1 val1, T2 val2);

        /// <summary>
        /// Four static events, each raised by the OnInvokeCallBack overload whose parameter types
        /// match; for example, OnInvokeCallBack(string) raises CallBackSubmitted4Arg. Because they
        /// are static, they keep their subscribers referenced until those are removed.
        /// </summary>
        public static event CallBackDelegate<BizLogic.ReturnMessage<bool>> CallBackSubmitted1Arg;
        public static event CallBackDelegate<string> CallBackSubmitted4Arg;
        public static event CallBackDelegate<string, BizLogic.ReturnMessage<string>> CallBackSubmitted2Arg;
        public static event CallBackDelegate<BizLogic.ReturnMessage<bool>, bool> CallBackSubmitted3Arg;
        /// <summary>
        /// Handlers run synchronously on whichever thread calls the raise method. With no
        /// subscribers nothing happens.
        /// </summary>
        public static void OnInvokeCallBack(string val1, BizLogic.ReturnMessage<string> val2)
        {
            if (CallBackSubmitted2Arg != null)
                CallBackSubmitted2Arg(val1, val2);
        }

        public static void OnInvokeCallBack(BizLogic.ReturnMessage<bool> e)
        {
            if (CallBackSubmitted1Arg != null)
                CallBackSubmitted1Arg(e);
        }
        public static void OnInvokeCallBack(BizLogic.ReturnMessage<bool> e, bool check)
        {
            if (CallBackSubmitted3Arg != null)
                CallBackSubmitted3Arg(e, check);
        }
        public static void OnInvokeCallBack(string val)
        {
            if (CallBackSubmitted4Arg != null)
                CallBackSubmitted4Arg(val);
        }

        

        /// <summary>
        /// The timer belongs to the Dispatcher of the calling thread, so this must be called on a
        /// thread that runs a dispatcher, and the action runs there. The interval is in
        /// milliseconds: 1500 gives 1.5 seconds. A started DispatcherTimer stays referenced by its
        /// dispatcher, so the local going out of scope does not stop it.
        /// </summary>
        public static void SetTimeout(int milliseconds, Action func)
        {
            DispatcherTimerContainingAction timer = new DispatcherTimerContainingAction
            {
                Interval = new TimeSpan(0, 0, 0, 0, milliseconds),
                Action = func
            };
            timer.Tick += _onTimeout;
            timer.Start();
        }

        private static void _onTimeout(object sender, EventArgs arg)
        {
            var timer = (DispatcherTimerContainingAction)sender;
            // Stopping before running makes the timeout fire only once. The handler is removed
            // only after the action returns, so if the action throws, the stopped timer keeps the
            // subscription.
            timer.Stop();
            timer.Action();
            timer.Tick -= _onTimeout;
        }
    }

    /// <summary>
    /// Carries the action along with the timer, so one static Tick handler can serve every
    /// SetTimeout call.
    /// </summary>
    public class DispatcherTimerContainingAction : DispatcherTimer
    {
        public Action Action { get; set; }
    }
}
