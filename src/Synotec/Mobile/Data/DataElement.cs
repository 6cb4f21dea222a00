namespace Synotec.Mobile.Data
{
    /// <summary>
    /// A data item a widget can belong to: its values by key set the widget's state properties.
    /// </summary>
    public interface DataElement
    {
        string GetValue(string key);
    }
}
