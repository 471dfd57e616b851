// Stand-in for the application platform: the service desk settings of the global configuration under the name the service manager uses (values from Stubs.StubSettings; ServiceDeskConfigurationInfo extends it).
using System;

namespace talnerex.SPS.Utility.GlobalConfiguration
{
    public class ServiceDeskConfigurationAttributes : ConfigurationSection
    {
        public Guid DefaultCategoryTickets { get; private set; }
        public Guid DefaultCategoryIncidents { get; private set; }
        public Guid DefaultCategoryServiceRequests { get; private set; }
        public Guid DefaultCategoryProblems { get; private set; }
        public Guid DefaultCategoryChanges { get; private set; }
        public Guid DefaultCategoryTasks { get; private set; }
        public Guid DefaultResponsibleRoleTasks { get; private set; }
        public Guid DefaultChangeTemplate { get; private set; }
        public bool DisableIncidentRating { get; private set; }
        public bool EnableAutoAccepting { get; private set; }
        public bool InheritTaskOwnershipFromInitiator { get; private set; }
        public bool InheritTicketOwnershipFromInitiator { get; private set; }
        public bool KeepResponsibleRoleOnEmptyDefaultsFromChangedItem { get; private set; }
        public bool EnableTicketWizard { get; private set; }
        public bool TicketAndServiceRequestEnabled { get; private set; }
        public int DaysAllowedToReopenClosedTicket { get; private set; }
        public bool EnableKnowledgeBaseKeywordsOnlySearch { get; private set; }
        public bool EnableKnowledgeBaseSearchDuringTicketCreation { get; private set; }
        public bool EnableKnowledgeBaseSearchDuringTicketCreationServiceDesk { get; private set; }
        public string ExcludeComputersWhereStatusIn { get; private set; }
        public string ExcludeUsersWhereStatusIn { get; private set; }
        public bool UsePrefillAsset { get; private set; }

        public override void Reload()
        {
            DefaultCategoryTickets = Id("DefaultCategoryTickets");
            DefaultCategoryIncidents = Id("DefaultCategoryIncidents");
            DefaultCategoryServiceRequests = Id("DefaultCategoryServiceRequests");
            DefaultCategoryProblems = Id("DefaultCategoryProblems");
            DefaultCategoryChanges = Id("DefaultCategoryChanges");
            DefaultCategoryTasks = Id("DefaultCategoryTasks");
            DefaultResponsibleRoleTasks = Id("DefaultResponsibleRoleTasks");
            DefaultChangeTemplate = Id("DefaultChangeTemplate");
            DisableIncidentRating = Flag("DisableIncidentRating");
            EnableAutoAccepting = Flag("EnableAutoAccepting");
            InheritTaskOwnershipFromInitiator = Flag("InheritTaskOwnershipFromInitiator");
            InheritTicketOwnershipFromInitiator = Flag("InheritTicketOwnershipFromInitiator");
            KeepResponsibleRoleOnEmptyDefaultsFromChangedItem = Flag("KeepResponsibleRoleOnEmptyDefaultsFromChangedItem");
            EnableTicketWizard = Flag("EnableTicketWizard");
            TicketAndServiceRequestEnabled = Flag("TicketAndServiceRequestEnabled");
            DaysAllowedToReopenClosedTicket = Number("DaysAllowedToReopenClosedTicket");
            EnableKnowledgeBaseKeywordsOnlySearch = Flag("EnableKnowledgeBaseKeywordsOnlySearch");
            EnableKnowledgeBaseSearchDuringTicketCreation = Flag("EnableKnowledgeBaseSearchDuringTicketCreation");
            EnableKnowledgeBaseSearchDuringTicketCreationServiceDesk = Flag("EnableKnowledgeBaseSearchDuringTicketCreationServiceDesk");
            ExcludeComputersWhereStatusIn = Text("ExcludeComputersWhereStatusIn");
            ExcludeUsersWhereStatusIn = Text("ExcludeUsersWhereStatusIn");
            UsePrefillAsset = Flag("UsePrefillAsset");
        }
    }
}
