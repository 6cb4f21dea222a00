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

        /// <summary>
        /// The app's services as presenters reach them through their context; each is the one
        /// AppConfig holds.
        /// </summary>
        NavigationBase Navigation { get; }

        LoggerBase Logger { get; }

        GeoBase Geolocation { get; }

        GeoBase Geocoder { get; }
    }
}
