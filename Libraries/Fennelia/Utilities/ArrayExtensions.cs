using System;

namespace Fennelia.Utilities
{
    public static class ArrayExtensions
    {
        /// <summary>
        /// Picks an item with a random generator seeded by seed, so the same seed picks the same
        /// item; false when the array is empty.
        /// </summary>
        public static bool GetRandom<T>(this T[] array, out T item, int seed)
        {
            item = default;
            if (array.Length == 0)
            {
                return false;
            }

            item = array[new Random(seed).Next(array.Length)];
            return true;
        }
    }
}
