namespace Synotec.Mobile.UI
{
    public enum PageDirection
    {
        None,
        Left,
        Right
    }

    /// <summary>
    /// Small, Medium and Large are the text styles of the screen designs' font sizes.
    /// </summary>
    public enum VFontStyle
    {
        Normal,
        Bold,
        Italic,
        Small,
        Medium,
        Large
    }

    public enum VInputFormat
    {
        None,
        EmailAddress,
        LocalPhone,
        InternationalPhone,
        WebAddress,
        Custom,
        SSN,
        Currency
    }

    /// <summary>
    /// First three match ScreenDesignSize in order, so an int cast maps them; NavBar has no
    /// counterpart.
    /// </summary>
    public enum VSize
    {
        Medium,
        Small,
        Large,
        NavBar
    }

    public enum VTransitionAnimation
    {
        Left,
        Right,
        Fade,
        None
    }

    /// <summary>
    /// How an element is sized along one axis.
    /// </summary>
    public enum VSizeType
    {
        Fill,
        WrapHorizontal,
        WrapVertical,
        Fixed
    }

    public enum VVerticalAlign
    {
        Stretch,
        Top,
        Center,
        Bottom
    }

    public enum VHorizontalAlign
    {
        Stretch,
        Left,
        Center,
        Right
    }

    public enum VLayoutOrientation
    {
        Vertical,
        Horizontal
    }

    /// <summary>
    /// How an image fits its box.
    /// </summary>
    public enum VFitMode
    {
        Fill,
        Center,
        MaintainAspectRatio
    }
}
