/*
 * Page base that exposes its presenter as IScreenPresenter; the cast throws when the presenter
 * does not implement that interface.
 */
using Synotec.Mobile.Presenters;
using Synotec.Win.UI.Converters;
using System.Runtime.InteropServices.ComTypes;
using System.Windows;
using System.Windows.Controls;

namespace Synotec.Win.Pages
{
    public class ScreenPageBase: ShelledPageBase
    {
        protected IScreenPresenter ScreenPresenter => (IScreenPresenter)Presenter;
    }
}
