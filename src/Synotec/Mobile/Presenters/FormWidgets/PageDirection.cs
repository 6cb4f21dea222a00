namespace Synotec.Mobile.Presenters.FormWidgets
{
    /// <summary>
    /// Same members and order as PageDirection in Synotec.Mobile.UI; an int cast maps between
    /// them.
    /// </summary>
    public enum PageDirection
    {
        None,
        Left,
        Right
    }
}
