namespace Synotec.Mobile.UI
{
    /// <summary>
    /// A layout that stacks its children one under the other (or side by side when Orientation is
    /// Horizontal).
    /// </summary>
    public class VStackLayout : VLayout
    {
    }
}
