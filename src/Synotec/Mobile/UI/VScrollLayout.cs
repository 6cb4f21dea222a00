namespace Synotec.Mobile.UI
{
    /// <summary>
    /// A layout whose children scroll when they do not fit.
    /// </summary>
    public class VScrollLayout : VLayout
    {
    }
}
