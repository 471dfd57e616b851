/*
 * Holds compliance rule object ids as static readonly Guids and offers two static entry points
 * that work through the compliance rule event service obtained from EngineProxy. Invoke raises one
 * event for a rule over a set of objects of a single type. Publish switches a rule off and on and
 * reports the outcome as a GenericResult. Both methods look up the worker again on every call and
 * keep no state of their own, so they can be called in any order. The Guid fields are values for
 * their ruleObjectId argument.
 */
using System;
using System.Linq;
using talnerex.SPS.Contracts.ComplianceRules;
using talnerex.SPS.Engines;

namespace Valnonex.CUSTUtility.Core
{
    /// <summary>
    /// Every member is static, so instances of this class carry no state even though the class
    /// itself is not declared static.
    /// </summary>
    public class ComplianceRuleInvoker
    {
        #region Rule Object Ids

        /// <summary>
        /// Each id is parsed from its string once, during type initialization. A malformed string
        /// would make the type initializer throw, and that would leave every member of the class
        /// unusable.
        /// </summary>
        public static readonly Guid AppointmentReminder = new Guid("9f6c4010-39d9-4c55-ac6f-a6d452b60d5f");

        public static readonly Guid AutomaticallyAcceptServiceBookingsAfter14Days =
            new Guid("c37b7d19-0014-4afd-9b15-5fab67f255cd");

        public static readonly Guid AutomaticallyRemindDecidersOfOpenApprovals =
            new Guid("a4ae3845-3d8a-4c3e-807a-c69422f43cab");

        public static readonly Guid ComputerInventoryOutOfDate = new Guid("96d1dd78-89aa-4623-b020-682ce5493595");
        public static readonly Guid ComputerWithIncompleteData = new Guid("45307425-c284-4e3f-8461-f3f2f815186d");
        public static readonly Guid ComputerWithoutAssignedUser = new Guid("1aae44dd-dc1e-4f1b-8834-d1091119a580");

        public static readonly Guid ConfirmCreationOfANewIncidentToUser =
            new Guid("d9092433-eeb8-4719-8f20-bed2f89b056b");

        public static readonly Guid ConfirmCreationOfNewOrderToRequestor =
            new Guid("e8e79602-5f76-4ac8-9c88-0f299bb37e3d");

        public static readonly Guid ContractAutomaticRenewalNotice = new Guid("2a3db6e0-cf61-e011-f982-6cf049029115");

        public static readonly Guid ContractCancellationOpportunityNotice =
            new Guid("ebefb6dd-70eb-4313-93e9-9b220ed266da");

        public static readonly Guid ContractDuePaymentNotice = new Guid("04c7f013-1e2c-48f4-ad44-0e90e6e49d24");
        public static readonly Guid ContractExpirationNotice = new Guid("e4c25422-47df-413b-95a3-b215289d0ecb");

        public static readonly Guid ContractItemAutomaticRenewalNotice =
            new Guid("1ced3042-915b-e011-d89b-6cf049029115");

        public static readonly Guid ContractItemCancellationOpportunityNotice =
            new Guid("e07a27f6-8f34-49cd-88d7-d1adfed6699e");

        public static readonly Guid ContractItemChangeNotice = new Guid("3bc2ba8b-115a-e011-d89b-6cf049029115");
        public static readonly Guid ContractItemDeficiencyNotice = new Guid("530faa09-1d5a-e011-d89b-6cf049029115");
        public static readonly Guid ContractItemExpirationNotice = new Guid("5255a497-d4ff-4c71-9592-bb2a48593311");

        public static readonly Guid ContractProcessedPurchaseRequestNotification =
            new Guid("29a242c5-205a-e011-d89b-6cf049029115");

        public static readonly Guid DefaultLicenseModelChanged = new Guid("3fc26a65-d074-4591-9e58-e222eeba557c");
        public static readonly Guid DuplicateSoftwareProducts = new Guid("78426976-0020-47f7-948c-1436f47c762f");

        public static readonly Guid EvaluationLicenseExpirationNotice =
            new Guid("126fcbce-bf4e-e411-50a0-005056c00008");

        public static readonly Guid ExpireKbArticle = new Guid("48f6620f-f5f5-474a-88d8-c4e014199ba2");
        public static readonly Guid FailedComplianceAlert = new Guid("8b2bf836-c7db-4547-9d59-c9b87b1e1dac");

        public static readonly Guid InformConsumerAboutCreatedReturnBookingsDueToObsoleteServiceDemandDetection =
            new Guid("bdbec6d3-fbdc-e311-6082-d43d7e57185c");

        public static readonly Guid
            InformConsumerWhenBookingsWereCreatedDueToDetectionOfServiceDemand = new Guid(
                "bcf57747-f6bb-df11-49b2-00261890e11f");

        public static readonly Guid InformCostCenterDecisionMakerAboutCreatedReturnBookingsDueToObsoleteServiceDemand =
            new Guid("ed605d28-fedc-e311-6082-d43d7e57185c");

        public static readonly Guid
            InformCostCenterDecisionMakerWhenBookingsWereCreatedDueToDetectionOfServiceDemand = new Guid(
                "6c498fc1-f8bb-df11-49b2-00261890e11f");

        public static readonly Guid InformCreatorAndRevisorWhenAKbArticleExpires =
            new Guid("4f26ccc6-c9e2-406b-83e3-afab393c9402");

        public static readonly Guid InformDecidersOfNewApprovals = new Guid("6739ebcf-99d7-46ca-87a1-d3574e41f650");

        public static readonly Guid InformDecidersOfNewChangeApprovals =
            new Guid("22c0d5b3-4c3d-e211-60ba-00261890e11f");

        public static readonly Guid InformEscalationRoleAndResponsiblesWhenATicketsReactionTimeEscalated =
            new Guid("65c8c26c-57f7-4067-adf4-c950b6412fe2");

        public static readonly Guid InformEscalationRoleAndResponsiblesWhenATicketsSolutionTimeEscalated =
            new Guid("c51187f9-4ae0-426e-8cd6-4db5958542c6");

        public static readonly Guid InformOwnerAndResponsiblesWhenATicketWasPostedBack =
            new Guid("6daae050-4d6d-4da5-9186-6c5b8fbd8143");

        public static readonly Guid InformOwnerAndResponsiblesWhenATicketWasReopened =
            new Guid("9d391367-35c4-4dba-96d5-f5a400edf83e");

        public static readonly Guid InformRecipientWhenAnOrderWasProvisioned =
            new Guid("d4292f71-5913-43ec-b699-0a4d37b99db3");

        public static readonly Guid InformRequestorWhenAnOrderWasApproved =
            new Guid("cb300643-51c7-429e-b255-91f3862dcbed");

        public static readonly Guid InformRequestorWhenAnOrderWasDeclined =
            new Guid("cc586655-6d3b-4687-962f-e4b9a320293a");

        public static readonly Guid InformRequestorWhenAnOrderWasProvisioned =
            new Guid("6a5efedd-96df-49aa-8973-c36c0437cc32");

        public static readonly Guid InformResponsibleRoleWhenATicketWasForwarded =
            new Guid("91c70d05-6d3e-46f7-bfba-c9d58b69b755");

        public static readonly Guid InformResponsibleUserWhenATicketWasForwarded =
            new Guid("6e986a5d-da97-4fcd-9bdc-054707a2892a");

        public static readonly Guid InformResponsiblesOfRelatedTicketsWhenATicketWasClosed =
            new Guid("53683da2-4948-e211-c5a8-c86000c4a56a");

        public static readonly Guid InformResponsiblesWhenANewTicketWasCreated =
            new Guid("5b6a846a-f167-45b8-bb14-3d8a1f45ce90");

        public static readonly Guid InformResponsiblesWhenATicketsReactionTimeWillSoonEscalate =
            new Guid("99a0cd4d-0831-4c04-9b2c-8347f5ce9dbb");

        public static readonly Guid InformResponsiblesWhenATicketsReminderDateWasReached =
            new Guid("b5f2c760-1723-43d8-931d-a66a125f93c7");

        public static readonly Guid InformResponsiblesWhenATicketsResubmissionDateWasReached =
            new Guid("88c4fc79-cee0-498d-a5de-c69d9355a415");

        public static readonly Guid InformResponsiblesWhenATicketsSolutionTimeWillSoonEscalate =
            new Guid("c9a31a38-e2a1-45fd-8ab7-dab3a69fdb56");

        public static readonly Guid InformResponsiblesWhenAnCommentWasAddedFromUserInSsp =
            new Guid("206d6b5c-1c48-e211-31be-74f06dde54bb");

        public static readonly Guid InformResponsiblesWhenAnEMailReplyWasRetrieved =
            new Guid("7549bb2d-7ca2-4736-a73b-0adc70718faa");

        public static readonly Guid InformServiceDeliveryManagerAboutDenialOfServiceBookingAcceptance =
            new Guid("424a80fd-1861-4088-a964-ee6fbfb9098d");

        public static readonly Guid InformUserWhenHisAccountWasUnlocked =
            new Guid("07b5f876-7176-42ab-a8a1-6d982916c094");

        public static readonly Guid InformUsersWhenATicketIsInProgress = new Guid("85d161d0-cabb-4bd4-8ef9-a96d51c5f923");
        public static readonly Guid InformUsersWhenATicketWasClosed = new Guid("3c23b633-f7ee-483a-9b0f-f035b21a7764");
        public static readonly Guid InformUsersWhenAnIncidentWasClosed = new Guid("4e342c3e-e294-42bd-8c20-b395be37fee7");

        public static readonly Guid InformUsersWhenAnIncidentWasClosedAutomatically =
            new Guid("79068e57-dbe3-e611-e09b-bc5ff41a70c0");

        public static readonly Guid InformUsersWhenAnIncidentWasMerged =
            new Guid("d1fb163f-0b56-4300-914c-fae030cc9235");

        public static readonly Guid InformUsersWhenAnIncidentWasPaused =
            new Guid("c3fb292c-b80b-4861-80b4-30aa7bda8b48");

        /// <summary>
        /// The Ldap ids cover create, restore-deleted and three kinds of synchronize (deleted,
        /// existing, new) for accounts, computers and groups. There is one Guid per combination,
        /// fifteen in total.
        /// </summary>
        public static readonly Guid LdapCreateAccount = new Guid("b0cf4ba2-e408-e411-2dab-00248cfe5192");
        public static readonly Guid LdapCreateComputer = new Guid("66dc1460-450e-e411-2dab-00248cfe5192");
        public static readonly Guid LdapCreateGroup = new Guid("a6fde17a-a210-e411-2dab-00248cfe5192");
        public static readonly Guid LdapRestoreDeletedAccount = new Guid("81039bb4-a226-e411-21ae-00248cfe5192");
        public static readonly Guid LdapRestoreDeletedComputer = new Guid("aec9f293-d626-e411-21ae-00248cfe5192");
        public static readonly Guid LdapRestoreDeletedGroup = new Guid("b63f288c-b526-e411-21ae-00248cfe5192");
        public static readonly Guid LdapSynchronizeDeletedAccounts = new Guid("f35e18cb-2422-e411-7d82-60d819b5ce8f");
        public static readonly Guid LdapSynchronizeDeletedComputers = new Guid("8397250d-2622-e411-7d82-60d819b5ce8f");
        public static readonly Guid LdapSynchronizeDeletedGroups = new Guid("96699e2a-b720-e411-7c82-60d819b5ce8f");
        public static readonly Guid LdapSynchronizeExistingAccount = new Guid("df71b2f9-13fd-e311-6883-00248cfe5192");
        public static readonly Guid LdapSynchronizeExistingComputer = new Guid("74870dbe-5dfc-e311-6883-00248cfe5192");
        public static readonly Guid LdapSynchronizeExistingGroup = new Guid("66cd314d-c5fa-e311-109b-00248cfe5192");
        public static readonly Guid LdapSynchronizeNewAccount = new Guid("078d3e02-fc0c-e411-2dab-00248cfe5192");
        public static readonly Guid LdapSynchronizeNewComputer = new Guid("8b6584e0-450e-e411-2dab-00248cfe5192");
        public static readonly Guid LdapSynchronizeNewGroup = new Guid("b28b66c8-a310-e411-2dab-00248cfe5192");

        public static readonly Guid LicenseMaintenanceExpirationNotice =
            new Guid("6d430a80-20c9-41cb-bc95-f90a937b0eb7");

        public static readonly Guid LicenseModelChanged = new Guid("7b40dd5e-ade5-4158-976e-5daab779cb0a");
        public static readonly Guid LicenseModelDiscontinued = new Guid("a49575b7-766d-44a6-8497-e0dadcd92934");

        public static readonly Guid LicenseProvisionExpirationNotice =
            new Guid("9ace3743-6cd8-4132-a23f-f0bd13e9f36e");

        public static readonly Guid LicenseRequirementConfirmation =
            new Guid("41dd2ea0-8f63-4746-9c74-041211c9caa9");

        public static readonly Guid LicenseSkuIsAmbiguous = new Guid("5334cd82-c08c-4ca2-b5e7-82cb4afc82e2");

        public static readonly Guid LicenseTypeDoesNotMatchCatalog =
            new Guid("28647527-7827-4a5b-9d9c-d2c480c3d813");

        public static readonly Guid LicenseValidityExpirationNotice =
            new Guid("c9041563-4184-4e9a-bc03-9676fe0eff35");

        public static readonly Guid ManuallyRemindDecidersOfOpenApprovals =
            new Guid("aa3bbe35-bc2f-4c98-b5a8-6719940f913b");

        public static readonly Guid ReleaseCatalogs = new Guid("a36dcdc6-902a-e311-e997-00248cfe51b9");

        public static readonly Guid ReportUnprocessedApprovals = new Guid("6795be4a-8210-477e-862b-1636a319abb9");

        public static readonly Guid RetireCatalogs = new Guid("50fb3459-912a-e311-e997-00248cfe51b9");
        /// <summary>
        /// RetireOperationalServices and SetReleasedServicesOperational each have separate,
        /// distinct Guids for their ServiceBundles, ServiceGroups and ServiceSets variants.
        /// </summary>
        public static readonly Guid RetireOperationalServices = new Guid("7ac51523-aafe-4cf4-8363-362529c31f05");

        public static readonly Guid RetireOperationalServicesServiceBundles =
            new Guid("befd2370-dcbb-4bfd-911a-7fd91dbab157");

        public static readonly Guid RetireOperationalServicesServiceGroups =
            new Guid("9b443d70-e29a-4fb0-8577-fd5aec0b10d2");

        public static readonly Guid RetireOperationalServicesServiceSets =
            new Guid("384975fb-a3f2-4cea-9689-bbdf5aefc373");

        public static readonly Guid SetOracleInstanceOwnershipBasedOnItsSystem =
            new Guid("d3c07bc1-11d2-e411-6782-c86000ce6141");

        public static readonly Guid SetReleasedServicesOperational = new Guid("b10010fb-a8ad-4783-9f4c-30074a486417");

        public static readonly Guid SetReleasedServicesOperationalServiceBundles =
            new Guid("6a6d1fa7-7bf5-43ec-ae09-60f52e9f40be");

        public static readonly Guid SetReleasedServicesOperationalServiceGroups =
            new Guid("cc7f4bba-1784-4f11-941f-bd70d0f38f83");

        public static readonly Guid SetReleasedServicesOperationalServiceSets =
            new Guid("1480cea4-e258-48ab-b5d7-ff568898135a");

        public static readonly Guid SoftwareTemplateDiscontinued = new Guid("daa9b373-3acd-4088-b73a-abb0dc9665a4");
        public static readonly Guid SoftwareTemplateUpdateApplied = new Guid("f81ef16b-aa50-469c-ae0c-7218bf51945a");
        public static readonly Guid SoftwareTemplateUpdateAvailable = new Guid("1773f203-07ce-4a67-9230-eb4dcc3a1b0e");

        #endregion

        /// <summary>
        /// Registers one event context for ruleObjectId whose items pair typeId with each id in
        /// objectIds. Nothing is returned and no failure is reported. A missing worker means
        /// nothing is registered, and any exception is discarded. That includes the
        /// ArgumentNullException that Select throws when objectIds is passed as null. An empty
        /// objectIds still registers a context with no items. Example: Invoke(ruleId, typeId, a, b)
        /// registers one context holding two items, (typeId, a) and (typeId, b).
        /// </summary>
        public static void Invoke(Guid ruleObjectId, Guid typeId, params Guid[] objectIds)
        {
            try
            {
                // GetWorker returns a plain object. The as cast yields null instead of throwing
                // when that object is not an IComplianceRuleEventService, and the null-conditional
                // call below relies on this.
                var proxy =
                    EngineProxy.GetWorker(typeof(IComplianceRuleEventService)) as IComplianceRuleEventService;
                var context = new EventContextDTO(ruleObjectId);
                // Select is lazy, so DateTime.UtcNow is read once per item as AddRange enumerates
                // the sequence. Items from one call can therefore carry slightly different UTC
                // timestamps. The last EventItem argument is always null here.
                context.Items.AddRange(
                    objectIds.Select(id => new EventItem(typeId, id, DateTime.UtcNow, null)));

                // The call only happens when a worker was found; when the proxy is null it is
                // skipped without any signal to the caller.
                proxy?.RegisterEvent(context);
            }
            catch (Exception) { }
        }
        #region unterstützende Methoden

        /// <summary>
        /// Republishes a rule by disabling it and then enabling it again through the same worker.
        /// Unlike Invoke, this method reports its outcome. It returns false with a message when no
        /// worker is available and true with no message on success. If anything throws, it returns
        /// the caught exception together with a message naming the rule id.
        /// </summary>
        public static GenericResult Publish(Guid ruleObjectId)
        {
            try
            {
                var proxy =
                    EngineProxy.GetWorker(typeof(IComplianceRuleEventService)) as IComplianceRuleEventService;
                if (proxy == null)
                    return new GenericResult(false, "Worker for ComplianceRuleEventService could not be loaded.");
                // Disable has to come first so that the rule ends up enabled; in the reverse
                // order, a successful pair of calls would leave it disabled. If EnableRule throws
                // after DisableRule has returned, the catch below turns that into a failed result
                // and no further call is made.
                proxy.DisableRule(ruleObjectId);
                proxy.EnableRule(ruleObjectId);
                return new GenericResult(true, null);
            }
            catch (Exception ex)
            {
                return new GenericResult(ex, $"Publishing of CR {ruleObjectId} failed.");
            }
        }

        #endregion

    }
}
