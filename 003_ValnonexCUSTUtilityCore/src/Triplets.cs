/*
 * Extends a Pair with a third value and adds lists and string-typed shortcuts built on it. Triplet
 * compares all three parts by value, gives null-safe operators, and can join its parts with a
 * separator when formatting. TripletList keeps triplets in insertion order and can project each
 * position into its own list.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

using static Valnonex.CUSTUtility.Core.Extensions;



namespace Valnonex.CUSTUtility.Core
{
	[Serializable]
	public class Triplet<TFirst, TSecond, TThird> : Pair<TFirst, TSecond>
	{

		private TThird _third;
		/// <summary>
		/// Third and FurtherValue read and write the same field, so a change through either shows
		/// in both.
		/// </summary>
		public TThird Third { get { return _third; } set { _third = value; } }

		/// <summary>
		/// <see cref="Third"/>
		/// </summary>
		public TThird FurtherValue { get { return _third; } set { _third = value; } }


		#region Construktor
		public Triplet(TFirst first, TSecond second, TThird third)
			: base(first, second)
		{
			_third = third;
		}

		public Triplet(Pair<TFirst, TSecond> pair, TThird third)
			: base(pair.First, pair.Second)
		{
			_third = third;
		}
		#endregion


		#region Überladungen
		public override bool Equals(object obj)
		{
			// The as cast makes any non-triplet compare unequal, including a plain Pair with equal
			// First and Second.
			Triplet<TFirst, TSecond, TThird> item = obj as Triplet<TFirst, TSecond, TThird>;
			if (Object.Equals(item, null))
				return false;

			// Each part counts as equal when both sides are null, or when the left value's Equals
			// accepts the right one.
			return ((Object.Equals(First, null) && Object.Equals(item.First, null))
				|| (!Object.Equals(First, null) && First.Equals(item.First)))
			    &&
				((Object.Equals(Second, null) && Object.Equals(item.Second, null))
				|| (!Object.Equals(Second, null) && Second.Equals(item.Second)))
				&&
				((Object.Equals(Third, null) && Object.Equals(item.Third, null))
				|| (!Object.Equals(Third, null) && Third.Equals(item.Third)));
		}


		public override int GetHashCode()
		{
			// Only First and Second feed the hash, with 1 standing in for null. Triplets that are
			// equal under Equals still agree, since Equals also compares those two parts. Example:
			// First and Second both null gives 1 ^ 1 = 0.
			return (!Object.Equals(First, null) ? First.GetHashCode() : 1) ^ (!Object.Equals(Second, null) ? Second.GetHashCode() : 1);
		}
		#endregion


		public override string ToString()
		{
			// Uses the current culture, unlike the separator overloads, which default to the
			// invariant culture.
			return String.Format("{0}, {1}, {2}", First, Second, Third);
		}

		public override string ToString(string separator, string format = null, IFormatProvider provider = null)
		{
			// Argument 0 is the separator and arguments 1 to 3 are the parts. With separator ";"
			// and format "N2" the string becomes "{1:N2}{0}{2:N2}{0}{3:N2}", so 1.5, 2 and 3 print
			// as "1.50;2.00;3.00" under the invariant culture. A blank or whitespace format leaves
			// the parts unformatted.
			var format_ = String.IsNullOrWhiteSpace(format) ? "{1}" : "{1:" + format + "}";
			format_ += "{0}" + (String.IsNullOrWhiteSpace(format) ? "{2}" : "{2:" + format + "}");
			format_ += "{0}" + (String.IsNullOrWhiteSpace(format) ? "{3}" : "{3:" + format + "}");

			return String.Format(provider ?? CultureInfo.InvariantCulture, format_, separator, First, Second, Third);
		}

		public String ToString(string separator, string firstFormat = null, string secondFormat = null, string thirdFormat = null, IFormatProvider provider = null)
		{
			// Same scheme as above, but each part takes its own format, and a blank one leaves
			// only that part unformatted.
			var format_ = String.IsNullOrWhiteSpace(firstFormat) ? "{1}" : "{1:" + firstFormat + "}";
			format_ += "{0}" + (String.IsNullOrWhiteSpace(secondFormat) ? "{2}" : "{2:" + secondFormat + "}");
			format_ += "{0}" + (String.IsNullOrWhiteSpace(thirdFormat) ? "{3}" : "{3:" + thirdFormat + "}");

			return String.Format(provider ?? CultureInfo.InvariantCulture, format_, separator, First, Second, Third);
		}


		#region Vergleichsoperatoren
		/// <summary>
		/// Gleichheit
		/// </summary>
		/// <param name="p">the p.</param>
		/// <param name="q">the q.</param>
		public static bool operator ==(Triplet<TFirst, TSecond, TThird> p, Triplet<TFirst, TSecond, TThird> q)
		{
			// Two nulls are equal and a single null is unequal; Equals runs only after these
			// checks, so a null left side never throws.
			if (Object.Equals(p, null) && Object.Equals(q, null))
				return true;

			if (Object.Equals(p, null) || Object.Equals(q, null))
				return false;

			return p.Equals(q);
		}

		/// <summary>
		/// Ungleichheit
		/// </summary>
		/// <param name="p">the p.</param>
		/// <param name="q">the q.</param>
		public static bool operator !=(Triplet<TFirst, TSecond, TThird> p, Triplet<TFirst, TSecond, TThird> q)
		{
			if (Object.Equals(p, null) && Object.Equals(q, null))
				return false;

			if (Object.Equals(p, null) || Object.Equals(q, null))
				return true;

			return !p.Equals(q);
		}
		#endregion
	}




	[Serializable]
	public class TripletList<TFirst, TSecond, TThird> : List<Triplet<TFirst, TSecond, TThird>>
	{
		public Triplet<TFirst, TSecond, TThird> Add(TFirst first, TSecond second, TThird third)
		{
			var p = new Triplet<TFirst, TSecond, TThird>(first, second, third);
			base.Add(p);
			return p;
		}


		public TripletList()
			: base()
		{}
		public TripletList(IEnumerable<Triplet<TFirst, TSecond, TThird>> data)
			: base()
		{
			// AddRange throws ArgumentNullException when data is null.
			AddRange(data);
		}


		public List<TFirst> Keys
		{
			// Each read builds a new list in list order and keeps duplicates; adding to or
			// removing from it does not change this list.
			get { return this.Select(a => a.First).ToList(); }
		}

		public List<TSecond> Values
		{
			get { return this.Select(a => a.Second).ToList(); }
		}

		public List<TThird> OtherValues
		{
			get { return this.Select(a => a.Third).ToList(); }
		}
	}



	[Serializable]
	public class TripletList<T> : TripletList<T, T, T>
	{
		public TripletList() : base() { }
	}





	[Serializable]
	public class StringPair : Pair<String, String>
	{
		public StringPair(String first, String second = null)
			: base(first, second)
		{}


		public StringTriplet ToTriplet(String third = null)
		{
			// The new triplet takes this pair's First and Second; third defaults to null.
			return new StringTriplet(First, Second, third);
		}
	}



	[Serializable]
	public class StringTriplet : Triplet<String, String, String>
	{
		public StringTriplet(String first, String second = null, String third = null)
			: base(first, second, third)
		{}
	}


	public class StringTripletList : List<StringTriplet>
	{
		public StringTriplet Add(String first, String second = null, String third = null)
		{
			var item = new StringTriplet(first, second, third);
			base.Add(item);
			return item;
		}
	}
}
