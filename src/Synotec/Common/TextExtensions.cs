using System;

namespace Synotec.Common
{
    public static class TextExtensions
    {
        public const string DblQuote = "\"";

        public static string[] ToLines(this string text)
        {
            return text.Split(new[] { "\r\n", "\n", "\r" }, StringSplitOptions.None);
        }

        /// <summary>
        /// The first length characters (all of them when the text is shorter).
        /// </summary>
        public static string Left(this string text, int length)
        {
            return text.Length <= length ? text : text.Substring(0, length);
        }

        /// <summary>
        /// The text between the first start and the next end after it; null when either is missing.
        /// </summary>
        public static string SubstringBetween(this string text, string start, string end)
        {
            var from = text.IndexOf(start, StringComparison.Ordinal);
            if (from < 0)
                return null;
            from += start.Length;
            var to = text.IndexOf(end, from, StringComparison.Ordinal);
            return to < 0 ? null : text.Substring(from, to - from);
        }
    }
}
