/*
 * Exercises the knowledge base service against the seeded articles. It covers text, subject and
 * keyword search under AND or OR with an old-version filter, lookup by article number, paged
 * portal search by category, solution details, categories, templates and tags, and drafting an
 * article from a closed incident. xUnit builds a new class instance for every test, so each test
 * gets its own fixture with a fresh temporary base path and container. Results are checked either
 * through the returned contracts or by reading the stored rows with Scalar.
 */
using System;
using System.Linq;
using talnerex.SPS.Contracts.Base.CommonTypes;
using Valnonex.Contracts.ServiceManagement.DataContracts;
using Valnonex.Contracts.ServiceManagement.ServiceContracts;
using Xunit;

namespace Valnonex.Tests.Part010
{
    /// <summary>
    /// The knowledge base service over the seeded articles (A1 public in the portal, newer version of A3; A2 related to A1).
    /// </summary>
    public class KbArticleTests : Part010Fixture
    {
        private static readonly Guid A1 = new Guid("10000000-0000-4000-8f30-000000000001");
        private static readonly Guid A1Object = new Guid("10000000-0000-4000-8e30-000000000001");
        private static readonly Guid Printers = new Guid("10000000-0000-4000-8f30-000000000011");

        /// <summary>
        /// Each access asks the container again, so nothing is cached between calls.
        /// </summary>
        private IKbArticleManagementService Kb => Service<IKbArticleManagementService>();

        [Fact]
        public void SearchCombinesTheCriteriaAndLeavesOldVersionsOut()
        {
            // AND with TypeNotSet matches KB-0001 and KB-0003 on "printer". The numbers are sorted
            // before comparing, so the order the service returns them in does not matter.
            var all = Kb.Search(new KbArticleSearchRequest { Text = "printer", Operator = SearchLogicalOperator.AND, TypeNotSet = true });
            Assert.Equal(new[] { "KB-0001", "KB-0003" }, all.KbArticles.Select(a => a.TicketNumber).OrderBy(n => n));
            // Comparing floats exactly is sound here because 4.5 is exactly representable.
            Assert.Equal(4.5f, all.KbArticles.Single(a => a.TicketNumber == "KB-0001").RatingAverage);

            // The same text with ExcludeOldVersions drops KB-0003, leaving only KB-0001. Single
            // also asserts that exactly one article remains.
            var current = Kb.Search(new KbArticleSearchRequest { Text = "printer", ExcludeOldVersions = true, TypeNotSet = true });
            Assert.Equal("KB-0001", current.KbArticles.Single().TicketNumber);
            // With OR, one matching criterion per article is enough: "toner" in the subject or
            // "reset" in the keywords. The union is KB-0001 and KB-0002.
            var either = Kb.Search(new KbArticleSearchRequest { Subject = "toner", Keywords = "reset", Operator = SearchLogicalOperator.OR, TypeNotSet = true });
            Assert.Equal(new[] { "KB-0001", "KB-0002" }, either.KbArticles.Select(a => a.TicketNumber).OrderBy(n => n));
            // no criterion: no search
            Assert.Empty(Kb.Search(new KbArticleSearchRequest { TypeNotSet = true }).KbArticles);
        }

        [Fact]
        public void CheckFindsOnePublicArticleByItsNumber()
        {
            // For an unknown number Check still returns an object rather than null, with an empty
            // ObjectID. Callers therefore have to test the ID, not null.
            var found = Kb.Check("KB-0002");
            Assert.Equal("Replace the toner", found.Subject);
            Assert.Equal(Guid.Empty, Kb.Check("KB-9999").ObjectID);
        }

        [Fact]
        public void SearchInPortalPagesTheVisibleArticlesOfACategoryTree()
        {
            // A page size of one at index zero keeps only the first hit, KB-0001. Its ObjectId is
            // the A1Object key, not the article's own ID.
            var page = Kb.SearchInPortal(new KbArticleSearchPortalRequest { SearchExpression = "printer off", ArticleType = -1, PageSize = 1, PageIndex = 0 });
            Assert.Equal("KB-0001", page.KbArticles.Single().TicketNumber);
            Assert.Equal(A1Object, page.KbArticles[0].ObjectId);

            // Filtering by the top category still finds KB-0001, whose category is Printers under
            // Hardware. So the category filter covers the subtree, and Total counts the single
            // match.
            var hardware = Kb.SearchInPortal(new KbArticleSearchPortalRequest { CategoryId = Category, ArticleType = -1, IsExcludeOldArticles = true });
            Assert.Equal(new[] { "KB-0001" }, hardware.KbArticles.Select(a => a.TicketNumber));
            Assert.Equal(1, hardware.Total);
        }

        [Fact]
        public void SolutionDetailsLinkTheArticlesAndNameTagsAndHashtags()
        {
            // GetSolutionDetails takes the object key. The HTML must contain the given key text,
            // Tags and Hashtags each hold one entry, and RelatedArticles resolves the related
            // article's title.
            var details = Kb.GetSolutionDetails(A1Object);
            Assert.Contains("10000000-0000-4000-8e30-000000000002", details.HTML);
            Assert.Equal("Laser", details.Tags.Single().Name);
            Assert.Equal("step2", details.Hashtags.Single().ID);
            Assert.Equal("Replace the toner", details.RelatedArticles.Single().Title);
        }

        [Fact]
        public void CategoriesTemplatesAndTags()
        {
            // Categories come back as roots with nested children: one root, Hardware, whose only
            // child is Printers.
            var root = Kb.GetKbArticleCategories().Single();
            Assert.Equal("Hardware", root.Name);
            Assert.Equal("Printers", root.Children.Single().Name);

            // The template's Categories holds the plain Printers ID, not an object key.
            var template = Kb.GetKbArticleTemplate(new Guid("10000000-0000-4000-8f30-000000000031"));
            Assert.True(template.Featured);
            Assert.Equal(new[] { Printers }, template.Categories);

            // GetCategoriesTags takes category object keys; this is the same key as PrintersObject
            // in RegistratorTests.
            Assert.Equal("Laser", Kb.GetCategoriesTags(new[] { new Guid("10000000-0000-4000-8e30-000000000011") }).Tags.Single().Name);
        }

        [Fact]
        public void ADraftArticleIsMadeFromAClosedIncident()
        {
            // Only the incident keys are passed in; the draft is then located in the store by the
            // incident's subject.
            Kb.CreateKbArticleForClosedActivities(new[] { Incident });

            // This subquery text is spliced into each query below to find the new article's row
            // ID.
            var article = "(SELECT ID FROM SVMKBArticleClassBase WHERE Subject = 'Mail server down')";
            // The state lives in the common base table, reached by joining on the shared
            // Expression-ObjectID.
            Assert.Equal(141L, Convert.ToInt64(Scalar($"SELECT c.State FROM SVMKBArticleClassBase k JOIN SPSCommonClassBase c ON c.[Expression-ObjectID] = k.[Expression-ObjectID] WHERE k.ID = {article}")));
            // The last argument makes the comparison ignore case, so GUID text in either letter
            // case passes.
            Assert.Equal(Printers.ToString(), Convert.ToString(Scalar($"SELECT Category FROM SVMKBArticleClassBase_Categories WHERE Categories = {article}")), true);
            // Exactly one related-activity row links the draft back to the incident.
            Assert.Equal(1L, Convert.ToInt64(Scalar($"SELECT COUNT(*) FROM SVMKBArticleClassBase_RelatedActivities WHERE RelatedActivities = {article}")));
            // the solution is the incident's description (and its journal)
            Assert.StartsWith("<p>Printer jams</p>", (string)Scalar($"SELECT Solution FROM SVMKBArticleClassBase WHERE ID = {article}"));
        }
    }
}
