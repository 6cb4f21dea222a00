using System;
using System.Linq;
using Synotec.Mobile.Main;

namespace Synotec.Mobile.UI
{
    /// <summary>
    /// How a widget updates around a slow action: PreExecute runs a UI update now, and
    /// WaitNThenUpdate runs one once the action has made n changes of the widget's state values
    /// (or, without keys, after n UI turns), or another when the wait times out.
    /// </summary>
    public class UpdatePolicy
    {
        /// <summary>
        /// A wait is pending.
        /// </summary>
        public bool LeftWaiting { get; set; }

        public void PreExecute(Action<object> update)
        {
            update(null);
        }

        public void WaitNThenUpdate(int n, double timeoutSeconds, string[] keys, Action<object> done, Action<object> failed)
        {
            var count = 0;
            var finished = false;
            Action<string> heard = null;
            Action<Action<object>, object> finish = (update, parameter) =>
            {
                lock (this)
                {
                    if (finished)
                        return;
                    finished = true;
                }
                FormData.SharedFormData.Changed -= heard;
                LeftWaiting = false;
                VForm.InvokeAfterDelay(0, () => update(parameter));
            };
            heard = key =>
            {
                if (keys.Contains(key) && ++count >= n)
                    finish(done, key);
            };
            FormData.SharedFormData.Changed += heard;
            VForm.InvokeAfterDelay((int)(timeoutSeconds * 1000), () => finish(failed, null));
        }

        public void WaitNThenUpdate(int n, Action<object> done, Action<object> failed)
        {
            VForm.InvokeAfterDelay(0, () =>
            {
                if (n > 1)
                    WaitNThenUpdate(n - 1, done, failed);
                else
                {
                    LeftWaiting = false;
                    done(null);
                }
            });
        }
    }
}
