namespace Synotec.Mobile.UI
{
    public enum PageDirection
    {
        None,
        Left,
        Right
    }

    public enum VFontStyle
    {
        Normal,
        Bold,
        Italic
    }

    public enum VInputFormat
    {
        None,
        EmailAddress,
        LocalPhone,
        InternationalPhone,
        WebAddress,
        Custom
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
        Fade
    }
}
