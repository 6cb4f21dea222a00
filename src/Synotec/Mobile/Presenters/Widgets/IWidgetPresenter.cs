/*
 * A widget presenter's two calls: Initialise and Release.
 */
namespace Synotec.Mobile.Presenters.Widgets
{
    public interface IWidgetPresenter
    {
        void Initialise();

        void Release();
    }
}
