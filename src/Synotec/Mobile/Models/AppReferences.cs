namespace Synotec.Mobile.Models
{
    public static class AppReferences
    {
        /// <summary>
        /// Marks the line of a form's XML that names (in quotes, before the marker) the instance
        /// whose answers are remembered.
        /// </summary>
        public const string RememberedInstanceXmlPathPrefix = "RememberedInstanceXmlPath";
    }
}
