/*
 * Stores a grid as a list of columns, with x picking the column and y the entry in it. Both
 * indexer accessors run CheckRange first, which rejects negative indices and, when AllowExtension
 * is true, grows the grid in place.
 */
using System;
using System.Collections.Generic;

namespace Valnonex.CUSTUtility.Core
{
	public class MultiList<T> : List<List<T>>
	{
		public int DimX => _dimX;
		public int DimY => _dimY;
		public T DefaultValue { get; set; }
		public bool AllowExtension { get; set; } = true;

		private int _dimX;
		private int _dimY;
		private List<List<T>> _data;

		public MultiList(int dimX, int dimY, bool allowExtension, T defaultValue)
		{
			// The alias points at the list itself, so columns added here and in CheckRange become
			// the outer list's items.
			_data = this;

			_dimX = dimX;
			_dimY = dimY;
			AllowExtension = allowExtension;
			DefaultValue = defaultValue;

			for (int index = 0; index < _dimX; index++)
			{
				List<T> column = new List<T>();
				_data.Add(column);

				for (int jindex = 0; jindex < _dimY; jindex++)
					column.Add(DefaultValue);
			}
		}

		public T this[int x, int y]
		{
			get
			{
				CheckRange(x, y);
				return _data[x][y];
			}
			set
			{
				CheckRange(x, y);
				_data[x][y] = value;
			}
		}

		private void CheckRange(int x, int y)
		{
			if (y < 0 || x < 0)
				throw new ArgumentOutOfRangeException("Values cannot be indexed by negative values.");

			// DimX and DimY keep the constructor sizes, so this test compares against those, not
			// the grown size.
			if ((x > _dimX - 1 || y > _dimY - 1) && !AllowExtension)
				throw new ArgumentOutOfRangeException("Values cannot only indexed outside the List's current size when its AllowExtension property is set to true.");

			// Example: on a 2 by 2 list, [3, 5] adds columns 2 and 3 and pads columns 0 to 3 up to
			// six entries with DefaultValue, even on a read.
			for (int xindex = 0; xindex <= x; xindex++)
			{
				if (xindex > _data.Count - 1)
					_data.Add(new List<T>());

				List<T> column = _data[xindex];

				while (column.Count <= y)
				{
					column.Add(DefaultValue);
				}
			}
		}
	}
}
