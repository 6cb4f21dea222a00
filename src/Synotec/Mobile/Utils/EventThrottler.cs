using System;
using System.Threading;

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
