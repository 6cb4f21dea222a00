/*
 * A page presenter that also reports start-screen and title-logo flags and can reload.
 */
namespace Synotec.Mobile.Presenters
{
    public interface IScreenPresenter : IPagePresenter
    {
        bool IsStartScreen { get; }

        bool TitleLogoEnabled { get; }

        bool Reload(bool callerIsBackground, bool force);
    }
}
