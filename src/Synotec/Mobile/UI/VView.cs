namespace Synotec.Mobile.UI
{
    /// <summary>
    /// A plain view: a layout with a background and children and nothing else.
    /// </summary>
    public class VView : VLayout
    {
    }
}
