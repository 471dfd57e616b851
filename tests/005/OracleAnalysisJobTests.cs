/*
 * Resolves the Oracle instance data service from the container and analyzes one seeded option
 * usage. It checks the summary text and the HTML table rows that the analysis builds as its root
 * cause.
 */
using System;
using Valnonex.Contracts.LicenseManagement.DataContracts;
using Valnonex.Contracts.LicenseManagement.ServiceContracts;
using Valnonex.LicenseManager.BizLogic.Services;
using Xunit;

namespace Valnonex.Tests.Part005
{
    /// <summary>The root-cause analysis of an Oracle option's usage.</summary>
    public class OracleAnalysisJobTests : Part005Fixture
    {
        /// <summary>
        /// Fixed id of the option usage row in the seed data.
        /// </summary>
        private static readonly Guid UsageO1 = new Guid("05000000-0000-4000-8e00-000000000065");

        [Fact]
        public void AnalysisListsTheNoteEntriesEncodedWithEachOptionMentionOnItsOwnLine()
        {
            var service = (LCMOracleInstanceInfoDataService)Container.Get<ILCMOracleInstanceInfoDataService>();

            OracleOptionInfo info = service.Analyze(UsageO1);

            Assert.Equal("Used", info.Summary);
            // Rows alternate between the igGridCell and igGridAlternativeCell classes. Several
            // note entries for one object are joined in a single cell with <br>, and a row without
            // notes has an empty third cell.
            Assert.Contains("<tr class ='igGridCell'><td style='vertical-align: top;'>Table T1</td><td style='vertical-align: top;'>Partitioned</td>"
                + "<td style='vertical-align: top;'>PART: 3 tables <br>PART: 1 index</td></tr>", info.RootCause);
            Assert.Contains("<tr class ='igGridAlternativeCell'><td style='vertical-align: top;'>Index X</td><td style='vertical-align: top;'>Local</td>"
                + "<td style='vertical-align: top;'></td></tr>", info.RootCause);
        }
    }
}
