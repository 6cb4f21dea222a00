namespace Synotec.Mobile.UI
{
    /// <summary>
    /// The result a barcode scan hands back: a cancelled scan hands back no code.
    /// </summary>
    public static class VBarCodeButtonBase
    {
        public const string NO_RESULT_OPERATION_CANCELED = null;
    }

    /// <summary>
    /// The pointer shown over a control.
    /// </summary>
    public enum VCursorType
    {
        None,
        Hand
    }
}
