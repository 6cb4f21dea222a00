namespace Synotec.Common.Utils
{
    /// <summary>
    /// A URL with the credentials that were written into it taken out.
    /// </summary>
    public class UrlInfo
    {
    }
}
