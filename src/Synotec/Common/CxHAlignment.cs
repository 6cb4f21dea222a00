namespace Synotec.Common
{
    /// <summary>
    /// Horizontal placement of a widget's label or button.
    /// </summary>
    public enum CxHAlignment
    {
        Left,
        Middle,
        Right
    }
}
