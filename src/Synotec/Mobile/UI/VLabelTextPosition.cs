namespace Synotec.Mobile.UI
{
    /// <summary>
    /// Where a button's text stands against its icon.
    /// </summary>
    public enum VLabelTextPosition
    {
        Left,
        Right,
        Top,
        Bottom
    }
}
