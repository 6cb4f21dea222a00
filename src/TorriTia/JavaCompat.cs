using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.Runtime.CompilerServices;

namespace TorriTia
{
    /// <summary>
    /// A class to add faux-Java methods to .NET types
    /// </summary>
    internal static class JavaCompat
    {
        /// <summary>
        /// Gets the specified attribute
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetAttributeValue(this XElement element, XName attributeName)
        {
            // As an extension on XElement, this binds only while XElement itself has no instance
            // member with the same name and parameters. An instance member would always win.
            XAttribute a = element.Attribute(attributeName);
            return a == null ? null : a.Value;
        }

        /// <summary>
        /// Gets the substring from the specified index to the end of the string
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string Substring(string str, int index)
        {
            // This is a plain static method, not an extension, so callers must write
            // JavaCompat.Substring(str, index). It never competes with string.Substring.
            return str.Substring(index);
        }

        /// <summary>
        /// Gets a substring between the specified indexes
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string Substring(string str, int index, int endIndex)
        {
            return str.Substring(index, endIndex - index);
        }

        /// <summary>Puts a key/value pair in the dictionary, or, if an equivalent key already exists in the dictionary, sets its value.</summary>
        /// <param name="d">The dictionary to put the key/value pair in.</param>
        /// <param name="key">The key to add to the dictionary.</param>
        /// <param name="value">The value to add to the dictionary.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static U Put<T, U>(this IDictionary<T, U> d, T key, U value)
        {
            // Declared on IDictionary<T, U>, so it applies to Dictionary<T, U> and to any other
            // implementation.
            U old;
            d.TryGetValue(key, out old);
            d[key] = value;
            return old;
        }

        /// <summary>
        /// Sets an item in the list at the specified index
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static T Set<T>(this IList<T> list, int index, T item)
        {
            // Arrays implement IList<T>, so this extension also reaches T[] values.
            T old = list[index];
            list[index] = item;
            return old;
        }

        /// <summary>
        /// Static and taking a string, so it overloads rather than hides object.GetType(). Calls
        /// must name JavaCompat explicitly.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Type GetType(string className)
        {
            return Type.GetType(className) ?? typeof(JavaCompat).Assembly.GetType(className);
        }
    }
}
