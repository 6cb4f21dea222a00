namespace Synotec.Mobile.UI
{
    /// <summary>
    /// The text style of a label or button: a title shows bold.
    /// </summary>
    public enum TextType
    {
        Body,
        Title,
        IconChild
    }
}
