/*
 * Data lookups and maintenance for MDM enrollment bookings, where each method runs one query
 * through FragmentRequestBase.SimpleLoad. The methods resolve an owner's account name and a
 * location's top-level activation code. They also hand installation bookings of unenrolled devices
 * to the self-service order service for uninstalling, and build import filter criteria from recent
 * pending enrollment bookings.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Valnonex.Hosting.Contracts;
using Valnonex.MobileManagement.BizLogic.Api.DataContracts;
using talnerex.SPS.Contracts.Portal.ServiceContracts;
using talnerex.SPS.DataLayer;
using talnerex.SPS.Instrumentation;
using talnerex.SPS.Utility;

namespace Valnonex.MobileManagement.BizLogic.Provisioning
{
    public static class EnrollmentHelper
    {
        public static string GetUserAccountUsername(Guid userId)
        {
            string userNameFromGuid = null;
            // Loads every AD account owned by the user, together with its state and the ID of the
            // owner's primary AD account.
            DataTable accountData = FragmentRequestBase.SimpleLoad(SPSDataEngineSchemaReader.ClassGetIDFromName(SPSAccountClassAD.SPSClassName), "ID, NBAccountName, T(SPSAccountClassBase).Owner.PrimaryAccount.T(SPSAccountClassAD).ID As PrimaryAccount, T(SPSCommonClassBase).State As State", string.Format("T(SPSAccountClassBase).Owner = '{0}'", userId));
            foreach (DataRow row in accountData.Rows)
            {
                string nbAccountName = row["NBAccountName"].ToString();
                // A missing PrimaryAccount parses to Guid.Empty, which does not equal a real
                // account ID, so such a row does not count as primary.
                bool isPrimaryAccount = ConvertHelper.ParseGuid(row["ID"], Guid.Empty).Equals(ConvertHelper.ParseGuid(row["PrimaryAccount"], Guid.Empty));
                bool isActive = ConvertHelper.ParseInt(row["State"], -1) == (int)SPSCommonState.SPSAccountActive;
                // The result is the primary account's name if any row is primary; otherwise the
                // last active account's name; otherwise the first row's name; and null when there
                // are no rows. Example: A inactive, B active, C active gives C, while A inactive
                // followed by primary D gives D and ends the loop.
                if (userNameFromGuid == null || isPrimaryAccount || isActive)
                {
                    userNameFromGuid = nbAccountName;
                    if (isPrimaryAccount)
                    {
                        break;
                    }                        
                }
            }
            return userNameFromGuid;
        }

        public static string GetConnectorLocationTopLevelActivationCode(Guid locationId)
        {
            // Only top-level groups (with no Parent) at the location that have an activation code
            // are read; the first returned row decides, and an empty code yields null, the same as
            // no rows.
            DataTable dt = FragmentRequestBase.SimpleLoad(SPSDataEngineSchemaReader.ClassGetIDFromName(SPSDeviceConfigurationGroupClassBase.SPSClassName), "ActivationCode", string.Format("Parent IS NULL AND ActivationCode IS NOT NULL AND Location = '{0}'", locationId));
            if (dt.Rows.Count > 0)
            {
                string actCode = dt.Rows[0]["ActivationCode"].ToString();
                if (actCode.Length > 0)
                    return actCode;
            }
            return null;
        }

        public static void CheckMissingUninstallBookingsForUnEnrolledDevices()
        {
            // Finds installation bookings that are complete, approved, not yet uninstalled and on
            // the enrollment workflow, and whose target device is no longer enrolled.
            DataTable dtBookings = FragmentRequestBase.SimpleLoad(
                SPSDataEngineSchemaReader.ClassGetIDFromName(SVCServiceBookingClassBase.SPSClassName),
                "ID, Target.T(SPSComputerClassBase).Name As DeviceName, [Expression-ObjectId] as ObjId",
                string.Format(
                       "OrderType = 10 AND " + // installation
                       "Uninstalled = 0 AND " +//is not processed by dedicated procedure WorkflowsRestorer.ResumeSuspendedUninstallationWorkflows()
                       "Target.T(SPSAssetClassMobile).IsEnrolled = 0 AND " +//device is not enrolled
                       "ProvisioningStatus = {0} AND ApprovalStatus = {1} AND " + //not handled by job
                       "Service.ProvisioningProcess = '{2}'" //use Enrollment Workflow provisioning process
                     , (int)ProvisioningStatus.ProvisioningComplete
                     , (int)ServiceApprovalStatus.Approved
                     , Constants.GetWorkflowCommonClassId(Constants.EnrollmentProvisioningWorkflow) ) );

            if (dtBookings.Rows.Count > 0)
            {
                List<Guid> bookingIds = new List<Guid>();
                foreach (DataRow row in dtBookings.Rows)
                {
                    Guid objId = ConvertHelper.ParseGuid(row["ObjId"], Guid.Empty);
                    // Empty or unparseable object IDs are dropped and each ID is kept once, so the
                    // order service receives each booking at most once.
                    if (objId != Guid.Empty && !bookingIds.Contains(objId))
                    {
                        bookingIds.Add(objId);
                    }
                }
                // A single call hands all IDs to the self-service order service, and no call is
                // made when no bookings match.
                ISelfServiceOrder proxy = ContainerFactory.Resolver.Get<ISelfServiceOrder>();
                proxy.ManualBookingsUninstalling(bookingIds.ToArray());
            }
        }

        internal static MobileDeviceImportFilterCriteria GetFilterCriteraiForPartialImport()
        {
            // Pending, approved enrollment installation bookings approved within the last two
            // days, by the database's clock, that have a username on their order form.
            DataTable dt = FragmentRequestBase.SimpleLoad(SPSDataEngineSchemaReader.ClassGetIDFromName(SVCServiceBookingClassBase.SPSClassName)
                                                        , "ID, Service.ServiceForm.T(SVCServiceProvisioningClassBaseMDMEnrollment).DeviceConfigurationGroup.GroupID As LocationGroupID, ServiceForm.T(SVCMDMEnrollmentOrderFormClassBase).Username As Username"
                                                        , string.Format("OrderType = 10 AND Service.ProvisioningProcess = '{0}' AND ProvisioningStatus = {1} AND ApprovalStatus = {2} AND ApprovedDate > DATEADD(d, -2, GETDATE()) AND ServiceForm.T(SVCMDMEnrollmentOrderFormClassBase).Username IS NOT NULL"
                                                                      , Constants.GetWorkflowCommonClassId(Constants.EnrollmentProvisioningWorkflow)
                                                                      , (int)ProvisioningStatus.ProvisioningPending
                                                                      , (int)ServiceApprovalStatus.Approved
                                                                      )
                                                        );
            // Null, rather than empty criteria, is returned when nothing matches.
            if (dt.Rows.Count == 0)
                return null;

            List<string> users = new List<string>();
            List<int> deviceConfGroups = new List<int>();
            foreach (DataRow row in dt.Rows)
            {
                string username = row["Username"].ToString();
                int locationGroupId = ConvertHelper.ParseInt(row["LocationGroupID"], -1);
                // Empty usernames and missing or non-positive group IDs (a missing ID parses as
                // -1) are skipped, and each value is kept once; when rows exist but none are
                // usable, both arrays can be empty.
                if (username.Length > 0 && !users.Contains(username))
                    users.Add(username);
                if (locationGroupId > 0 && !deviceConfGroups.Contains(locationGroupId))
                    deviceConfGroups.Add(locationGroupId);
            }

            return new MobileDeviceImportFilterCriteria { Usernames = users.ToArray(), LocationGroupsIds = deviceConfGroups.ToArray() };
        }

    }
}
