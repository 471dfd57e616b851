/*
 * Closes the open tasks of enrollment workflows once the device state they wait for is found.
 * Installation bookings that have no target are matched in memory to enrolled devices of the same
 * user and device configuration group. Uninstall bookings whose device is no longer enrolled have
 * their task closed directly. ResumeWorkflowTask links the matched device to the task when one is
 * given, then closes the task through ITaskService with a solution text.
 */
using System;
using Valnonex.Hosting.Contracts;
using talnerex.SPS.Contracts.ServiceManager.DataContracts;
using talnerex.SPS.Contracts.ServiceManager.ServiceContracts;
using talnerex.SPS.Instrumentation;
using talnerex.SPS.DataLayer;
using talnerex.SPS.Utility;
using System.Data;

namespace Valnonex.MobileManagement.BizLogic.Provisioning
{
    public static class WorkflowsRestorer
    {
        static ILogger _log = LoggerManager.GetLog();

        public static void ResumeSuspendedWorkflows()
        {
            // Installation runs before uninstallation, and an exception escaping the first call
            // stops the second, since nothing here catches it.
            ResumeSuspendedInstallationWorkflows();
            ResumeSuspendedUninstallationWorkflows();
        }

        /// <summary>
        /// Find all suspended uninstallation workflows and resume them
        /// </summary>
        private static void ResumeSuspendedUninstallationWorkflows()
        {
            // Uninstall bookings (order type 20) on the enrollment workflow whose installation
            // booking's device is unenrolled, pending and approved; TaskId is a non-cancelled
            // activity that references the booking.
            DataTable dt = FragmentRequestBase.SimpleLoad(SPSDataEngineSchemaReader.ClassGetIDFromName(SVCServiceBookingClassBase.SPSClassName), string.Format(
                "ID, Target.T(SPSComputerClassBase).Name As DeviceName, SUBQUERY(SPSActivityClassBase As T, T.[Expression-ObjectID], " +
                "T.T(SPSCommonClassBase).State <> {0} AND T.ConfigurationItems.T(SVCServiceBookingClassBase).ID = base.ID AND T.UsedInTypeSPSActivityTypeBase IS NOT NULL) As TaskId",
                (int)ActivityStates.Cancelled)
                , string.Format(
                        "OrderType = 20 AND Service.ProvisioningProcess = '{0}' AND InstallationBooking.Target.T(SPSAssetClassMobile).IsEnrolled = 0 AND " +
                        "ProvisioningStatus = {1} AND ApprovalStatus = {2}",
                        Constants.GetWorkflowCommonClassId(Constants.EnrollmentProvisioningWorkflow),
                        (int)ProvisioningStatus.ProvisioningPending,
                        (int)ServiceApprovalStatus.Approved));

            foreach (DataRow row in dt.Rows)
            {
                Guid taskId = ConvertHelper.ParseGuid(row["TaskId"], Guid.Empty);
                // A booking without such an activity has nothing to close and is skipped.
                if (taskId == Guid.Empty)
                    continue;
                _log.Debug("MDM Connector: Closing task [Object ID = {0}] and resume Enrollment uninstallation procedure for device '{1}'", taskId, row["DeviceName"]);
                string resultString = string.Format("Mobile device \"{0}\" was successfylly unenrolled/expelled from the MDM", row["DeviceName"]);

                // Guid.Empty skips the configuration-item link, so only the task is closed; this
                // loop has no try/catch, so an exception ends it and leaves later rows
                // unprocessed.
                ResumeWorkflowTask(Guid.Empty, taskId, resultString);
            }
        }

        /// <summary>
        /// Find all suspended installation workflows and resume them
        /// </summary>
        private static void ResumeSuspendedInstallationWorkflows()
        {
            // Candidate devices are enrolled, have management type 10 and an assigned user, and
            // are not in the excluded states. They also have no completed installation booking for
            // that user and target created after the enrollment change, and their user has a
            // pending, approved enrollment booking with no target. The constant IsAssociated
            // column gives each loaded row a flag that marks it as taken.
            DataTable dtDevices = FragmentRequestBase.SimpleLoad(SPSDataEngineSchemaReader.ClassGetIDFromName(SPSAssetClassMobile.SPSClassName),
                "ID, EnrollmentStatusChangedDate, T(SPSTargetingClassTarget).ID As TargetID, " +
                " T(SPSCommonClassBase).ID As DeviceCommonId, T(SPSAssetClassBase).AssignedUser As DeviceUser, T(SPSComputerClassBase).Name As DeviceName, 0 As IsAssociated, " +
                " T(SPSAssetClassBase).DeviceConfigurationGroup As DeviceConfigurationGroup",
                string.Format(
                @"EnrollmentStatusChangedDate IS NOT NULL AND T(SPSAssetClassMobile).IsEnrolled = 1 AND T(SPSAssetClassBase).ManagementType = 10 AND T(SPSAssetClassBase).AssignedUser IS NOT NULL AND 
					T(SPSCommonClassBase).State NOT IN (718, 712, 720, 722, 714, 700) AND NOT EXISTS(SUBQUERY(SVCServiceBookingClassBase as B, B.ID, B.Target = base.T(SPSTargetingClassTarget).ID AND B.Consumer = base.T(SPSAssetClassBase).AssignedUser AND B.OrderType = 10 AND B.ProvisioningStatus = {3} AND B.Service.ProvisioningProcess = '{0}' AND B.Uninstalled = 0 AND B.CreatedDate > base.EnrollmentStatusChangedDate)) AND 
					EXISTS(SUBQUERY(SVCServiceBookingClassBase AS B2, B2.ID, B2.OrderType = 10 AND B2.Service.ProvisioningProcess = '{0}' AND B2.Consumer = base.T(SPSAssetClassBase).AssignedUser AND B2.Target IS NULL AND B2.ProvisioningStatus = {1} AND B2.ApprovalStatus = {2}))"
                , Constants.GetWorkflowCommonClassId(Constants.EnrollmentProvisioningWorkflow)
                , (int)ProvisioningStatus.ProvisioningPending
                , (int)ServiceApprovalStatus.Approved
                , (int)ProvisioningStatus.ProvisioningComplete));

            // Without candidate devices no booking can be matched, so the booking query is
            // skipped.
            if (dtDevices.Rows.Count == 0)
                return;

            // Pending, approved enrollment installation bookings that have a consumer but no
            // target, each with the device configuration group from its service form and the task
            // to close.
            DataTable dtBookings = FragmentRequestBase.SimpleLoad(SPSDataEngineSchemaReader.ClassGetIDFromName(SVCServiceBookingClassBase.SPSClassName), string.Format(
                 @"ID, CreatedDate, Consumer, Target, Service.ServiceForm.T(SVCServiceProvisioningClassBaseMDMEnrollment).DeviceConfigurationGroup As DeviceConfigurationGroup,
				SUBQUERY(SPSActivityClassBase As T, T.[Expression-ObjectID], T.T(SPSCommonClassBase).State <> {0} AND T.ConfigurationItems.T(SVCServiceBookingClassBase).ID = base.ID AND T.UsedInTypeSPSActivityTypeBase IS NOT NULL) As TaskId",
                    (int)ActivityStates.Cancelled)
                , string.Format(
                 "OrderType = 10 AND Service.ProvisioningProcess = '{0}' AND Consumer IS NOT NULL AND Target IS NULL AND " +
                 "ProvisioningStatus = {1} AND ApprovalStatus = {2}",
                 Constants.GetWorkflowCommonClassId(Constants.EnrollmentProvisioningWorkflow),
                 (int)ProvisioningStatus.ProvisioningPending,
                 (int)ServiceApprovalStatus.Approved));

            if (dtBookings.Rows.Count == 0)
                return;

            foreach (DataRow bookingRow in dtBookings.Rows)
            {
                // Each booking is handled in its own try, so a bad row, such as a DBNull Consumer
                // or CreatedDate, or a failing task close, is logged as a warning and the loop
                // moves on.
                try
                {
                    Guid user = (Guid)bookingRow["Consumer"];
                    Guid taskId = ConvertHelper.ParseGuid(bookingRow["TaskId"], Guid.Empty);
                    Guid deviceConfigurationGroup = ConvertHelper.ParseGuid(bookingRow["DeviceConfigurationGroup"], Guid.Empty);
                    if (taskId != Guid.Empty)
                    {
                        DateTime bookingDate = (DateTime)bookingRow["CreatedDate"];
                        // Picks the loaded devices assigned to the booking's consumer; the filter
                        // runs on the in-memory table, not on the database.
                        DataRow[] deviceRows = dtDevices.Select(string.Format("DeviceUser = '{0}'", user));
                        if (deviceRows != null && deviceRows.Length > 0)
                        {
                            foreach (DataRow deviceRow in deviceRows)
                            {
                                DateTime changeDate = (DateTime)deviceRow["EnrollmentStatusChangedDate"];
                                Guid targetId = (Guid)deviceRow["TargetID"];
                                Guid deviceConfGroup = ConvertHelper.ParseGuid(deviceRow["DeviceConfigurationGroup"], Guid.Empty);
                                // A device matches when its enrollment changed after the booking
                                // was created, the booking has no target yet, the device is not
                                // yet taken, and the two groups are equal; two missing groups both
                                // parse to Guid.Empty and so match each other.
                                if (bookingDate < changeDate && bookingRow["Target"] is DBNull && (int)deviceRow["IsAssociated"] == 0 && deviceConfGroup == deviceConfigurationGroup)
                                {
                                    // Marking both rows in memory keeps one device from serving
                                    // two bookings. Example: a user with bookings B1 and B2 and
                                    // devices D1 and D2 in one group gets B1 matched to D1 and B2
                                    // to D2, provided each booking is older than its device's
                                    // enrollment change. The marks are set before the task is
                                    // closed, so if that close fails the device stays taken for
                                    // the rest of this run.
                                    bookingRow["Target"] = targetId;
                                    deviceRow["IsAssociated"] = 1; 
                                    string resultString = string.Format("Mobile device \"{0}\" was successfylly enrolled", deviceRow["DeviceName"]);
                                    _log.Debug("MDM Connector: Closing task [Object ID = {0}] and resume Enrollment installation workflow for device '{1}'", taskId, deviceRow["DeviceName"]);

                                    ResumeWorkflowTask((Guid)deviceRow["DeviceCommonId"], taskId, resultString);
                                    // Each booking takes one device, the first eligible one in the
                                    // selected rows.
                                    break;
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    //ignore exceptions
                    _log.Warning("WorkflowsRestorer Booking is not valid, skipping: {0} for ID: {1}. TaskID: {2} ", bookingRow["Consumer"], bookingRow["ID"], bookingRow["TaskID"]);
                }
            }
        }

        private static void ResumeWorkflowTask(Guid targetCommonId, Guid taskObjectId, string taskSolution)
        {
            // When a device ID is given and the task's ConfigurationItems do not yet hold it, the
            // ID is added there and the task is saved; otherwise the task is left unchanged.
            if (targetCommonId != Guid.Empty)
            {
                SPSObject task = ObjectRequest.GetSPSObject(SPSDataEngineSchemaReader.TypeGetIDFromName(SPSActivityTypeBase.SPSClassName), taskObjectId);
                System.Collections.ArrayList configurationItems = task.Related[SPSActivityClassBase.SPSClassName, "ConfigurationItems"].GetRef();
                if (!configurationItems.Contains(targetCommonId))
                {
                    task.Related[SPSActivityClassBase.SPSClassName, "ConfigurationItems"].AddRef(targetCommonId);
                    task.Update();
                }
            }
            var taskService = ContainerFactory.Resolver.Get<ITaskService>();

            // Closes the task with the solution-found reason and the given text as its HTML
            // solution.
            taskService.Close(new[] { taskObjectId }, new TaskCloseInfo()
            {
                ClosingReason = TaskClosingReasons.Solutionfound,
                Id = taskObjectId,
                SolutionHTML = taskSolution
            });
        }
    }
}
