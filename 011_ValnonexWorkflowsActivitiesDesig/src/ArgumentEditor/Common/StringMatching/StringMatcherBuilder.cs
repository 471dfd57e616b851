using System;
using System.Collections.Generic;
using System.Linq;
using Valnonex.Workflows.Activities.Design.Properties;

namespace Valnonex.Workflows.Activities.Design.ArgumentEditor.Common.StringMatching
{
    /// <summary>
    /// Root matcher: a value matches when any of the added matchers matches it. A builder holds
    /// plain matchers only; it cannot be nested in another builder.
    /// </summary>
    public class StringMatcherBuilder : IStringMatcher
    {
        private readonly List<IStringMatcher> _matchers = new List<IStringMatcher>();

        public StringMatcherBuilder(params IStringMatcher[] matchers)
        {
            foreach (IStringMatcher matcher in matchers ?? new IStringMatcher[0])
                Add(matcher);
        }

        public StringMatcherBuilder Add(IStringMatcher matcher)
        {
            if (matcher == null)
                throw new ArgumentNullException(nameof(matcher));
            if (matcher is StringMatcherBuilder)
                throw new InvalidOperationException(Resources.CannotAddStringMatcher);

            _matchers.Add(matcher);
            return this;
        }

        public bool IsMatch(string value)
        {
            return _matchers.Any(m => m.IsMatch(value));
        }
    }
}
