using System;

namespace Synotec.Common.Utils
{
    /// <summary>
    /// A list of values written in one text, separated by spaces, commas or semicolons.
    /// </summary>
    public static class CatalogueList
    {
        public static string[] Parse(string text)
        {
            return (text ?? "").Split(new[] { ' ', ',', ';' }, StringSplitOptions.RemoveEmptyEntries);
        }
    }
}
