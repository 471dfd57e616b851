/*
 * Keeps pairs of values sorted by an index key, in two forms: one where First and Second have
 * different types and one where both share a type. Add builds the Pair and stores it under the
 * index. ToTriplet and ToTriplets copy entries into Triplet objects that carry the key as First.
 */
using System;
using System.Collections.Generic;




namespace Valnonex.CUSTUtility.Core
{
	public class SortedPairList<TIndex, TFirst, TSecond> :SortedList<TIndex, Pair<TFirst, TSecond>>
	{
		public SortedPairList()
			:base()
		{}

		public SortedPairList(IComparer<TIndex> comparer)
			: base(comparer)
		{}


		public Pair<TFirst, TSecond> Add(TIndex index, TFirst first, TSecond second)
		{
			var pair = new Pair<TFirst, TSecond>(first, second);
			// Storing through the indexer replaces the pair at an existing index, where
			// SortedList.Add would throw, so the last Add for a key wins.
			this[index] = pair;
			return pair;
		}

		public Triplet<TIndex, TFirst, TSecond> ToTriplet(TIndex index)
		{
			Pair<TFirst, TSecond> pair;
			if (TryGetValue(index, out pair))
				return new Triplet<TIndex, TFirst, TSecond>(index, pair.First, pair.Second);

			// A missing index yields null, not an exception.
			return null;
		}

		public TripletList<TIndex, TFirst, TSecond> ToTriplets()
		{
			var tripletList = new TripletList<TIndex, TFirst, TSecond>();

			// Enumeration follows the comparer's sort order, so the resulting list is ordered by
			// index.
			foreach (var kvp in this)
				tripletList.Add(kvp.Key, kvp.Value.First, kvp.Value.Second);

			return tripletList;
		}

		/// <summary>
		/// Marked as an error, so any call fails to compile; ToTriplet does the same work.
		/// </summary>
		[Obsolete("Please use ToTriplet().", true)]
		public Triplet<TIndex, TFirst, TSecond> GetTriplet(TIndex index)
		{
			Pair<TFirst, TSecond> pair;
			if (TryGetValue(index, out pair))
				return new Triplet<TIndex, TFirst, TSecond>(index, pair.First, pair.Second);

			return null;
		}
	}


	public class SortedPairList<TIndex, TFirstAndSecond> : SortedList<TIndex, Pair<TFirstAndSecond>>
	{
		public SortedPairList()
		{}

		public SortedPairList(IComparer<TIndex> comparer)
			: base(comparer)
		{}


		public Pair<TFirstAndSecond> Add(TIndex index, TFirstAndSecond first, TFirstAndSecond second)
		{
			var pair = new Pair<TFirstAndSecond>(first, second);
			this[index] = pair;
			return pair;
		}

		public Triplet<TIndex, TFirstAndSecond, TFirstAndSecond> ToTriplet(TIndex index)
		{
			Pair<TFirstAndSecond> pair;
			if (TryGetValue(index, out pair))
				return new Triplet<TIndex, TFirstAndSecond, TFirstAndSecond>(index, pair.First, pair.Second);

			return null;
		}

		public TripletList<TIndex, TFirstAndSecond, TFirstAndSecond> ToTriplets()
		{
			var tripletList = new TripletList<TIndex, TFirstAndSecond, TFirstAndSecond>();

			foreach (var kvp in this)
				tripletList.Add(kvp.Key, kvp.Value.First, kvp.Value.Second);

			return tripletList;
		}
	}
}
