namespace Synotec.Common.ServiceModel.Forms
{
    /// <summary>
    /// The category of a stored file.
    /// </summary>
    public enum FileTypes
    {
        Hosted
    }
}
