namespace TorriTia.Core.Model.Logic
{
    /// <summary>
    /// A screen action a choice can stand for (its icon on the option button).
    /// </summary>
    public enum Element
    {
        Save,
        Back
    }

    /// <summary>
    /// The state an element's icon shows.
    /// </summary>
    public enum ElementState
    {
        Loaded,
        Disabled
    }
}
