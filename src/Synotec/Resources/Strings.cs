namespace Synotec.Resources
{
    /// <summary>
    /// The screens' fixed texts (filter choices, titles, messages), in English.
    /// </summary>
    public static class Strings
    {
        public static string Select => "Select";
        public static string True => "True";
        public static string False => "False";
        public static string Yesterday => "Yesterday";
        public static string Today => "Today";
        public static string Tomorrow => "Tomorrow";
        public static string LastWeek => "Last week";
        public static string ThisWeek => "This week";
        public static string NextWeek => "Next week";
        public static string LastMonth => "Last month";
        public static string ThisMonth => "This month";
        public static string NextMonth => "Next month";
        public static string Display_Image => "Image";
        public static string WebDisplay_Loading => "Loading...";
    }
}
