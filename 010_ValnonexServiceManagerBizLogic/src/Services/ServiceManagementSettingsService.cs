/*
 * Turns the UI items tied to tickets and service requests on or off by writing flags into stored
 * records. SetEnabledTicketAndServiceRequest and SetEnabledEqmRelated pass each fixed record ID to
 * SetEnabled, SetPickup or SetDialogCreation with isEnabled or its inverse, so one group of items
 * is active when the feature is on and a second group when it is off. Each helper loads its record
 * or pickup table, changes one field per record and writes it back, with one update per call. The
 * helpers are protected virtual, so a subclass can replace how each write is done.
 */
using System;
using System.Linq;
using Valnonex.Common.Extensions;
using Valnonex.Contracts.ServiceManagement.ServiceContracts;
using talnerex.SPS.DataLayer;
using talnerex.SPS.DataLayer.Security;

namespace Valnonex.ServiceManager.BizLogic.Services
{
    public class ServiceManagementSettingsService : IServiceManagementSettingsService
    {
        /// <summary>
        /// Class names passed to SetEnabled as the table name, so a record ID must belong to the
        /// class it is paired with below.
        /// </summary>
        private const string PrdNavigationClass = "PDRNavigationItemClassBase";
        private const string PdrActionClassBase = "PDRActionClassBase";
        private const string PdrContentWidgetClassBase = "PDRContentWidgetClassBase";

        /// <summary>
        /// In case when ticket and service request is disabled, need to hide all these actions
        /// and content widget on the right side of ticket view dialog and IM navigation section
        /// </summary>
        public void SetEnabledTicketAndServiceRequest(bool isEnabled)
        {
            var imNavItemIdForChanges = new Guid("50984803-48ff-e611-e282-7824af3d4067");
            var imNavItemIdForIncidents = new Guid("74822efc-47ff-e611-e282-7824af3d4067");
            var imNavItemIdForScheduledTasks = new Guid("7b37775e-e4f9-e611-e282-7824af3d4067");
            var imNavItemIdForServiceRequests = new Guid("e61b9304-1ce1-e511-dd9b-74d02b9d869c");
            var createIncidentFromTicketViewActionId = new Guid("39643b5c-cb08-e711-e682-60e327035d31");
            var webFormIncidentActionId = new Guid("7ef6f016-8d09-e711-e682-60e327035d31");
            var createIncidentFromTicketViewContextActionId = new Guid("d55d9132-0604-e711-e582-60e327035d31");
            var createTicketShowDialogActionId = new Guid("9b0fddab-3d15-e711-ec82-60e327035d31");
            var openIncidentMessageProposalsActionId = new Guid("aff58c47-234c-e711-f586-7824af394f88");
            var openIncidentMessageListActionId = new Guid("bfe691a8-4d50-e711-f586-7824af394f88");
            var openTicketRelatedActivitiesActionId = new Guid("b9691000-edbc-e811-689c-8c89a584d876");
            var showTicketRelatedApplicableKnowledgeActionId = new Guid("0b09e81a-edbc-e811-689c-8c89a584d876");
            var opInMBViewTicketCommunicationsActionId = new Guid("5950577e-a1c1-e811-699c-8c89a584d876");
            var makeThisDecisionActionId = new Guid("abe39be4-a1c1-e811-699c-8c89a584d876");
            var replyToCommunicationActionId = new Guid("12c5c1b9-f75a-e611-3983-7845c4089d11");
            var relatedIncidentsActionId = new Guid("876235c1-fca7-e611-2ab2-7824af9b4c8c");
            var publicCommunicationsActionId = new Guid("2c1ebb01-b89c-e511-6e89-00248cfe5192");
            var ticketViewTemplateId = new Guid("e733b354-8ff5-e011-ace1-0021974c3aef");

            // Items given isEnabled follow the setting, and items given !isEnabled work the other
            // way: with isEnabled true, the navigation items and most actions are enabled, while
            // the proposals, reply and related-incidents actions and the public communications
            // widget are disabled.
            SetEnabled(PrdNavigationClass, imNavItemIdForChanges, isEnabled);
            SetEnabled(PrdNavigationClass, imNavItemIdForScheduledTasks, isEnabled);
            SetEnabled(PrdNavigationClass, imNavItemIdForIncidents, isEnabled);
            SetEnabled(PdrActionClassBase, webFormIncidentActionId, isEnabled);
            SetEnabled(PdrActionClassBase, createIncidentFromTicketViewContextActionId, isEnabled);
            SetEnabled(PdrActionClassBase, createTicketShowDialogActionId, isEnabled);
            SetEnabled(PdrActionClassBase, openIncidentMessageListActionId, isEnabled);
            SetEnabled(PdrActionClassBase, openTicketRelatedActivitiesActionId, isEnabled);
            SetEnabled(PdrActionClassBase, showTicketRelatedApplicableKnowledgeActionId, isEnabled);
            SetEnabled(PdrActionClassBase, opInMBViewTicketCommunicationsActionId, isEnabled);
            SetEnabled(PdrActionClassBase, makeThisDecisionActionId, isEnabled);
            SetEnabled(PdrActionClassBase, openIncidentMessageProposalsActionId, !isEnabled);
            SetEnabled(PdrActionClassBase, replyToCommunicationActionId, !isEnabled);
            SetEnabled(PdrActionClassBase, relatedIncidentsActionId, !isEnabled);
            // Writes the TicketAndServiceRequestEnabled field of this configuration record instead
            // of the default Enabled field, so the setting itself is stored alongside the UI
            // changes.
            SetEnabled("SPSGlobalConfigurationClassServiceDesk", ticketViewTemplateId, isEnabled, "TicketAndServiceRequestEnabled");
            SetEnabled(PdrContentWidgetClassBase, publicCommunicationsActionId, !isEnabled);

            // These duplicated items are enabled only when tickets and service requests are disabled
            SetEnabled(PrdNavigationClass, imNavItemIdForServiceRequests, !isEnabled);
            // Receives !isEnabled like the service requests navigation item above, so these two
            // records are active only while the other ticket items are switched off.
            SetEnabled(PdrActionClassBase, createIncidentFromTicketViewActionId, !isEnabled);

            // With isEnabled false, SetPickup sets Hidden to 1 on these two rows, and with true it
            // sets Hidden back to 0.
            SetPickup("SPSGlobalConfigurationPickupTicketType",
                      new[]
                      {
                          new Guid("2daa3f72-3c0e-e711-ea82-60e327035d31"),
                          new Guid("2eaa3f72-3c0e-e711-ea82-60e327035d31")
                      }, isEnabled);

            SetPickup("SVCServiceLevelPickupTicketType", new[]
                                                         {
                                                             new Guid("d8f375bd-400e-e711-ea82-60e327035d31"),
                                                             new Guid("d9f375bd-400e-e711-ea82-60e327035d31")
                                                         }, isEnabled);

            // This pickup table is updated only when PickupBroker reports that it exists; the two
            // pickups above are updated without such a check.
            if (PickupBroker.Instance.PickupExists("SVMTaskAssignmentPickupTypes"))
            {
                SetPickup("SVMTaskAssignmentPickupTypes", new[]
                {
                    new Guid("dfc28b02-6cca-e911-b79c-d850e6420719"),
                    new Guid("e1c28b02-6cca-e911-b79c-d850e6420719")
                }, isEnabled);
            }

            // Gets !isEnabled, so with the feature off SetDialogCreation receives true and writes
            // Purpose 0 to this dialog.
            SetDialogCreation(new Guid("e2cd3177-e891-e511-6982-f079595b3ec7"), !isEnabled);

            // Runs last and applies the same isEnabled value to the service offer and fulfillment
            // task items.
            SetEnabledEqmRelated(isEnabled);
        }

        /// <summary>
        /// Enables the service offer actions and fulfillment task navigation items with isEnabled,
        /// and passes the inverse to the two service offer dialogs, the same pattern as the ticket
        /// items.
        /// </summary>
        private void SetEnabledEqmRelated(bool isEnabled)
        {
            var imNavItemIdForFulfillmentTasks = new Guid("ea83e1c9-5679-ea11-82bc-8c89a584d8da");
            var imNavItemIdForMyFulfillmentTasks = new Guid("d18725dd-5679-ea11-82bc-8c89a584d8da");
            var createServiceOfferFromTicketViewDialogId = new Guid("045d3c43-7f9e-ea11-ad84-0c9d921bfedc");
            var createServiceOfferShowDialogDialogId = new Guid("236685d9-949e-ea11-ad84-0c9d921bfedc");
            var createServiceOfferFromTicketViewActionId = new Guid("9ae5c1ce-a188-eb11-ba8d-8cec4ba7be1f");
            var createServiceOfferInCatalogActionId = new Guid("b3ee0708-a588-eb11-ba8d-8cec4ba7be1f");

            SetEnabled(PdrActionClassBase, createServiceOfferFromTicketViewActionId, isEnabled);
            SetEnabled(PdrActionClassBase, createServiceOfferInCatalogActionId, isEnabled);
            SetEnabled(PrdNavigationClass, imNavItemIdForFulfillmentTasks, isEnabled);
            SetEnabled(PrdNavigationClass, imNavItemIdForMyFulfillmentTasks, isEnabled);
            SetDialogCreation(createServiceOfferFromTicketViewDialogId, !isEnabled);
            SetDialogCreation(createServiceOfferShowDialogDialogId, !isEnabled);
        }

        protected virtual void SetDialogCreation(Guid dialogId, bool enabled)
        {
            // IsSecured.False is set on the request before Load and again on the loaded fragment
            // before Update.
            var fragmentRequest = new FragmentRequest("PDRContentWidgetClassDialog", dialogId) {IsSecured = IsSecured.False};
            fragmentRequest.Load();
            var fragment = fragmentRequest.SpsFragment;
            // Maps enabled true to Purpose 0 and false to Purpose 2; no other value is written.
            fragment["Purpose"] = enabled ? 0 : 2;
            fragment.IsSecured = IsSecured.False;
            fragment.Update();
        }

        protected virtual void SetPickup(string tableName, System.Collections.Generic.IEnumerable<Guid> itemIds, bool isVisible)
        {
            var pickupDataSet = PickupBroker.Instance.GetPickupDataForUpdate(tableName);
            var dataTable = pickupDataSet.Tables[tableName];

            // Builds one OR filter from the IDs, for example two IDs give "ID = 'a' OR ID = 'b'";
            // IDs with no row in the table match nothing and are passed over without error.
            var rows = dataTable.Select(itemIds.Select(i => $"ID = '{i}'").Join(" OR "));

            foreach (var row in rows)
            {
                // Hidden is the inverse of isVisible, stored as 1 for hidden and 0 for shown.
                row["Hidden"] = isVisible ? 0 : 1;
            }

            // Writes back the data set loaded by GetPickupDataForUpdate, so the Hidden values set
            // above are persisted together for this table.
            PickupBroker.Instance.UpdatePickupDataForTable(tableName, pickupDataSet);
        }

        protected virtual void SetEnabled(string tableName, Guid navItemId, bool isEnabled, string field = "Enabled")
        {
            // Loads the record by its ID in the given class, unsecured like SetDialogCreation.
            var fragmentRequest = new FragmentRequest(tableName, navItemId) {IsSecured = IsSecured.False};
            fragmentRequest.Load();
            var fragment = fragmentRequest.SpsFragment;
            // Writes the bool into the named field, by default Enabled; callers pass another name
            // where the flag lives in a different column.
            fragment[field] = isEnabled;
            fragment.IsSecured = IsSecured.False;
            fragment.Update();
        }
    }
}
