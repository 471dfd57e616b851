/*
 * Runs the provisioning jobs over the seeded tasks and bookings and checks their effects by
 * querying the tables directly. ResumeSuspendedWorkflows is expected to close a waiting task,
 * giving state 204 and a solution text, once its device's enrolment state has changed. A task
 * stays open when that change happened before its booking. The helper tests cover starting
 * removals for unenrolled devices, picking a user's account name, and a location's top-level
 * activation code.
 */
using System;
using System.Linq;
using Valnonex.MobileManagement.BizLogic.Provisioning;
using Xunit;

namespace Valnonex.Tests.Part006
{
    public class ProvisioningTests : Part006Fixture
    {
        private static readonly Guid T1 = Id("8e50", 1), T2 = Id("8e50", 2);

        /// <summary>
        /// Joins the activity row to its common base row on the shared object id, so state, closing
        /// reason and solution come from one query. The column argument picks which of the three
        /// values is returned.
        /// </summary>
        private static object TaskValue(Guid task, string column)
            => Sql("SELECT c.State, a.ClosingReason, a.Solution FROM SPSActivityClassBase a JOIN SPSCommonClassBase c ON c.[Expression-ObjectID] = a.[Expression-ObjectID] WHERE a.[Expression-ObjectID] = @id", task).Rows[0][column];

        // T1 waits on the removal of K1 from the unenrolled D6, T2 on the installation for U1, whose D1 is now enrolled
        [Fact]
        public void ResumeSuspendedWorkflows_closes_the_tasks_of_finished_enrolments()
        {
            WorkflowsRestorer.ResumeSuspendedWorkflows();

            Assert.Equal(204, Convert.ToInt32(TaskValue(T1, "State")));
            Assert.Equal(1, Convert.ToInt32(TaskValue(T1, "ClosingReason")));
            Assert.Contains("Phone-Sales-2\" was successfylly unenrolled", (string)TaskValue(T1, "Solution"));
            Assert.Equal(204, Convert.ToInt32(TaskValue(T2, "State")));
            Assert.Contains("Phone-Sales-1\" was successfylly enrolled", (string)TaskValue(T2, "Solution"));

            // Lists the configuration items linked to Id("8e51", 2) after the resume, and checks
            // that Id("8a04", 1) is one of them.
            var items = Sql("SELECT ConfigurationItem FROM SPSActivityClassBase_ConfigurationItems WHERE ConfigurationItems = @id", Id("8e51", 2)).Rows
                .Cast<System.Data.DataRow>().Select(r => (Guid)r[0]).ToList();
            Assert.Contains(Id("8a04", 1), items);
        }

        [Fact]
        public void Installation_task_stays_open_when_the_device_was_enrolled_before_the_booking()
        {
            // Moves the enrolment change date of that device. After the resume, T2 stays at state
            // 0 while T1 is still closed with 204, so each task is decided on its own device data.
            Stubs.Data.SqlDb.Execute("UPDATE SPSAssetClassMobile SET EnrollmentStatusChangedDate = '2026-11-20 09:00:00' WHERE ID = @id",
                new System.Collections.Generic.Dictionary<string, object> { { "@id", Id("8a01", 1) } });
            WorkflowsRestorer.ResumeSuspendedWorkflows();
            Assert.Equal(0, Convert.ToInt32(TaskValue(T2, "State")));
            Assert.Equal(204, Convert.ToInt32(TaskValue(T1, "State")));
        }

        // K1 installed on D6, which is no longer enrolled; K2's D1 still is
        [Fact]
        public void CheckMissingUninstallBookings_starts_the_removal_for_unenrolled_devices_only()
        {
            EnrollmentHelper.CheckMissingUninstallBookingsForUnEnrolledDevices();

            // The first booking reads Uninstalled 1 after the check, while the second keeps 0.
            Assert.Equal(1, Convert.ToInt32(Sql("SELECT Uninstalled FROM SVCServiceBookingClassBase WHERE ID = @id", Id("8e11", 1)).Rows[0][0]));
            Assert.Equal(0, Convert.ToInt32(Sql("SELECT Uninstalled FROM SVCServiceBookingClassBase WHERE ID = @id", Id("8e11", 2)).Rows[0][0]));
        }

        [Fact]
        public void Account_name_prefers_the_primary_then_an_active_account()
        {
            Assert.Equal("jdoe", EnrollmentHelper.GetUserAccountUsername(U1));
            // U2 resolves to "b.primary". An id with no user behind it gives null rather than an
            // exception.
            Assert.Equal("b.primary", EnrollmentHelper.GetUserAccountUsername(U2));
            Assert.Null(EnrollmentHelper.GetUserAccountUsername(Guid.NewGuid()));
        }

        [Fact]
        public void Top_level_activation_code_of_a_location()
        {
            Assert.Equal("SALES1", EnrollmentHelper.GetConnectorLocationTopLevelActivationCode(L1));
            // L2 has no top-level code, so the lookup returns null instead of throwing.
            Assert.Null(EnrollmentHelper.GetConnectorLocationTopLevelActivationCode(L2));
        }
    }
}
