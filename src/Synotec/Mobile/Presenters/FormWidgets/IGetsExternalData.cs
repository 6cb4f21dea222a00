/*
 * IBinaryWidgetPR extends this; a settable flag says data is awaited.
 */
namespace Synotec.Mobile.Presenters.FormWidgets
{
    public interface IGetsExternalData
    {
        bool IsWaitingForData { get; set; }
    }
}
