using System;

namespace Synotec.Mobile.Abstraction
{
    /// <summary>
    /// Disposable, so the owner of a context releases it with Dispose.
    /// </summary>
    public interface IContext : IDisposable
    {
        object Context { get; }

        void QueueOnUiThread(Action action);
    }
}
