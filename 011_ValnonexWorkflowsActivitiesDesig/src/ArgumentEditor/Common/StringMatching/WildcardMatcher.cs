using System;

namespace Valnonex.Workflows.Activities.Design.ArgumentEditor.Common.StringMatching
{
    /// <summary>
    /// Matches a whole string against a pattern in which one character stands for any single
    /// character ('?' unless given) and another for any run of characters ('*' unless given).
    /// The comparison is ordinal, so callers upper-case both sides for a case-insensitive match.
    /// </summary>
    public class WildcardMatcher : IStringMatcher
    {
        private readonly string _pattern;
        private readonly char _singleWildcard;
        private readonly char _multiWildcard;

        public WildcardMatcher(string pattern, char singleWildcard = '?', char multiWildcard = '*')
        {
            _pattern = pattern ?? throw new ArgumentNullException(nameof(pattern));
            _singleWildcard = singleWildcard;
            _multiWildcard = multiWildcard;
        }

        public bool IsMatch(string value)
        {
            if (value == null)
                return false;

            int p = 0, v = 0, starP = -1, starV = 0;
            while (v < value.Length)
            {
                if (p < _pattern.Length && _pattern[p] == _multiWildcard)
                {
                    starP = p++;
                    starV = v;
                }
                else if (p < _pattern.Length && (_pattern[p] == _singleWildcard || _pattern[p] == value[v]))
                {
                    p++;
                    v++;
                }
                else if (starP >= 0)
                {
                    // Let the last run wildcard swallow one more character and retry.
                    p = starP + 1;
                    v = ++starV;
                }
                else
                {
                    return false;
                }
            }

            while (p < _pattern.Length && _pattern[p] == _multiWildcard)
                p++;
            return p == _pattern.Length;
        }
    }
}
