namespace Synotec.Resources
{
    /// <summary>
    /// The screens' fixed texts (filter choices, titles, messages), in English.
    /// </summary>
    public static class Strings
    {
        public static string Select => "Select";
        public static string Yesterday => "Yesterday";
        public static string Today => "Today";
        public static string Tomorrow => "Tomorrow";
        public static string Display_Image => "Image";
        public static string WebDisplay_Loading => "Loading...";
    }
}
