namespace Synotec.Mobile.Workers
{
    /// <summary>
    /// Same members and order as FormElementBindType in Synotec.Common; these are distinct types,
    /// so conversion needs a cast.
    /// </summary>
    public enum FormElementBindType
    {
        None,
        Upsert,
        Delete
    }
}
