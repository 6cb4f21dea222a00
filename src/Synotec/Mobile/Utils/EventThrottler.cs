using System;
using System.Threading;
using System.Windows.Threading;

namespace Synotec.Mobile.Utils
{
    public class EventThrottler
    {
        private static bool _disableThrottling;
        
        public static bool DisableThrottling
        {
            get
            {
                return _disableThrottling;
            }
            set
            {
                _disableThrottling = value;
            }
        }

        private long lastEventTime = 0;

        private readonly int timeoutMs = 500;
        private readonly Action<object> action;
        private readonly DispatcherPriority? priority;
        private int pending = 0;

        /// <summary>
        /// Invoke runs action at most once per timeoutMs.
        /// </summary>
        public EventThrottler(int timeoutMs = 500, Action<object> action = null)
        {
            this.timeoutMs = timeoutMs;
            this.action = action;
        }

        /// <summary>
        /// Invoke gathers the calls made before the dispatcher reaches priority into one run.
        /// </summary>
        public EventThrottler(DispatcherPriority priority)
        {
            this.priority = priority;
        }

        public void Invoke(object parameter = null)
        {
            if (priority == null)
            {
                if (TryEnter(timeoutMs))
                    action?.Invoke(parameter);
                return;
            }

            // Only the first call of a burst queues a run; the others find it pending.
            if (Interlocked.Exchange(ref pending, 1) == 1)
                return;

            Dispatcher.CurrentDispatcher.BeginInvoke(priority.Value, new Action(() =>
            {
                Interlocked.Exchange(ref pending, 0);
                action?.Invoke(parameter);
            }));
        }

        /// <summary>
        /// Runs throttledAction unless another ran less than intervalMs ago.
        /// </summary>
        public void Throttle(int intervalMs, Action throttledAction)
        {
            if (TryEnter(intervalMs))
                throttledAction();
        }

        /// <summary>
        /// Returns true at most once per interval for each instance, and the first call always
        /// passes. CompareExchange lets only one of two racing callers win.
        /// </summary>
        public bool TryEnter(int intervalMs = 500)
        {
            // DisableThrottling is static, so it switches throttling off for every instance.
            if (_disableThrottling == true)
                return true;

            var snapshot = Interlocked.Read(ref lastEventTime);
            var now = DateTime.Now;
            // Ticks are 100 ns, so 500 ms × 10,000 gives 5,000,000 ticks.
            if (now.Ticks - snapshot >= (intervalMs * 1000 * 10))
            {
                if (Interlocked.CompareExchange(ref lastEventTime, now.Ticks, snapshot) == snapshot)
                {
                    return true;
                }
            }

            return false;
        }
    }
}
