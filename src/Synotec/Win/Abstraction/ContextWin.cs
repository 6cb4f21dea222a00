/*
 * Gives desktop code its context: UI work is queued on the WPF dispatcher passed in, and
 * navigation, logging and location are read from AppConfig on each access.
 */
using System;
using Synotec.Mobile.Abstraction;

namespace Synotec.Win.Abstraction
{
    public class ContextWin : IContext, IDisposable
    {
        System.Windows.Threading.Dispatcher _dispatcher;

        public ContextWin(System.Windows.Threading.Dispatcher dispatcher)
        {
            _dispatcher = dispatcher;
        }

        public object Context
        {
            get { return null; }
        }

        public NavigationBase Navigation => Mobile.AppConfig.Navigation;

        public LoggerBase Logger => Mobile.AppConfig.Logger;

        public GeoBase Geolocation => Mobile.AppConfig.Geo;

        public GeoBase Geocoder => Mobile.AppConfig.Geo;

        public void QueueOnUiThread(Action action)
        {
            // BeginInvoke returns at once; the action runs later on the dispatcher's thread.
            _dispatcher.BeginInvoke(action);
        }

        public void Dispose()
        {
            //Do nothing.
        }
    }
}
