using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Serialization;

namespace Valnonex.CUSTUtility.Core
{
    #region Abstract class ...

    public abstract class Pair
    {
        /// <summary>
        /// Two null pairs are equal and a single null pair is unequal; null string values follow
        /// string.Equals.
        /// </summary>
        public static bool StringEquals(Pair<string, string> a, Pair<string, string> b, StringComparison comp)
        {
            if (a == null && b == null) return true;
            if (a == null || b == null) return false;
            return string.Equals(a.First, b.First, comp) && string.Equals(a.Second, b.Second, comp);
        }

        public static bool StringEquals(Pair<string, string> a, Pair<string, string> b, StringComparison comp1, StringComparison comp2)
        {
            if (a == null && b == null) return true;
            if (a == null || b == null) return false;
            return string.Equals(a.First, b.First, comp1) && string.Equals(a.Second, b.Second, comp2);
        }
    }

    #endregion

    #region Regular pair ...

    /// <summary>
    /// Represents a pair type that implements equality operator where First == First and Second == Second.
    /// </summary>
    /// <typeparam name="TFirst">Type of the First value.</typeparam>
    /// <typeparam name="TSecond">Type of the Second value.</typeparam>
    [Serializable]
    public class Pair<TFirst, TSecond> : Pair
    {
        #region Fields ...

        /// <summary>
        /// private protected lets derived pair types such as GuidPair expose the same storage under
        /// other names.
        /// </summary>
        private protected TFirst _first;
        private protected TSecond _second;

        #endregion

        #region Properties ...

        /// <summary>
        /// Gets or sets the first value in the pair.
        /// </summary>
        /// <value>The first value.</value>
        public TFirst First
        {
            get => _first;
            set => _first = value;
        }

        /// <summary>
        /// Gets or sets the second value in the pair.
        /// </summary>
        /// <value>The second value.</value>
        public TSecond Second
        {
            get => _second;
            set => _second = value;
        }

        /// <summary>
        /// Gets or sets the key (first value in a pair.)
        /// </summary>
        /// <value>The key.</value>
        public TFirst Key
        {
            // Key, Local and This are aliases for First; all of them share one field.
            get => _first;
            set => _first = value;
        }

        /// <summary>
        /// Gets or sets the value (second value in a pair.)
        /// </summary>
        /// <value>The value.</value>
        public TSecond Value
        {
            // Value, Foreign, That and Other are aliases for Second; all of them share one field.
            get => _second;
            set => _second = value;
        }

        /// <summary>
        /// Gets or sets the local object (first value in a pair.)
        /// </summary>
        /// <value>The Id.</value>
        public TFirst Local
        {
            get => _first;
            set => _first = value;
        }

        /// <summary>
        /// Gets or sets the foreign object (Id value in a pair.)
        /// </summary>
        /// <value>The reference Id.</value>
        public TSecond Foreign
        {
            get => _second;
            set => _second = value;
        }


        /// <summary>
        /// Gets or sets this object (first value in a pair.)
        /// </summary>
        /// <value>The Id.</value>
        public TFirst This
        {
            get => _first;
            set => _first = value;
        }

        /// <summary>
        /// Gets or sets that object (Id value in a pair.)
        /// </summary>
        /// <value>The reference Id.</value>
        public TSecond That
        {
            get => _second;
            set => _second = value;
        }

        /// <summary>
        /// Gets or sets the other object (Id value in a pair.)
        /// </summary>
        /// <value>The reference Id.</value>
        public TSecond Other
        {
            get => _second;
            set => _second = value;
        }

        #endregion

        #region Constructor ...

        /// <summary>
        /// Initializes a new instance of the <see cref="Pair{TFirst, TSecond}" /> class where First and Second are hook and hinge of the relationship respectively.
        /// </summary>
        /// <param name="first">The first value of the pair.</param>
        /// <param name="second">The second value of the pair.</param>
        public Pair(TFirst first, TSecond second = default)
        {
            First = first;
            Second = second;
        }

        /// <summary>
        /// Creates the pair specified in the parameters and assigns to the First and Second properties. Works best with var type. 
        /// </summary>
        /// <param name="first">The first value of the pair.</param>
        /// <param name="second">The second value of the pair.</param>
        /// <returns>Pair{TFirst, TSecond}.</returns>
        public static Pair<TFirst, TSecond> Make(TFirst first, TSecond second) => new Pair<TFirst, TSecond>(first, second);

        #endregion

        #region Specialized functionality ...

        /// <summary>
        /// Determines whether the specified object is a pair with equal First and Second values (where null equals null).
        /// </summary>
        /// <param name="obj">The object to compare with this pair.</param>
        /// <returns><c>true</c> if both values of the pairs are equal.</returns>
        public override bool Equals(object obj)
        {
            Pair<TFirst, TSecond> other = obj as Pair<TFirst, TSecond>;
            // The cast to object forces a reference null check instead of calling the overloaded
            // == operator, which would call back into Equals.
            if ((object) other == null) return false;

            // Equals(x, null) is the static object.Equals, so a null member is tested without
            // calling a method on it.
            return (Equals(First, null) ? Equals(other.First, null) : First.Equals(other.First))
                   && (Equals(Second, null) ? Equals(other.Second, null) : Second.Equals(other.Second));
        }

        /// <summary>
        /// Returns the hash code combined from the First and Second values.
        /// </summary>
        /// <returns>System.Int32.</returns>
        public override int GetHashCode() => (!Equals(First, null) ? First.GetHashCode() : 1) ^ (!Equals(Second, null) ? Second.GetHashCode() : 1);

        /// <summary>
        /// Represents this pair of values as two elements of a string.
        /// </summary>
        /// <returns>System.String.</returns>
        public override string ToString() => $"{First}, {Second}";

        /// <summary>
        /// Represents the current pair object as a string using the specified format for both of its values.
        /// </summary>
        /// <param name="separator">The separator string to be put in between the first and second object.</param>
        /// <param name="format">The format with which to represent the data (value) in this pair instance.</param>
        /// <param name="provider">The culture info.</param>
        /// <returns>System.String.</returns>
        public virtual string ToString(string separator, string format = null, IFormatProvider provider = null)
        {
            // Argument 0 is the separator and arguments 1 and 2 are the values, so the template
            // reads First, separator, Second.
            string str = (string.IsNullOrWhiteSpace(format) ? "{1}" : "{1:" + format + "}") + "{0}" + (string.IsNullOrWhiteSpace(format) ? "{2}" : "{2:" + format + "}");
            return string.Format(provider ?? CultureInfo.InvariantCulture, str, separator, First, Second);
        }

        /// <summary>
        /// Represents the current pair object as a string using the specified format for each of its values.
        /// </summary>
        /// <param name="separator">The separator string to be put in between the first and second object.</param>
        /// <param name="firstFormat">The format with which to represent the data (value) for the First element of this pair instance.</param>
        /// <param name="secondFormat">The format with which to represent the data (value) for the Second element of this pair instance.</param>
        /// <param name="provider">The culture info.</param>
        /// <returns>System.String.</returns>
        public string ToString(string separator, string firstFormat = null, string secondFormat = null, IFormatProvider provider = null)
        {
            string str = (string.IsNullOrWhiteSpace(firstFormat) ? "{1}" : "{1:" + firstFormat + "}") + "{0}" + (string.IsNullOrWhiteSpace(secondFormat) ? "{2}" : "{2:" + secondFormat + "}");
            return string.Format(provider ?? CultureInfo.InvariantCulture, str, separator, First, Second);
        }

        #endregion

        #region Operators ...

        /// <summary>
        /// Implements the == operator in which the pairs are considered equal if First == First and Second == Second (where null == null).
        /// </summary>
        /// <param name="p">The first pair operand to the == operator.</param>
        /// <param name="q">The second pair operand to the == operator.</param>
        /// <returns>Result of operator ==.</returns>
        public static bool operator ==(Pair<TFirst, TSecond> p, Pair<TFirst, TSecond> q)
        {
            // The static Equals avoids recursing into this operator when checking for null.
            if (Equals(p, null) && Equals(q, null)) return true;
            if (Equals(p, null) || Equals(q, null)) return false;
            return p.Equals(q);
        }

        /// <summary>
        /// Implements the != operator in which the pairs are considered equal if First == First and Second == Second (where null == null).
        /// </summary>
        /// <param name="p">The first pair operand to the != operator.</param>
        /// <param name="q">The second pair operand to the != operator.</param>
        /// <returns>Result of operator !=.</returns>
        public static bool operator !=(Pair<TFirst, TSecond> p, Pair<TFirst, TSecond> q)
        {
            if (Equals(p, null) && Equals(q, null)) return false;
            if (Equals(p, null) || Equals(q, null)) return true;
            return !p.Equals(q);
        }

        /// <summary>
        /// Converts a .NET KeyValuePair into a pair.
        /// </summary>
        /// <param name="kvp">The .NET collections KeyValuePair object that is used as a parameter.</param>
        /// <returns>Pair{TFirst, TSecond}.</returns>
        public static implicit operator Pair<TFirst, TSecond>(KeyValuePair<TFirst, TSecond> kvp)
        {
            return new Pair<TFirst, TSecond>(kvp.Key, kvp.Value);
        }

        /// <summary>
        /// Converts a .NET Tuple into a pair.
        /// </summary>
        /// <param name="tpl">The .NET Tuple object that is used as a parameter.</param>
        /// <returns>Pair{TFirst, TSecond}.</returns>
        public static implicit operator Pair<TFirst, TSecond>(Tuple<TFirst, TSecond> tpl)
        {
            return new Pair<TFirst, TSecond>(tpl.Item1, tpl.Item2);
        }

        /// <summary>
        /// Converts a pair into a .NET KeyValuePair.
        /// </summary>
        /// <param name="pair">Pair to convert into the KeyValuePair.</param>
        public static implicit operator KeyValuePair<TFirst, TSecond>(Pair<TFirst, TSecond> pair)
        {
            // A null pair throws NullReferenceException here, because the conversion dereferences
            // it.
            return new KeyValuePair<TFirst, TSecond>(pair.First, pair.Second);
        }

        /// <summary>
        /// Converts a pair into a .NET Tuple.
        /// </summary>
        /// <param name="pair">Pair to convert into the Tuple.</param>
        public static implicit operator Tuple<TFirst, TSecond>(Pair<TFirst, TSecond> pair)
        {
            return new Tuple<TFirst, TSecond>(pair.First, pair.Second);
        }

        #endregion
    }

    #endregion

    #region Pair of Guids ...

    /// <summary>
    /// Both values share the type Guid, so TypeId and ObjectId name First and Second.
    /// </summary>
    public class GuidPair : Pair<Guid>
    {
        /// <summary>
        /// Creates a new instance of pair which is initialized to the specified typeId and objectId.
        /// </summary>
        /// <param name="typeId">The typeId reference from the operational system.</param>
        /// <param name="objectId">The objectId reference from the operational system.</param>
        public GuidPair(Guid typeId, Guid objectId) : base(typeId, objectId)
        {
        }

        /// <summary>
        /// Creates a new instance of the reference (connection) between objectId and typeId. There is no copying of the reference.
        /// </summary>
        /// <param name="typeId">The typeId reference from the operational system.</param>
        /// <param name="objectId">The objectId reference from the operational system.</param>
        public GuidPair(string typeId, string objectId) : base(typeId.ToGuid(), objectId.ToGuid())
        {
        }

        /// <summary>
        /// Gets or sets the hook id which is simply the first value in the pair.
        /// </summary>
        /// <value>The hook identifier as GUID.</value>
        public Guid TypeId
        {
            get => _first;
            set => _first = value;
        }

        /// <summary>
        /// Gets or sets the hinge typeId which is simply the second value in the pair.
        /// </summary>
        /// <value>The hinge identifier as GUID.</value>
        public Guid ObjectId
        {
            get => _second;
            set => _second = value;
        }

        public static implicit operator GuidPair(Tuple<Guid, Guid> tpl)
        {
            return new GuidPair(tpl.Item1, tpl.Item2);
        }
    }

    #endregion

    #region Pair list ...

    /// <summary>
    /// Represents a list of pairs.
    /// </summary>
    /// <typeparam name="TFirst">Type of the First value in any pair.</typeparam>
    /// <typeparam name="TSecond">Type of the Second value in any value.</typeparam>
    [Serializable]
    public class PairList<TFirst, TSecond> : List<Pair<TFirst, TSecond>>
    {
        #region Adding, inserting and removing ...

        /// <summary>
        /// Function adds the pair to back of the list.
        /// </summary>
        /// <param name="first">The first value of the pair.</param>
        /// <param name="second">The second value of the pair.</param>
        /// <returns>Pair{TFirst, TSecond}.</returns>
        public virtual Pair<TFirst, TSecond> Add(TFirst first, TSecond second)
        {
            Pair<TFirst, TSecond> pair = new Pair<TFirst, TSecond>(first, second);
            Add(pair);
            return pair;
        }

        /// <summary>
        /// Function adds the multiple pairs to back of the list.
        /// </summary>
        /// <param name="values">Tuples with the pair elements.</param>
        /// <returns>PairList{TFirst, TSecond}.</returns>
        public virtual PairList<TFirst, TSecond> Add(params (TFirst, TSecond)[] values)
        {
            // Only the pairs added in this call are returned; the list itself receives them as
            // well.
            PairList<TFirst, TSecond> newPairs = new PairList<TFirst, TSecond>();
            foreach ((TFirst, TSecond) value in values)
            {
                Pair<TFirst, TSecond> pair = new Pair<TFirst, TSecond>(value.Item1, value.Item2);
                Add(pair);
                newPairs.Add(pair);
            }

            return newPairs;
        }

        /// <summary>
        /// Function inserts the pair at the specified position.
        /// </summary>
        /// <param name="index">The index where the pair gets inserted.</param>
        /// <param name="first">The first object in the pair.</param>
        /// <param name="second">The second object in the pair.</param>
        /// <returns>Pair{TFirst, TSecond}.</returns>
        public virtual Pair<TFirst, TSecond> Insert(int index, TFirst first, TSecond second)
        {
            Pair<TFirst, TSecond> pair = new Pair<TFirst, TSecond>(first, second);
            Insert(index, pair);
            return pair;
        }

        /// <summary>
        /// Function adds the Key-Value pair to back of the list.
        /// </summary>
        /// <param name="kv">The KeyValue pair.</param>
        /// <returns>Pair{TFirst, TSecond}.</returns>
        public Pair<TFirst, TSecond> AddKvp(KeyValuePair<TFirst, TSecond> kv)
        {
            Pair<TFirst, TSecond> pair = new Pair<TFirst, TSecond>(kv.Key, kv.Value);
            Add(pair);
            return pair;
        }

        /// <summary>
        /// Function removes the pair if it exists.
        /// </summary>
        /// <param name="first">The first value of the pair to be removed.</param>
        /// <param name="second">The second value of the pair to be removed.</param>
        public virtual void Remove(TFirst first, TSecond second)
        {
            EqualityComparer<TFirst> comp1 = EqualityComparer<TFirst>.Default;
            EqualityComparer<TSecond> comp2 = EqualityComparer<TSecond>.Default;

            // Only the first matching pair is removed; later duplicates remain. Missing pairs are
            // ignored silently.
            Pair<TFirst, TSecond> found = this.FirstOrDefault((a) => comp1.Equals(a.First, first) && comp2.Equals(a.Second, second));
            if (found != null) Remove(found);
        }

        /// <summary>
        /// Function removes the first Pair with the specified Key.
        /// </summary>
        /// <param name="first">The Key which marks the beginning of the pair to remove.</param>
        public virtual void RemoveByKey(TFirst first)
        {
            EqualityComparer<TFirst> comp1 = EqualityComparer<TFirst>.Default;
            Pair<TFirst, TSecond> found = this.FirstOrDefault((a) => comp1.Equals(a.First, first));
            if (found != null) Remove(found);
        }

        #endregion

        #region Constructors ...

        /// <summary>
        /// Initializes a new instance of the <see cref="PairList{TFirst, TSecond}" /> class.
        /// </summary>
        public PairList()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PairList{TFirst, TSecond}" /> class from the specified pair data.
        /// </summary>
        /// <param name="data">The pair data.</param>
        public PairList(IEnumerable<Pair<TFirst, TSecond>> data)
        {
            AddRange(data);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PairList{TFirst, TSecond}" /> class from any other KeyValue pair data.
        /// </summary>
        /// <param name="data">The .NET KeyValue pair data to be converted into a pair.</param>
        public PairList(IEnumerable<KeyValuePair<TFirst, TSecond>> data)
        {
            foreach (KeyValuePair<TFirst, TSecond> kvp in data) AddKvp(kvp);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PairList{TFirst, TSecond}" /> class from any other generic Dictionary.
        /// </summary>
        /// <param name="data">The .NET Dictionary data to be converted into a pair.</param>
        public PairList(IDictionary<TFirst, TSecond> data)
        {
            foreach (KeyValuePair<TFirst, TSecond> kvp in data) AddKvp(kvp);
        }

        #endregion

        #region Copying ...

        /// <summary>
        /// Creates a new list holding copies of all pairs of this list.
        /// </summary>
        /// <returns>New list with copied pair objects.</returns>
        public PairList<TFirst, TSecond> Copy()
        {
            // The pair objects are new but the values are shared, so reference-type values are not
            // duplicated.
            return new PairList<TFirst, TSecond>(this.Select((p) => new Pair<TFirst, TSecond>(p.First, p.Second)));
        }

        #endregion

        #region Properties ...

        /// <summary>
        /// Gets generic list of First values as a <see cref="System.Collections.Generic.List{T}" />.
        /// </summary>
        /// <returns>Generic list of First values as a <see cref="System.Collections.Generic.List{T}" />.</returns>
        public List<TFirst> Keys => this.Select((a) => a.First).ToList();

        /// <summary>
        /// Gets generic list of Second values as a <see cref="System.Collections.Generic.List{T}" />.
        /// </summary>
        /// <returns>List of Second values as a <see cref="System.Collections.Generic.List{T}" />.</returns>
        public List<TSecond> Values => this.Select((a) => a.Second).ToList();

        #endregion
    }

    /// <summary>
    /// Represents a pair list type that implements Add method through which you can add instances of Pair type with two same generic type of First and Second where First == First and Second == Second.
    /// </summary>
    /// <typeparam name="T">Generic type of Pair values.</typeparam>
    [Serializable]
    public class PairList<T> : PairList<T, T>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PairList{T}" /> class.
        /// </summary>
        public PairList()
        {
        }
    }

    /// <summary>
    /// Represents a pair hashset which can only contain unique pairs of objects.
    /// </summary>
    /// <typeparam name="TFirst">Type of the First value in a pair.</typeparam>
    /// <typeparam name="TSecond">Type of the Second value in a pair.</typeparam>
    public class PairHashSet<TFirst, TSecond> : HashSet<Pair<TFirst, TSecond>>
    {
        #region Adding, inserting and removing ...

        /// <summary>
        /// Function adds the pair to the set.
        /// </summary>
        /// <param name="first">The first value of the pair.</param>
        /// <param name="second">The second value of the pair.</param>
        /// <returns>Pair{TFirst, TSecond}.</returns>
        public virtual Pair<TFirst, TSecond> Add(TFirst first, TSecond second)
        {
            Pair<TFirst, TSecond> pair = new Pair<TFirst, TSecond>(first, second);
            Add(pair);
            return pair;
        }


        #endregion

        #region Constructors ...

        /// <summary>
        /// Initializes a new instance of the <see cref="PairHashSet{TFirst, TSecond}" /> class.
        /// </summary>
        public PairHashSet()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PairHashSet{TFirst, TSecond}" /> class from the specified pair data.
        /// </summary>
        /// <param name="data">The pair data.</param>
        public PairHashSet(IEnumerable<Pair<TFirst, TSecond>> data)
        {
            foreach (Pair<TFirst, TSecond> pair in data) Add(pair);
        }

        #endregion

        #region Properties ...

        /// <summary>
        /// Gets generic list of First values as a <see cref="System.Collections.Generic.List{T}" />.
        /// </summary>
        /// <returns>Generic list of First values as a <see cref="System.Collections.Generic.List{T}" />.</returns>
        public List<TFirst> Keys => this.Select((a) => a.First).ToList();

        /// <summary>
        /// Gets generic list of Second values as a <see cref="System.Collections.Generic.List{T}" />.
        /// </summary>
        /// <returns>List of Second values as a <see cref="System.Collections.Generic.List{T}" />.</returns>
        public List<TSecond> Values => this.Select((a) => a.Second).ToList();

        #endregion

        #region Specialized functionality ...

        /// <summary>
        /// Function determines whether the collection contains pair of elements.
        /// </summary>
        /// <param name="first">The first element of the pair.</param>
        /// <param name="second">The second element of the pair.</param>
        /// <returns><c>true</c> if the hashet contains the pair of elements.</returns>
        public bool Contains(TFirst first, TSecond second)
        {
            // Linear scan using value equality through ==, rather than a hash lookup.
            return this.Any(a => a == new Pair<TFirst, TSecond>(first, second));
        }

        #endregion
    }

    #endregion

    #region Specialized classes ...


    /// <summary>
    /// Represents a pair list of strings.
    /// </summary>
    [Serializable]
    public class StringPairList : PairList<string>
    {
        /// <summary>
        /// When null, comparisons are ordinal and Add does not check for duplicates.
        /// </summary>
        private StringComparison? _stringComparison;

        #region Constructors ...

        /// <summary>
        /// Initializes a new instance of the <see cref="StringPairList"/> class.
        /// </summary>
        public StringPairList()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="StringPairList"/> class with the specified string comparison.
        /// </summary>
        /// <param name="stringComparison">Type of a string comparison.</param>
        public StringPairList(StringComparison stringComparison)
        {
            _stringComparison = stringComparison;
        }

        #endregion

        /// <summary>
        /// Function tells whether the list contains the pair of strings which match the case of the corresponding properties exatcly or the specified <see cref="StringComparison" /> type in the constructor.
        /// </summary>
        /// <param name="first">First string in the pair to match.</param>
        /// <param name="second">Second string in the pair to match.</param>
        /// <returns><c>true</c> if this pair is found in the list.</returns>
        public bool Contains(string first, string second)
        {
            return _stringComparison == null
                ? this.Any((a) => string.Equals(a.First, first) && string.Equals(a.Second, second))
                : this.Any((a) => string.Equals(a.First, first, _stringComparison.Value) && string.Equals(a.Second, second, _stringComparison.Value));
        }

        /// <summary>
        /// Function tells whether the list contains the pair of strings which match the specified case of the corresponding properties using the specified <see cref="StringComparison" />.
        /// </summary>
        /// <param name="first">First string in the pair to match.</param>
        /// <param name="second">Second string in the pair to match.</param>
        /// <param name="stringComparison">Type of a string comparison.</param>
        /// <returns><c>true</c> if this pair is found in the list.</returns>
        public bool Contains(string first, string second, StringComparison stringComparison)
        {
            return this.Any((a) => string.Equals(a.First, first, stringComparison) && string.Equals(a.Second, second, stringComparison));
        }

        /// <summary>
        /// Function adds multiple pairs of strings into the list.
        /// </summary>
        /// <param name="values">Any number of first and second string alternate in a list, for example: ("a", "b", "b", "c"). Adds the first value as a Pair.Item1 and second value as a Pair.Item2 etc.</param>
        /// <returns>PairList{TFirst, TSecond}.</returns>
        public StringPairList Add(params string[] values)
        {
            StringPairList newPairs = new StringPairList();
            // Rounds down to an even count, so a trailing unpaired string is ignored: 5 values
            // give 2 pairs.
            int length = values.Length / 2 * 2;

            if (length > 1)
            {
                for (int i = 0; i < length; i += 2)
                {
                    StringPair p = new StringPair(values[i], values[i + 1]);
                    // Duplicates are filtered out only when a comparison was set in the
                    // constructor; without one every pair is added.
                    Pair<string, string> found = _stringComparison == null ? null : this.FirstOrDefault((a) => string.Equals(a.First, p.First, _stringComparison.Value) && string.Equals(a.Second, p.Second, _stringComparison.Value));
                    if (found == null)
                    {
                        Add(p);
                        newPairs.Add(p);
                    }
                }
            }

            return newPairs;
        }
    }

    #endregion
}
