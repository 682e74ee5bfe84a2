/*
 * Delays a task-returning action by a fixed duration and restarts the wait on every new call, so
 * only the last action passed within a quiet period runs, and it runs through the given
 * dispatcher. For example, with 300 ms, calls at 0 ms and 200 ms run only the second action, at
 * about 500 ms.
 */
using System;
using System.Threading.Tasks;
using System.Timers;
using System.Windows.Threading;
using Timer = System.Timers.Timer;

namespace PAD.SSO
{
    internal class Debouncer : IDisposable
    {
        private TimeSpan _duration;
        private Timer _timer;
        private Dispatcher _dispatcher;
        private Func<Task> _action;

        public Debouncer(TimeSpan duration, Dispatcher dispatcher)
        {
            _duration = duration;
            _dispatcher = dispatcher;
        }

        public void Run(Func<Task> action)
        {
            if (_timer != null)
            {
                _timer.Stop(); // This will cancel any timer that is ticking down to the previous action
                _timer.Dispose(); // Always dispose timer objects
            }

            _action = action;
            _timer = new Timer(_duration.TotalMilliseconds);
            // One-shot timer, so each Run fires its action at most once instead of repeating every
            // interval.
            _timer.AutoReset = false;
            _timer.Elapsed += _timer_Elapsed;
            _timer.Start();
        }

        private async void _timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            await _dispatcher.Invoke(_action);
        }

        public void Dispose()
        {
            if (_timer != null)
            {
                if (_timer.Enabled) _timer.Stop();
                _timer.Dispose();
            }
        }
    }
}
