/*
 * Checks the catalogue services a designer reads, each taken from the container the fixture
 * starts. It covers action categories with and without translation, functions with their category
 * and the enabled filter, the placeholders of journal templates, and the licence check of the
 * designer account. Culture-dependent calls go through InCulture, which restores the thread's
 * culture, so one call's culture does not carry over to the next.
 */
using System;
using System.Linq;
using Valnonex.Common;
using Valnonex.DWP.Workflows.BizLogic;
using Valnonex.DWP.Workflows.Contracts.Services;
using Xunit;

namespace Valnonex.Tests.Part004
{
    public class CatalogueTests : Part004Fixture
    {
        // the action categories, localized to the current culture
        [Fact]
        public void GetCategories_localizes_to_the_current_culture()
        {
            var service = Get<IFlowActionCategoryService>();
            // With false, the German culture still yields the stored name, so the flag turns
            // translation off; this runs before any localized call.
            Assert.Equal("Tickets", InCulture("de-DE", () => service.GetCategories(false)).Single(c => c.Id == C1).Name);
            var english = InCulture("en-US", () => service.GetCategories());
            // Names are sorted first, so the order the service returns does not matter.
            Assert.Equal(new[] { "Tickets", "Users" }, english.Select(c => c.Name).OrderBy(n => n));

            var german = InCulture("de-DE", () => service.GetCategories());
            Assert.Equal("Tickets (de)", german.Single(c => c.Id == C1).Name);
            // The translation covers descriptions as well as names.
            Assert.Equal("User steps", german.Single(c => c.Id == C2).Description);
            // the cached categories keep their own text
            Assert.Equal("Tickets", service.GetCategories(false).Single(c => c.Id == C1).Name);
        }

        // the functions with their category name and localized description
        [Fact]
        public void GetFunctions_names_the_category_and_filters_disabled_ones()
        {
            var service = Container.Activate<FlowFunctionService>();
            var all = InCulture("de-DE", () => service.GetFunctions());
            // Both functions come back, the disabled F2 included, since no filter is asked for.
            Assert.Equal(2, all.Length);
            var upper = all.Single(f => f.Id == F1);
            Assert.Equal("Text", upper.Category);
            Assert.Equal("Grossbuchstaben", upper.Description);
            Assert.Equal("text", upper.Parameters.Single().Name);
            Assert.Equal("Date", all.Single(f => f.Id == F2).Category);

            // With true, only the enabled F1 remains.
            Assert.Equal(new[] { F1 }, service.GetFunctions(true).Select(f => f.Id));
        }

        // the placeholders of a journal entry template, header first
        [Fact]
        public void ExtractParameters_lists_the_template_placeholders()
        {
            var service = Get<IJournalParametersExtractorService>();
            Assert.Equal(new[] { "TicketNumber", "User", "Status" }, service.ExtractParameters(1));
            // A template without placeholders gives an empty result, while an unknown id throws.
            Assert.Empty(service.ExtractParameters(2));
            Assert.Throws<PandoraException>(() => service.ExtractParameters(99));
        }

        // the designer account is licence-gated; the licensing stand-in refuses
        [Fact]
        public void Initialize_is_refused_without_a_licence()
        {
            var service = Get<IWorkflowDesignerAccountService>();
            var ex = Assert.Throws<PandoraException>(() => service.Initialize());
            Assert.Contains("not licensed", ex.Message);
            // The licence check refuses only the workflow type name, so the refusal is specific to
            // it.
            Assert.False(Get<ICertificationManager>().IsLicensed("DWPWorkflowType"));
            Assert.True(Get<ICertificationManager>().IsLicensed("SomeOtherType"));
        }
    }
}
