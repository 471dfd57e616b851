/*
 * Specializes the two-typed pair for items that share one type, so the pair can be walked in
 * First-then-Second order, copied into an array or list, built implicitly from a single value, an
 * array or a list, and tested for whether its own two items match.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;


namespace Valnonex.CUSTUtility.Core
{

    [Serializable]
    public class Pair<T> : Pair<T, T>, IEnumerable<T>, IEnumerable
    {
        #region Constructors

        public Pair(T first, T second) : base(first, second) { }

        #endregion


        
        #region Methods

        public virtual T[] ToArray() { return new T[2] { First, Second }; }

        public virtual List<T> ToList() { return new List<T> { First, Second }; }

        /// <summary>
        /// Each call builds a fresh two-item list and returns that list's enumerator, so
        /// enumeration always yields First and then Second.
        /// </summary>
        public IEnumerator<T> GetEnumerator() { return ToList().GetEnumerator(); }

        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }

        #endregion


        #region Static methods

        /// <summary>
        /// A lone value fills both slots; for example, 5 becomes the pair (5, 5).
        /// </summary>
        public static implicit operator Pair<T>(T value) { return new Pair<T>(value, value); }

        public new static Pair<T> Make(T first, T second) { return new Pair<T>(first, second); }

        /// <summary>
        /// Only the first two items are read, so {1, 2, 3} gives (1, 2); a null or one-item array
        /// throws instead.
        /// </summary>
        public static implicit operator Pair<T>(T[] values)
        {
            if ((values == null) || (values.Length < 2)) { throw new InvalidDataException("Pair<T> cannot be assigned from an array with fewer than two items."); }

            return new Pair<T>(values[0], values[1]);
        }

        public static implicit operator Pair<T>(List<T> values)
        {
            if ((values == null) || (values.Count < 2)) { throw new InvalidDataException("Pair<T> cannot be assigned from a list with fewer than two items."); }

            return new Pair<T>(values[0], values[1]);
        }

        #endregion


        #region Object methods

        /// <summary>
        /// This compares the pair's two items with each other, not this pair with another pair.
        /// </summary>
        public bool Equal() => EqualityComparer<T>.Default.Equals(First, Second);

        public bool Equal(IEqualityComparer<T> comparer) => comparer.Equals(First, Second);

        #endregion
    }

}
