using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;

namespace Valnonex.CUSTUtility.Core
{
    /// <summary>
    /// Container that stores a <see cref="DataRow"/> and provides access to its columns as an easily-iterable enumerable.
    /// Use the method <see cref="AsList"/> or loop over the enumerable through its <see cref="GetEnumerator"/>
    /// </summary>
    public class DataRowContainer : IEnumerable
    {
        /// <summary>
        /// Gets the DataRow the DataRowContainer contains.
        /// </summary>
        public DataRow Data { get; private set; }

        /// <summary>
        /// Caches the column snapshot built by AsList; it stays null until the first call.
        /// </summary>
        private PairList<string, object> _pairList = null;

        /// <summary>
        /// Instantiates a new DataRowContainer.
        /// </summary>
        /// <param name="dataRow">The datarow to store. May not be null.</param>
        /// <exception cref="ArgumentNullException"><code>dataRow</code> must not be null.</exception>
        public DataRowContainer(DataRow dataRow)
        {
            // Failing here keeps Data non-null for every later member, which all dereference it
            // without checks.
            if (dataRow == null) throw new ArgumentNullException(nameof(dataRow), $"The constructor for {nameof(DataRowContainer)} must not be called with a {nameof(DataRow)} that is null.");
            this.Data = dataRow;
        }

        /// <summary>
        /// Gets the enumerable over the container on its contents.
        /// </summary>
        /// <param name="reload"><code> True </code> if the columns should be reloaded.
        /// <code> False </code> to reuse the columns loaded when this method was called the last time.</param>
        /// <returns>A <see cref="PairList{TFirst, TSecond}"/> containing the columns and their values.</returns>
        public PairList<string, object> AsList(bool reload = false)
        {
            // The non-short-circuit | evaluates both sides, which is harmless here since both are
            // plain reads; a reload always builds a fresh list instead of clearing the old one, so
            // a list returned earlier keeps its old values.
            if (_pairList == null | reload is true)
            {
                _pairList = new PairList<string, object>();
                // Values are copied at this moment; later changes to the row, including through
                // Add, are not seen until AsList is called with reload set to true. Columns follow
                // the table's column order.
                foreach (DataColumn column in this.Data.Table.Columns) _pairList.Add(column.ColumnName, this.Data[column]);
            }

            // Without a reload the same cached instance is returned, so changes a caller makes to
            // it show up in later calls and in enumeration.
            return _pairList;
        }

        /// <summary>
        /// Wraps the DataRow's SetValue method to operate on a DataRowContainer.
        /// </summary>
        /// <param name="columnName">The name of the column to set.</param>
        /// <param name="value">The value the column will be assigned.</param>
        /// <param name="emptyStringToNull">True to set a given string value to null if it is empty, false to leave it as is.</param>
        /// <param name="emptyGuidToNull">True to set a given guid-value to null if it is the empty guid, false to leave it as is.</param>
        /// <param name="minDateToNull">True to set a given datetimeoffset-value to null if it is DateTimeOffset.MinValue, false to leave it as is.</param>
        public void Add(string columnName, object value, bool emptyStringToNull = true, bool emptyGuidToNull = true, bool minDateToNull = true) => this.Data.SetValue(columnName, value, emptyStringToNull, emptyGuidToNull, minDateToNull, StringClip.Truncate);

        /// <summary>
        /// Loop over the columns and their values one by one.
        /// </summary>
        public IEnumerator GetEnumerator() => this.AsList().GetEnumerator();
    }
}
