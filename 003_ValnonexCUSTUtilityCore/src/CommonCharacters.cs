/*
 * Holds named Unicode characters as public static fields and converts strings to superscript or
 * subscript form. Both extension methods walk the input one character at a time and look each
 * character up in a shared table. The table is keyed by a plain digit, sign, parenthesis or the
 * letter n, and its pair gives the superscript form first and the subscript form second.
 * Characters with no entry are copied unchanged, so mixed text keeps its other letters and spaces.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Valnonex.CUSTUtility.Core
{
    public static class CommonCharacters
    {
        public static readonly char Copyright = '©';
        public static readonly char Registered = '®';

        public static readonly char Multiplication = '×';

        public static readonly char EnDash = '–';
        public static readonly char EmDash = '—';
        public static readonly char HorizontalBar = '―';

        public static readonly char Bullet = '•';
        public static readonly char BlackCircle = '●';
        public static readonly char RecordCircle = '⏺';
        public static readonly char TriangularBullet = '‣';
        public static readonly char WhiteBullet = '◦';
        public static readonly char FishEye = '◉';

        public static readonly char BlackSquare = '■';
        public static readonly char WhiteSquare = '□';
        public static readonly char DropShadowSquare = '❏';

        /// <summary>
        /// Declared with =&gt;, so this is a property that builds a new SortedList on every read,
        /// not a stored field, and the conversion loops rebuild it once per input character. Each
        /// unique key maps to the pair (superscript, subscript).
        /// </summary>
        private static SortedList<char, Pair<char, char>> _characters => new SortedList<char, Pair<char, char>>
        {
            { '0', new Pair<char, char>('⁰', '₀') },
            { '1', new Pair<char, char>('¹', '₁') },
            { '2', new Pair<char, char>('²', '₂') },
            { '3', new Pair<char, char>('³', '₃') },
            { '4', new Pair<char, char>('⁴', '₄') },
            { '5', new Pair<char, char>('⁵', '₅') },
            { '6', new Pair<char, char>('⁶', '₆') },
            { '7', new Pair<char, char>('⁷', '₇') },
            { '8', new Pair<char, char>('⁸', '₈') },
            { '9', new Pair<char, char>('⁹', '₉') },
            { '+', new Pair<char, char>('⁺', '₊') },
            { '-', new Pair<char, char>('⁻', '₋') },
            { '=', new Pair<char, char>('⁼', '₌') },
            { '(', new Pair<char, char>('⁽', '₍') },
            { ')', new Pair<char, char>('⁾', '₎') },
            { 'n', new Pair<char, char>('ⁿ', 'ₙ') }
        };

        /// <summary>
        /// These fields repeat the First values of the table one by one for direct use; they are
        /// separate values, so changing one here does not change the table, nor the other way
        /// round.
        /// </summary>
        public static readonly char Superscript0 = '⁰';
        public static readonly char Superscript1 = '¹';
        public static readonly char Superscript2 = '²';
        public static readonly char Superscript3 = '³';
        public static readonly char Superscript4 = '⁴';
        public static readonly char Superscript5 = '⁵';
        public static readonly char Superscript6 = '⁶';
        public static readonly char Superscript7 = '⁷';
        public static readonly char Superscript8 = '⁸';
        public static readonly char Superscript9 = '⁹';
        public static readonly char SuperscriptPlus = '⁺';
        public static readonly char SuperscriptMinus = '⁻';
        public static readonly char SuperscripteEqual = '⁼';
        public static readonly char SuperscriptBraceLeft = '⁽';
        public static readonly char SuperscriptBraceRight = '⁾';
        public static readonly char SuperscriptSmallN = 'ⁿ';

        /// <summary>
        /// Takes the First of the matching pair: "x2+n" becomes "x²⁺ⁿ", because 'x' has no entry
        /// and is kept as it is; an empty string gives an empty string.
        /// </summary>
        public static string ToSuperscript(this string value)
        {
            StringBuilder sb = new StringBuilder();
            foreach (char c in value)
            {
                Pair<char, char> pair;
                sb.Append(_characters.TryGetValue(c, out pair) ? pair.First : c);
            }
            return sb.ToString();
        }

        /// <summary>
        /// These fields repeat the Second values of the table, in the same order as the superscript
        /// fields above.
        /// </summary>
        public static readonly char Subscript0 = '₀';
        public static readonly char Subscript1 = '₁';
        public static readonly char Subscript2 = '₂';
        public static readonly char Subscript3 = '₃';
        public static readonly char Subscript4 = '₄';
        public static readonly char Subscript5 = '₅';
        public static readonly char Subscript6 = '₆';
        public static readonly char Subscript7 = '₇';
        public static readonly char Subscript8 = '₈';
        public static readonly char Subscript9 = '₉';
        public static readonly char SubscriptPlus = '₊';
        public static readonly char SubscriptMinus = '₋';
        public static readonly char SubscripteEqual = '₌';
        public static readonly char SubscriptBraceLeft = '₍';
        public static readonly char SubscriptBraceRight = '₎';
        public static readonly char SubscriptSmallN = 'ₙ';
        /// <summary>
        /// Same walk as ToSuperscript but takes the Second of the pair, so "H2O" becomes "H₂O";
        /// only 'n' among letters has a subscript form, and all other letters pass through.
        /// </summary>
        public static string ToSubscript(this string value)
        {
            StringBuilder sb = new StringBuilder();
            foreach (char c in value)
            {
                Pair<char, char> pair;
                sb.Append(_characters.TryGetValue(c, out pair) ? pair.Second : c);
            }
            return sb.ToString();
        }
    }
}
