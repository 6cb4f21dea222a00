/*
 * Compares two object arrays element by element, so that both null, the same instance, or
 * equal-length arrays with pairwise equal items count as equal.
 */
namespace TorriTia.Core.Util
{
    using System;

    public class ArrayUtilities
    {
        public static bool ArraysEqual(object[] array1, object[] array2)
        {
            if (array1 == array2)
            {
                return true;
            }
            if (array1 == null || array2 == null || array1.Length != array2.Length)
            {
                return false;
            }
            for (int i = 0; i < array1.Length; i++)
            {
                // object.Equals makes two null items equal and calls the item's own Equals
                // otherwise.
                if (!object.Equals(array1[i], array2[i]))
                {
                    return false;
                }
            }
            return true;
        }
    }
}
