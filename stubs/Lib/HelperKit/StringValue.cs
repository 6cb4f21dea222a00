// Stand-in for HelperKit (not served by any registry here): the string helper the program calls. Not HelperKit's own code.
using System;

namespace HelperKit
{
    public static class StringValue
    {
        /// <summary>True when both strings hold the same text ignoring case (two nulls are the same; null and text are not).</summary>
        public static bool SameText(string a, string b)
        {
            return string.Equals(a, b, StringComparison.OrdinalIgnoreCase);
        }
    }
}
