using System.Collections.Generic;

namespace Valnonex.CUSTUtility.Core
{
    /// <summary>
    /// Compares values in descending order.
    /// </summary>
    /// <typeparam name="T">The type of the compared values.</typeparam>
    public class DescComparer<T> : IComparer<T>
    {
        /// <summary>
        /// Compares two values in reverse of their default order.
        /// </summary>
        public int Compare(T x, T y)
        {
            // Swapping the arguments reverses the default order, so for integers Compare(1, 2)
            // returns a positive value and 2 sorts before 1; null handling follows the default
            // comparer with the order reversed.
            return Comparer<T>.Default.Compare(y, x);
        }
    }
}
