using System;
using System.Collections.Generic;
using System.IO;

namespace Synotec.Mobile.Utils
{
    public static class StringExtensions
    {
        /// <summary>
        /// Guid.Empty when the text is not a Guid.
        /// </summary>
        public static Guid ToGuid(this string text)
        {
            Guid id;
            return Guid.TryParse(text, out id) ? id : Guid.Empty;
        }

        /// <summary>
        /// The list itself, else the fallback, else an empty list.
        /// </summary>
        public static List<T> Or<T>(this List<T> list, List<T> fallback)
        {
            return list ?? fallback ?? new List<T>();
        }

        /// <summary>
        /// True for no list or a list with no items.
        /// </summary>
        public static bool IsEmpty<T>(this ICollection<T> list)
        {
            return list == null || list.Count == 0;
        }

        /// <summary>
        /// Deletes the folder at this path with everything in it, if it is there.
        /// </summary>
        public static void DeleteDirectory(this string path)
        {
            if (Directory.Exists(path))
                Directory.Delete(path, true);
        }
    }
}
