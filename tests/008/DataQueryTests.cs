/*
 * Unit tests of the data-query contracts that need no fixture or database. They cover how filter
 * parameters are read from and written to JSON, how a request's comma-separated filters, columns
 * and order are parsed, cache keys and tags, and the trend percentage.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Threading;
using Newtonsoft.Json;
using Valnonex.Contracts.Platform.Schema.DataContracts;
using Valnonex.Pandora.Contracts.DataQuery;
using Valnonex.Persistence.Contracts;
using Xunit;

namespace Valnonex.Tests.Part008
{
    public class DataQueryTests
    {
        [Fact]
        public void Filter_parameter_values_are_typed_by_their_attribute_type()
        {
            var g1 = Guid.NewGuid();
            var g2 = Guid.NewGuid();

            // The Type field decides how Value is read: with ID, a JSON array of strings becomes a
            // Guid[].
            var ids = JsonConvert.DeserializeObject<QueryFilterParameter>(
                "{\"Name\":\"ids\",\"Type\":\"ID\",\"Value\":[\"" + g1 + "\",\"" + g2 + "\"]}");
            Assert.Equal(new[] { g1, g2 }, Assert.IsType<Guid[]>(ids.Value));

            // Even given as the string "[]", Value is read as an empty list of the type, here an
            // int[] for Integer.
            var emptyList = JsonConvert.DeserializeObject<QueryFilterParameter>("{\"Name\":\"n\",\"Type\":\"Integer\",\"Value\":\"[]\"}");
            Assert.Empty(Assert.IsType<int[]>(emptyList.Value));

            var id = JsonConvert.DeserializeObject<QueryFilterParameter>("{\"Name\":\"id\",\"Type\":\"ID\",\"Value\":\"" + g1 + "\"}");
            Assert.Equal(g1, id.Value);
            // A single ID string becomes a Guid, an empty string becomes null, and text that is
            // not a Guid stays a string.
            Assert.Null(JsonConvert.DeserializeObject<QueryFilterParameter>("{\"Type\":\"ID\",\"Value\":\"\"}").Value);
            Assert.Equal("x", JsonConvert.DeserializeObject<QueryFilterParameter>("{\"Type\":\"ID\",\"Value\":\"x\"}").Value);

            // A list item that does not parse as its type fails with FormatException or a type
            // derived from it.
            Assert.ThrowsAny<FormatException>(() =>
                JsonConvert.DeserializeObject<QueryFilterParameter>("{\"Type\":\"Integer\",\"Value\":[\"a\"]}"));
        }

        [Fact]
        public void Date_list_values_keep_their_dates_under_any_culture()
        {
            var culture = Thread.CurrentThread.CurrentCulture;
            try
            {
                Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
                // List items are parsed without regard to the thread culture, so ISO-style text
                // gives the same date under de-DE.
                var dates = JsonConvert.DeserializeObject<QueryFilterParameter>("{\"Name\":\"d\",\"Type\":\"DateTime\",\"Value\":[\"2020-01-05T00:00:00\"]}");
                Assert.Equal(new[] { new DateTime(2020, 1, 5) }, Assert.IsType<DateTime[]>(dates.Value));
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        [Fact]
        public void Filter_parameter_is_written_without_recursing_into_its_converter()
        {
            // Writing must not call the custom converter again for the same object, or it would
            // recurse; the round trip keeps Name, Value and Type.
            var json = JsonConvert.SerializeObject(new QueryFilterParameter { Name = "n", Type = AttributeType.String, Value = "v" });

            var back = JsonConvert.DeserializeObject<QueryFilterParameter>(json);
            Assert.Equal("n", back.Name);
            Assert.Equal("v", back.Value);
            Assert.Equal(AttributeType.String, back.Type);
        }

        [Fact]
        public void Request_parses_filters_columns_and_order()
        {
            var g1 = Guid.NewGuid();
            var g2 = Guid.NewGuid();
            // Empty entries between commas are skipped, so two ids come back. In orderBy, each
            // clause is trimmed and a trailing desc or asc sets the direction, which defaults to
            // ascending; column names may contain spaces, as in Created Date.
            var request = new DataQueryRequest
            {
                filters = g1 + ",," + g2,
                columns = "Name,Created",
                orderBy = "Name desc, Created Date asc,Title"
            };

            Assert.Equal(new[] { g1, g2 }, request.GetFilters());
            Assert.Equal(new[] { "Name", "Created" }, request.GetColumns());
            Assert.Equal(new[] { "Name:Descending", "Created Date:Ascending", "Title:Ascending" },
                request.GetOrderBy().Select(o => o.Column + ":" + (o.Type == OrderType.Descending ? "Descending" : "Ascending")));

            var empty = new DataQueryRequest();
            Assert.Empty(empty.GetFilters());
            Assert.Empty(empty.GetColumns());
            Assert.Empty(empty.GetOrderBy());
            // "Name sideways" is rejected with ArgumentException rather than read as a column of
            // that name.
            Assert.Throws<ArgumentException>(() => new DataQueryRequest { orderBy = "Name sideways" }.GetOrderBy());
            // Spaces around clauses, including a trailing one, are trimmed before the direction is
            // read.
            Assert.Equal(new[] { "Name:Ascending", "Title:Descending" },
                new DataQueryRequest { orderBy = "Name, Title desc " }.GetOrderBy().Select(o => o.Column + ":" + (o.Type == OrderType.Descending ? "Descending" : "Ascending")));
        }

        [Fact]
        public void Cache_key_carries_the_parent_culture_only_when_culture_sensitive()
        {
            var id = Guid.NewGuid();
            var culture = Thread.CurrentThread.CurrentCulture;
            try
            {
                Thread.CurrentThread.CurrentCulture = new CultureInfo("de-AT");
                // Under de-AT, a culture-sensitive key adds the parent culture name, giving the id
                // followed by _de; otherwise the key is the bare id.
                Assert.Equal(id.ToString(), new DataQueryCacheInfo(true, false, 5, Guid.Empty).GetCacheKey(id));
                Assert.Equal(id + "_de", new DataQueryCacheInfo(true, true, 5, Guid.Empty).GetCacheKey(id));
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }

            var source = new DataQueryCacheInfo(true, true, 5, Guid.NewGuid());
            // The copy constructor gives the copy a Tag different from the source's.
            Assert.NotEqual(source.Tag, new DataQueryCacheInfo(source).Tag);
        }

        [Theory]
        [InlineData(150d, 100d, 50)]
        [InlineData(7d, 7d, 0)]
        [InlineData(5d, 0d, 100)]
        [InlineData(-5d, 0d, -100)]
        public void Trend_is_the_percent_change_from_the_previous_value(double value, double previous, int trend)
        {
            Assert.Equal(trend, new ValueTrendData { Value = value, PreviousValue = previous }.Trend);
        }
    }
}
