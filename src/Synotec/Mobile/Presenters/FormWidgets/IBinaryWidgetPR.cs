using Synotec.Mobile.UI;

namespace Synotec.Mobile.Presenters.FormWidgets
{
    /// <summary>
    /// A widget that gets its file from a source (camera or a folder) and hands it to callback.
    /// </summary>
    public interface IFileSourcePR
    {
        void HandleDataSourceResult(bool camera, SelectionListReturnDelegate callback);
    }

    /// <summary>
    /// Extends IGetsExternalData, so implementers also expose IsWaitingForData.
    /// </summary>
    public interface IBinaryWidgetPR : IGetsExternalData
    {
        FormPR Parent { get; }

        string GetTitle();

        /// <summary>The stored file name, its full path, and where a background fetch or recording writes it.</summary>
        string BinaryData { get; }
        string BinaryPath { get; }
        string BackgroundBinaryPath { get; }

        void SetBinaryData(string result);

        /// <summary>
        /// The bytes of the widget's current file (a sketch is drawn over it); null when it has
        /// none.
        /// </summary>
        byte[] _OriginalData { get; }

        /// <summary>
        /// The image written at path (of type ext, e.g. "png") becomes the answer.
        /// </summary>
        void UpdateImg(string path, string ext);
    }
}
