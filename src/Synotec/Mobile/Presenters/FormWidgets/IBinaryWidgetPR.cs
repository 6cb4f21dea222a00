namespace Synotec.Mobile.Presenters.FormWidgets
{
    /// <summary>
    /// Extends IGetsExternalData, so implementers also expose IsWaitingForData.
    /// </summary>
    public interface IBinaryWidgetPR : IGetsExternalData
    {
        FormPR Parent { get; }

        string GetTitle();

        void SetBinaryData(string result);
    }
}
