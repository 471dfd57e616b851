/*
 * A list of strings that converts implicitly to and from text. A list becomes one string with its
 * entries joined by Environment.NewLine, and a string becomes a list through ToLines.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Valnonex.CUSTUtility.Core
{
    public class StringList : List<string>
    {
        public StringList()
        {
        }

        public StringList(IEnumerable<string> values) : base(values)
        {
        }

        public StringList(params string[] values) : base(values)
        {
        }

        public void AddRange(params string[] values)
        {
            // The cast picks the base AddRange(IEnumerable<string>) instead of calling this method
            // again.
            AddRange((IEnumerable<string>) values);
        }

        /// <summary>
        /// For example, ["a","b"] becomes "a" + Environment.NewLine + "b".
        /// </summary>
        public static implicit operator string(StringList list) =>
            list.Join(Environment.NewLine);

        public static implicit operator string[](StringList list) =>
            list.ToArray();

        /// <summary>
        /// Splitting is done by the ToLines extension, so it decides which line endings and empty
        /// lines produce entries.
        /// </summary>
        public static implicit operator StringList(string value) =>
            new StringList(value.ToLines());
    }
}
