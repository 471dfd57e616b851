/*
 * Drives the problem service (known-error flag, close, merge check) and the call tracker journal,
 * checking each effect in the stored rows. Every test starts from the seeded Problem1, Problem2
 * and Incident of its own fixture instance.
 */
using System;
using Valnonex.Contracts.ServiceManagement.DataContracts;
using Valnonex.Contracts.ServiceManagement.DataContracts.CallTracker;
using Valnonex.Contracts.ServiceManagement.ServiceContracts;
using Xunit;

namespace Valnonex.Tests.Part010
{
    /// <summary>Problems (close, merge check, known error) and the journal the services write (call tracker).</summary>
    public class ProblemAndJournalTests : Part010Fixture
    {
        private IProblemManagementService Problems => Service<IProblemManagementService>();

        [Fact]
        public void FlagAsKnownErrorSetsTheFlagAndWritesTheJournal()
        {
            // Setting KnownError with a comment stores the flag as 1 and writes a journal entry
            // whose Comments hold the comment text.
            Problems.FlagAsKnownError(new FlagProblemsInfo { ObjectId = Problem1, KnownError = true, Comment = "known" });

            Assert.Equal(1L, Convert.ToInt64(Scalar($"SELECT KnownError FROM SPSActivityClassGroupTicket WHERE [Expression-ObjectID] = '{Problem1}'")));
            Assert.Equal("known", Scalar($"SELECT Comments FROM JournalEntry WHERE ObjectID = '{Problem1}'"));
        }

        [Fact]
        public void CloseSetsTheStateAndSolution()
        {
            // Close puts the problem in state 204 and copies SolutionHTML unchanged into the
            // Solution column.
            Problems.Close(new CloseProblemInfo { Id = Problem1, SolutionHTML = "<p>restarted</p>" });

            Assert.Equal(204L, Convert.ToInt64(Scalar($"SELECT State FROM SPSCommonClassBase WHERE [Expression-ObjectID] = '{Problem1}'")));
            Assert.Equal("<p>restarted</p>", Scalar($"SELECT Solution FROM SPSActivityClassBase WHERE [Expression-ObjectID] = '{Problem1}'"));
            // A request without an Id is refused with ArgumentException.
            Assert.Throws<ArgumentException>(() => Problems.Close(new CloseProblemInfo()));
        }

        [Fact]
        public void OnlyAMergedProblemCountsAsMerged()
        {
            // The answer depends on the whole set passed in: the seeded pair counts as merged,
            // while Problem1 alone does not.
            Assert.True(Problems.IsAlreadyMerged(new[] { Problem1, Problem2 }));
            Assert.False(Problems.IsAlreadyMerged(new[] { Problem1 }));
        }

        [Fact]
        public void CallTrackerJournalNeedsCallerAndIncident()
        {
            var calls = Service<ICallTrackerService>();
            // Without an IncidentObjectID nothing is written. Afterwards the JournalEntry table
            // does not even exist, which is checked through SQLite's sqlite_master.
            calls.AddJournalEntry(new JournalInfo { UserID = User, IsCallAnswered = true, UserName = "Doe", Phone = "+49 1" });
            Assert.Equal(0L, Convert.ToInt64(Scalar("SELECT COUNT(*) FROM sqlite_master WHERE name = 'JournalEntry'")));

            // With the incident given, an unanswered call is stored with Action 11.
            calls.AddJournalEntry(new JournalInfo { UserID = User, IncidentObjectID = Incident, IsCallAnswered = false, Phone = "+49 1" });
            Assert.Equal(11L, Convert.ToInt64(Scalar($"SELECT Action FROM JournalEntry WHERE ObjectID = '{Incident}'")));
        }
    }
}
