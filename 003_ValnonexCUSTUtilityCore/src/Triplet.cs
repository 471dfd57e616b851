/*
 * Holds three items of one type on top of the three-type base, and can copy them to an array or
 * list, enumerate them in First, Second, Third order, or be built implicitly from one value or an
 * array.
 */
namespace Valnonex.CUSTUtility.Core
{ 
    [System.Serializable]
    public class Triplet<T> : Triplet<T, T, T>, System.Collections.Generic.IEnumerable<T>
    {
        public Triplet(T first, T second, T third) : base(first, second, third) { }

        public T[] ToArray()
        {
            return new T[] { First, Second, Third };
        }

        public System.Collections.Generic.List<T> ToList()
        {
            return new System.Collections.Generic.List<T>() { First, Second, Third };
        }
        
        public System.Collections.Generic.IEnumerator<T> GetEnumerator()
        {
            // Each call enumerates a new list copy, so later changes to the triplet do not affect
            // an enumeration already in progress.
            return (System.Collections.Generic.IEnumerator<T>)this.ToList().GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }

        public static implicit operator Triplet<T>(T value)
        {
            // The single value fills all three slots, so 5 becomes (5, 5, 5).
            return new Triplet<T>(value, value, value);
        }

        public static implicit operator Triplet<T>(T[] values)
        {
            // Null or shorter arrays throw, and items past the third are ignored, so {1, 2, 3, 4}
            // becomes (1, 2, 3).
            if (values == null || values.Length < 3)
                throw new System.IO.InvalidDataException("Pair<T> cannot be assigned from an array with fewer than three items.");

            return new Triplet<T>(values[0], values[1], values[2]);
        }
    }
}
