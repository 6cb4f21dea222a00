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
            return default(string);
        }
    }
}
