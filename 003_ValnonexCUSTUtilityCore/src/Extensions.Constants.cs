/*
 * Holds shared static tables for the Extensions partial class: the tick count of the Unix epoch, a
 * table of characters with their backslash escapes, a SQL text replacement map, and four Roman
 * numeral tables ordered from the largest value to the smallest.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlTypes;
using System.Drawing.Imaging;
using System.Net.Mail;
using System.Security.Cryptography;
using System.Web.UI;
using System.Xml.Serialization;
using Newtonsoft.Json;

namespace Valnonex.CUSTUtility.Core
{
    public static partial class Extensions
    {
        #region Constants ...

        /// <summary>
        /// Ticks of 1970-01-01 UTC; subtracting this from a UTC DateTime's Ticks gives
        /// 100-nanosecond intervals since the epoch, and dividing that by 10,000,000 gives seconds.
        /// </summary>
        public static readonly long UnixEpochTicks = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).Ticks;

        /// <summary>
        /// Each entry maps a character to its escaped text and a description: the quotation mark,
        /// reverse solidus, solidus and five control characters.
        /// </summary>
        public static readonly SortedPairList<char, string, string> EcmaCharacters = new SortedPairList<char, string, string>
        {
            {'"', "\\\"", "quotation mark character (U+0022)"},
            {'\\', "\\\\", "reverse solidus character (U+005C)"},
            {'/', "\\/", "solidus character (U+002F)"},
            {'\b', "\\b", "backspace character (U+0008)"},
            {'\f', "\\f", "form feed character (U+000C)"},
            {'\n', "\\n", "line feed character (U+000A)"},
            {'\r', "\\r", "carriage return character (U+000D)"},
            {'\t', "\\t", "character tabulation character (U+0009)"}
        };

        /// <summary>
        /// Doubles each single quote, as in SQL string literals (O'Neil becomes O''Neil), and
        /// replaces U+000E and U+000F with nothing.
        /// </summary>
        private static readonly Dictionary<string, string> SqlCharacterReplacements = new Dictionary<string, string>
        {
            {"'", "''"},
            {"\u000E", ""},
            {"\u000F", ""}
        };

        /// <summary>
        /// Adds nonstandard subtractive forms such as 999 "IM" and 49 "IL", so reading from the
        /// top, 999 matches one entry instead of "CM", "XC" and "IX".
        /// </summary>
        private static readonly PairList<int, string> _romanShort = new PairList<int, string>
        {
            {1000, "M"},
            {999, "IM"},
            {990, "XM"},
            {900, "CM"},
            {500, "D"},
            {499, "ID"},
            {490, "XD"},
            {400, "CD"},
            {100, "C"},
            {99, "IC"},
            {90, "XC"},
            {50, "L"},
            {49, "IL"},
            {40, "XL"},
            {10, "X"},
            {9, "IX"},
            {5, "V"},
            {4, "IV"},
            {1, "I"}
        };

        /// <summary>
        /// Only the standard symbols and the six standard subtractive pairs, in descending order.
        /// </summary>
        private static readonly PairList<int, string> _romanLong = new PairList<int, string>
        {
            {1000, "M"},
            {900, "CM"},
            {500, "D"},
            {400, "CD"},
            {100, "C"},
            {90, "XC"},
            {50, "L"},
            {40, "XL"},
            {10, "X"},
            {9, "IX"},
            {5, "V"},
            {4, "IV"},
            {1, "I"}
        };

        /// <summary>
        /// Same entries in the same order as _romanShort.
        /// </summary>
        private static readonly PairList<int, string> RomanNumbersShort = new PairList<int, string>
        {
            {1000, "M"},
            {999, "IM"},
            {990, "XM"},
            {900, "CM"},
            {500, "D"},
            {499, "ID"},
            {490, "XD"},
            {400, "CD"},
            {100, "C"},
            {99, "IC"},
            {90, "XC"},
            {50, "L"},
            {49, "IL"},
            {40, "XL"},
            {10, "X"},
            {9, "IX"},
            {5, "V"},
            {4, "IV"},
            {1, "I"}
        };

        /// <summary>
        /// Same entries in the same order as _romanLong.
        /// </summary>
        private static readonly PairList<int, string> RomanNumbersLong = new PairList<int, string>
        {
            {1000, "M"},
            {900, "CM"},
            {500, "D"},
            {400, "CD"},
            {100, "C"},
            {90, "XC"},
            {50, "L"},
            {40, "XL"},
            {10, "X"},
            {9, "IX"},
            {5, "V"},
            {4, "IV"},
            {1, "I"}
        };

        #endregion
    }
}
