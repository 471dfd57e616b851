/*
 * Checks prefix search, empty search and typed wildcards through two combined WildcardMatchers. It
 * then checks WildcardMatcher on its own and the builder's guard against nesting and null.
 */
using System;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.Common.StringMatching;
using Xunit;

namespace Valnonex.Tests.Part011
{
    // The variable and pick-list searches build a StringMatcherBuilder from the upper-cased
    // search text as a "*" pattern and as a "%" pattern with '_' as the single-character wildcard.
    public class StringMatchingTests
    {
        private static StringMatcherBuilder SearchFor(string keyword)
        {
            keyword = keyword.ToUpper();
            // The second matcher is given '_' for one character and '%' for any run. A name
            // matches when either matcher accepts it, so both notations work.
            return new StringMatcherBuilder(new WildcardMatcher(keyword + "*"), new WildcardMatcher(keyword + "%", '_', '%'));
        }

        [Fact]
        public void Search_matches_names_starting_with_the_text()
        {
            var matcher = SearchFor("cust");

            Assert.True(matcher.IsMatch("CUSTOMERID"));
            Assert.True(matcher.IsMatch("CUST"));
            // The pattern must match from the first character, so text found in the middle does
            // not count.
            Assert.False(matcher.IsMatch("MYCUSTOMER"));
        }

        [Fact]
        public void Empty_search_matches_every_name()
        {
            Assert.True(SearchFor(string.Empty).IsMatch("ANYTHING"));
            Assert.True(SearchFor(string.Empty).IsMatch(string.Empty));
        }

        [Fact]
        public void Wildcards_typed_by_the_user_work_in_either_notation()
        {
            // "*id" becomes "*ID*", which the first matcher accepts; "%id" becomes "%ID%", which
            // only the second accepts.
            Assert.True(SearchFor("*id").IsMatch("ORDERID"));
            Assert.True(SearchFor("%id").IsMatch("ORDERID"));
            Assert.True(SearchFor("o_der").IsMatch("ORDER"));
            Assert.True(SearchFor("o?der").IsMatch("ORDER"));
            // '_' stands for exactly one character, so two letters in its place fail.
            Assert.False(SearchFor("o_der").IsMatch("OXXDER"));
        }

        [Fact]
        public void Wildcard_matcher_compares_the_whole_value_case_sensitively()
        {
            var matcher = new WildcardMatcher("A*B?C");

            Assert.True(matcher.IsMatch("AB1C"));
            Assert.True(matcher.IsMatch("AXXXBYC"));
            Assert.False(matcher.IsMatch("AB1CD"));
            Assert.False(matcher.IsMatch("ab1c"));
            // A null value is a non-match, not an exception.
            Assert.False(matcher.IsMatch(null));
        }

        [Fact]
        public void A_builder_cannot_be_nested_in_another_builder()
        {
            var builder = new StringMatcherBuilder();

            var error = Assert.Throws<InvalidOperationException>(() => builder.Add(new StringMatcherBuilder()));
            Assert.Equal("Cannot add matcher. StringMatcher can be used only as root matcher.", error.Message);
            Assert.Throws<ArgumentNullException>(() => builder.Add(null));
        }
    }
}
