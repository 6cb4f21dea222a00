using System.Runtime.CompilerServices;

namespace TorriTia.Xpath
{
    public static class XPathExceptionExtensions
    {
        /// <summary>
        /// Called with extension syntax, so fieldName.CleanFieldName() compiles even when fieldName
        /// is null. The call dispatches statically.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string CleanFieldName(this string fieldName)
        {
            // A path gives its last name, without positions or quotes: "/data/item[2]/age" gives
            // "age". Null stays null.
            if (fieldName == null)
            {
                return null;
            }
            string name = System.Text.RegularExpressions.Regex.Replace(fieldName, "\\[[^\\]]*\\]", "").Trim().Trim('`', '\'', '"');
            int slash = name.LastIndexOf('/');
            return slash >= 0 ? name.Substring(slash + 1) : name;
        }
    }
}
