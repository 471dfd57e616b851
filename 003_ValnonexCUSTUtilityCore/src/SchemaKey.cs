/*
 * Each SchemaKey records a schema name, a SchemaContext, a display caption and the class names the
 * schema provides. The static KnownKeys property builds a catalogue of these records on its first
 * read and keeps it in the static _list field for later reads. The catalogue is a SortedList keyed
 * by name, and its keys compare ordinally without regard to case. Entries are created through the
 * nested List.Add, which passes its arguments on to the four-argument constructor, so the
 * constructor's caption fallback and its params handling of classes apply to every catalogue
 * entry. The parameterless constructor leaves all four fields at their defaults, for callers that
 * fill them in afterwards.
 */
using System;
using System.Collections.Generic;

namespace Valnonex.CUSTUtility.Core
{
    /// <summary>
    /// Describes a known schema by its name, context, caption and provided classes.
    /// </summary>
    public class SchemaKey
    {
        /// <summary>
        /// Gets the Schemas Name.
        /// </summary>
        public string Name;

        /// <summary>
        /// Gets the type of the schema, e. g. MarketplaceUtility.
        /// </summary>
        public SchemaContext Context;

        /// <summary>
        /// Gets the Schemas Display Name.
        /// </summary>
        public string Caption;

        /// <summary>
        /// Gets the classes the schema provides.
        /// </summary>
        public string[] Classes;

        /// <summary>
        /// Instantiates a new <see cref="SchemaKey"/>.
        /// </summary>
        public SchemaKey()
        {
        }

        /// <summary>
        /// Instantiates a new <see cref="SchemaKey"/>.
        /// </summary>
        /// <param name="name">The schema name.</param>
        /// <param name="context">The Schema-Type, e. g. MarketplaceUtility.</param>
        /// <param name="caption">The schemas caption.</param>
        /// <param name="classes">The classes of the provided schema.</param>
        public SchemaKey(string name, SchemaContext context, string caption, params string[] classes)
        {
            // Name is stored as given, with no check. When the instance is created through
            // List.Add, the same string is also used as the catalogue key.
            this.Name = name;
            this.Context = context;
            // A null, empty or whitespace-only caption falls back to the name with each underscore
            // turned into a space: name "MPL_Utility_DbLog" with caption "" gives "MPL Utility
            // DbLog". A non-blank caption is kept as written. On the fallback path Replace is
            // called on name, so a null name there throws NullReferenceException.
            this.Caption = string.IsNullOrWhiteSpace(caption) ? name.Replace('_', ' ') : caption;
            // Because classes is a params array, a call that passes no class names stores an empty
            // array rather than null. A caller that passes an array of its own shares that same
            // array with this instance.
            this.Classes = classes;
        }

        /// <summary>
        /// Shared by every caller in the process. It stays null until KnownKeys is first read, and
        /// from then on it holds the filled catalogue.
        /// </summary>
        private static List _list;

        /// <summary>
        /// Gets a prepared <see cref="List"/> of known <see cref="SchemaKey"/>s.
        /// </summary>
        public static List KnownKeys
        {
            // The property has no setter, so the catalogue held in _list can only be replaced from
            // inside this class.
            get
            {
                // The getter fills a local variable first and assigns the static field only at the
                // end. This means _list is only ever set to a list that already holds all entries.
                var lst = _list;
                // The catalogue is built only while _list is still null. Once it is set, the
                // stored instance is returned without rebuilding.
                if (lst == null)
                {
                    // OrdinalIgnoreCase makes both lookup and sort order case-insensitive, so
                    // KnownKeys["mpl_utility_core"] finds the entry added as "MPL_Utility_Core".
                    // Characters are compared by code after case folding, so "." sorts before
                    // digits and letters and "_" sorts after all letters. For example,
                    // "CUST.Utility" precedes "CUST8MAN", and "CUST_DB" comes after "CUSTZISS".
                    lst = new List(StringComparer.OrdinalIgnoreCase);
                    // Each call goes through List.Add, which writes through the indexer. As a
                    // result, the written order of these calls has no effect on the final order,
                    // and a repeated name would replace the earlier entry instead of throwing.
                    // None of these calls passes a blank caption, so the constructor's underscore
                    // fallback is never used for catalogue entries.
                    lst.Add("ActivityToCustomForm", SchemaContext.MarketplaceApp, "Activity to Custom-Form");
                    lst.Add("AppSphere", SchemaContext.MarketplaceApp, "AppSphere");
                    lst.Add("AttachmentCounter", SchemaContext.MarketplaceUtility, "Attachment-Counter");
                    lst.Add("AttachmentSearch", SchemaContext.MarketplaceApp, "Attachment-Search");
                    lst.Add("C4IT", SchemaContext.PartnerProject, "Northwind Consulting");
                    lst.Add("CalculateTicketSLA", SchemaContext.MarketplaceApp, "Calculate Ticket-SLA");
                    lst.Add("Centennial", SchemaContext.MarketplaceApp, "Centennial Connector");
                    lst.Add("ChangeObjectValue", SchemaContext.MarketplaceApp, "Change Object-Value");
                    lst.Add("ChangeObjectValueExt", SchemaContext.MarketplaceApp, "Change Object-Value Extended");
                    lst.Add("CheckCertificateActivity", SchemaContext.MarketplaceUtility, "Check Certificate Activity");
                    lst.Add("ControlWare", SchemaContext.CustomerProject, "Bluefield Systems");
                    lst.Add("CopyObjects", SchemaContext.MarketplaceApp, "Copy Objects");
                    lst.Add("CreateIncidentByUrl_WM", SchemaContext.MarketplaceApp,"Create Incident by URL for WM");
                    lst.Add("CreateNewObject", SchemaContext.MarketplaceApp, "Create New Object");
                    lst.Add("CreateUserWithAccount", SchemaContext.MarketplaceApp, "Create User with Account");
                    lst.Add("CurrencyRatesDataProvider", SchemaContext.MarketplaceApp, "Currency-Rates Data-Provider");
                    lst.Add("CUST.Portal.ServiceRecipientRestriction", SchemaContext.MarketplaceApp, "Portal-Service Recipient-Restriction");
                    lst.Add("CUST.Portal.ShowCatDesc", SchemaContext.MarketplaceApp, "Show Category-Descriptions");
                    lst.Add("CUST.Portal.TechnicalTarget", SchemaContext.MarketplaceApp, "Adjust Technical-Target Selection");
                    // Captions are not unique: this entry and the MPL_Utility and MPL_Utility_Core
                    // entries all use "Core", and "Schema-Transfer" appears under three names.
                    // Only the name identifies an entry.
                    lst.Add("CUST.Utility", SchemaContext.MarketplaceUtility, "Core");
                    lst.Add("CUST.WFWS", SchemaContext.MarketplaceApp, "Workflow Webservices");
                    lst.Add("CUST8MAN", SchemaContext.MarketplaceApp, "8MAN Connector");
                    lst.Add("CUSTADK", SchemaContext.CustomerProject, "Harbor Health Services");
                    lst.Add("CUSTAKQ", SchemaContext.CustomerProject, "Quill Partners");
                    lst.Add("CUSTAssistance", SchemaContext.MarketplaceApp, "Portal Assistance Extension");
                    lst.Add("CUSTBarcodeLabels", SchemaContext.MarketplaceApp, "Barcode Labels");
                    lst.Add("CUSTBLOG", SchemaContext.InternalProject, "CUST Blog");
                    lst.Add("CUSTCascDel", SchemaContext.MarketplaceUtility, "Cascading Deletion");
                    lst.Add("CUSTCENIT", SchemaContext.CustomerProject, "Vertex Works");
                    lst.Add("CUSTCLMS", SchemaContext.CustomerProject, "Fictia Insurance CLMS");
                    lst.Add("CUSTCreateIncidentByUrl", SchemaContext.MarketplaceApp, "Create Incident by URL");
                    lst.Add("CUSTDBST", SchemaContext.CustomerProject, "Railcom Services");
                    lst.Add("CUSTDBST_ChargingManager", SchemaContext.CustomerProject, "Railcom Services Charging Manager");
                    lst.Add("CUSTDFS", SchemaContext.CustomerProject, "Skyway Control");
                    lst.Add("CUSTEGLV", SchemaContext.CustomerProject, "Riverbend Utilities");
                    lst.Add("CUSTEMC", SchemaContext.MarketplaceApp, "Enterprise-Manager Connector");
                    lst.Add("CUSTEWN", SchemaContext.CustomerProject, "Polar Power");
                    lst.Add("CUSTFDAT", SchemaContext.CustomerProject, "Tomorrowbytes");
                    lst.Add("CUSTGF", SchemaContext.CustomerProject, "Alder Industries");
                    lst.Add("CUSTHL", SchemaContext.CustomerProject, "Meadow Dairy");
                    lst.Add("CUSTHNE", SchemaContext.CustomerProject, "Catalog House");
                    lst.Add("CUSTHOH", SchemaContext.CustomerProject, "Textile Testing Labs");
                    lst.Add("CUSTIBM", SchemaContext.CustomerProject, "Bigiron Corp");
                    lst.Add("CUSTIBMCHN", SchemaContext.CustomerProject, "Bigiron Corp Changes-Interface");
                    lst.Add("CUSTIBMOSMQ", SchemaContext.CustomerProject, "Bigiron Corp OSMQ-Interface");
                    lst.Add("CUSTIBMSWISSCOM", SchemaContext.CustomerProject, "Bigiron Corp Telco-Interface");
                    lst.Add("CUSTIDMC", SchemaContext.CustomerProject, "Chemora");
                    lst.Add("CUSTIFX", SchemaContext.CustomerProject, "Siliconia");
                    lst.Add("CUSTIFXArchiving", SchemaContext.CustomerProject, "Siliconia Archiving");
                    lst.Add("CUSTJEN", SchemaContext.CustomerProject, "Opticon Shared Services");
                    lst.Add("CUSTKAN", SchemaContext.CustomerProject, "Laundrix");
                    lst.Add("CUSTKANUUX", SchemaContext.CustomerProject, "Laundrix UUX");
                    lst.Add("CUSTKDA", SchemaContext.Unspecified, "CUST KDA");
                    lst.Add("CUSTKLE", SchemaContext.Unspecified, "CUST KLE");
                    lst.Add("CUSTKLU", SchemaContext.CustomerProject, "Lakeside Region");
                    lst.Add("CUSTKMail", SchemaContext.Unspecified, "CUST KMail");
                    lst.Add("CUSTKNV", SchemaContext.CustomerProject, "Book Distribution Partners");
                    lst.Add("CUSTKVB", SchemaContext.CustomerProject, "Regional Physicians Association");
                    lst.Add("CUSTKWS", SchemaContext.CustomerProject, "Seedfield Breeding");
                    lst.Add("CUSTKWS2", SchemaContext.CustomerProject, "Seedfield Breeding 2");
                    lst.Add("CUSTLG", SchemaContext.CustomerProject, "Greenhouse Cooperative");
                    lst.Add("CUSTLHE", SchemaContext.CustomerProject, "Capital City Administration");
                    lst.Add("CUSTLRAKA", SchemaContext.CustomerProject, "District Office West");
                    lst.Add("CUSTLW", SchemaContext.Unspecified, "CUST LW");
                    lst.Add("CUSTM42", SchemaContext.CustomerProject, "Valnonex");
                    lst.Add("CUSTM42.RegisterNewBpmnWorkflow", SchemaContext.MarketplaceApp, "Register New BPMN Workflow");
                    lst.Add("CUSTM42AdvancedSearch", SchemaContext.MarketplaceApp, "Advanced Search");
                    lst.Add("CUSTM42CopyService", SchemaContext.MarketplaceApp, "Copy Service");
                    lst.Add("CUSTM42CoRuTester", SchemaContext.MarketplaceUtility, "Compliance-Rule Tester");
                    lst.Add("CUSTM42DocumentationPackage", SchemaContext.MarketplaceUtility, "Documentation Package");
                    lst.Add("CUSTM42GarbageCollector", SchemaContext.MarketplaceUtility, "Garbage-Collector");
                    lst.Add("CUSTM42SimpleHistory", SchemaContext.MarketplaceApp, "Simple History");
                    lst.Add("CUSTM42ST", SchemaContext.MarketplaceUtility, "Schema-Transfer");
                    lst.Add("CUSTM42WSServiceDesk", SchemaContext.MarketplaceApp, "Service-Desk Webservice");
                    lst.Add("CUSTMF", SchemaContext.Unspecified, "CUST MF");
                    lst.Add("CUSTMKK", SchemaContext.CustomerProject, "Valley District");
                    lst.Add("CUSTMobileApproval", SchemaContext.MarketplaceApp, "Mobile Approval");
                    lst.Add("CUSTMPD", SchemaContext.CustomerProject, "Printworks Media");
                    lst.Add("CUSTMPL.LandeskConnector", SchemaContext.MarketplaceApp, "Landesk Connector");
                    lst.Add("CUSTMPT", SchemaContext.CustomerProject, "Gearline Drives");
                    lst.Add("CUSTMRP", SchemaContext.CustomerProject, "Gearline Regio-Portal");
                    lst.Add("CUSTMSH", SchemaContext.CustomerProject, "Broadcast IT Partners");
                    // The caption with two spaces is stored exactly as written. The blank-caption
                    // check only replaces null, empty or all-whitespace captions and does not
                    // normalise inner spacing.
                    lst.Add("CUSTMWG", SchemaContext.Unspecified, "CUST  MWG");
                    lst.Add("CUSTMyWorkspaceConnector", SchemaContext.MarketplaceApp, "MyWorkspace Connector");
                    lst.Add("CUSTMZ", SchemaContext.CustomerProject, "Regional Daily News");
                    lst.Add("CUSTOBU", SchemaContext.CustomerProject, "Old Town Booksellers");
                    lst.Add("CUSTOD", SchemaContext.Unspecified, "Sample Fittings");
                    lst.Add("CUSTODU", SchemaContext.CustomerProject, "Sample Fittings");
                    lst.Add("CUSTOS", SchemaContext.CustomerProject, "Runbook Partners");
                    lst.Add("CUSTOSSV", SchemaContext.Unspecified, "OSSV");
                    lst.Add("CUSTP3G", SchemaContext.CustomerProject, "Engineering Trio");
                    lst.Add("CUSTPLAG", SchemaContext.CustomerProject, "Processline");
                    lst.Add("CUSTProjects", SchemaContext.Unspecified, "Projects");
                    lst.Add("CUSTPUMA", SchemaContext.CustomerProject, "Sprintwear");
                    lst.Add("CUSTPXC", SchemaContext.CustomerProject, "Firebird Connectors");
                    lst.Add("CUSTRBGV", SchemaContext.CustomerProject, "Alpine Data Center");
                    lst.Add("CUSTResetPassword", SchemaContext.MarketplaceApp, "Reset Password");
                    lst.Add("CUSTRHS", SchemaContext.CustomerProject, "Riverfreight Logistics");
                    lst.Add("CUSTRRZ", SchemaContext.CustomerProject, "Alpine Data Center");
                    lst.Add("CUSTRSH", SchemaContext.CustomerProject, "Staffing Example Agency");
                    lst.Add("CUSTRUV", SchemaContext.CustomerProject, "Fictia Insurance");
                    lst.Add("CUSTRWTH", SchemaContext.CustomerProject, "Polytechnic Institute");
                    lst.Add("CUSTSchemaTransfer", SchemaContext.MarketplaceUtility, "Schema-Transfer");
                    lst.Add("CUSTSDHub", SchemaContext.MarketplaceApp, "Service-Desk Hub");
                    lst.Add("CUSTSGFS", SchemaContext.CustomerProject, "Steelmill Example");
                    lst.Add("CUSTSPB", SchemaContext.CustomerProject, "Savings Cooperative");
                    lst.Add("CUSTSystemMonitoring", SchemaContext.MarketplaceApp, "System Monitoring");
                    lst.Add("CUSTTEAG", SchemaContext.CustomerProject, "Midland Utilities");
                    lst.Add("CUSTWINDM", SchemaContext.Unspecified, "WINDM");
                    lst.Add("CUSTWNDM", SchemaContext.CustomerProject, "Flexopack Machinery");
                    lst.Add("CUSTWNP", SchemaContext.Unspecified, "WNP");
                    lst.Add("CUSTWUH", SchemaContext.Unspecified, "WUH");
                    lst.Add("CUSTZISS", SchemaContext.CustomerProject, "Fictia Insurance ZISS");
                    lst.Add("CUST_DB", SchemaContext.CustomerProject, "Railcom Services");
                    lst.Add("CUST_RENVILIO_LCM", SchemaContext.Platform, "License Manager");
                    lst.Add("CUST_RENVILIO_RPR", SchemaContext.Unspecified, "RPR");
                    lst.Add("DownloadAction", SchemaContext.MarketplaceApp, "Download-Action");
                    lst.Add("DPW", SchemaContext.Unspecified, "DPW");
                    lst.Add("DSMConnector", SchemaContext.MarketplaceApp, "DSM7 Connector");
                    lst.Add("DynamicApprovalWorkflow", SchemaContext.MarketplaceUtility, "Dynamic Approval-Workflow");
                    lst.Add("EditUserProfile", SchemaContext.MarketplaceApp, "Edit User-Profile");
                    lst.Add("EVONIK", SchemaContext.CustomerProject, "Chemora");
                    lst.Add("GDIEActions", SchemaContext.MarketplaceUtility, "GDIE Actions");
                    lst.Add("HolidaysDataProvider", SchemaContext.Unspecified, "Holidays Data-Provider");
                    lst.Add("IBMSCOUT", SchemaContext.CustomerProject, "Bigiron Corp SCOUT-Interface");
                    lst.Add("IBM_Common", SchemaContext.CustomerProject, "Bigiron Corp Common");
                    lst.Add("IBS", SchemaContext.Unspecified, "IBS");
                    lst.Add("ISS", SchemaContext.InternalProject, "ISS");
                    lst.Add("KWS", SchemaContext.CustomerProject, "Seedfield Breeding");
                    lst.Add("M42JS", SchemaContext.Unspecified, "M42JS");
                    lst.Add("MAGNA_Powertrain", SchemaContext.CustomerProject, "Gearline Drives");
                    lst.Add("MailApproval", SchemaContext.MarketplaceApp, "Mail Approval");
                    lst.Add("MailRobotExt", SchemaContext.MarketplaceApp, "Mail-Robot Extension");
                    lst.Add("ValnonexCUSTSendEmail", SchemaContext.MarketplaceApp, "Send E-mail");
                    lst.Add("ValnonexCUSTSendEmailUUX", SchemaContext.MarketplaceApp, "Send E-mail UUX");
                    lst.Add("MPLApps.CopyObjects", SchemaContext.MarketplaceApp, "Copy Objects");
                    lst.Add("MPLApps.ESC", SchemaContext.Unspecified, "Apps.ESC");
                    lst.Add("MPLCheckCertificateActivity", SchemaContext.MarketplaceUtility, "Check Certificate Activity");
                    lst.Add("MPLFirescopeConnector", SchemaContext.MarketplaceApp, "Firescope Connector");
                    lst.Add("MPLTranslator", SchemaContext.MarketplaceApp, "Translator");
                    lst.Add("MPL_Apps_CopyObjects", SchemaContext.MarketplaceApp, "Copy Objects");
                    lst.Add("MPL_CascDel", SchemaContext.MarketplaceUtility, "Cascading Deletion");
                    lst.Add("MPL_JiraConnector", SchemaContext.MarketplaceApp, "Jira Connector");
                    lst.Add("MPL_SchemaTransfer", SchemaContext.MarketplaceUtility, "Schema-Transfer");
                    lst.Add("MPL_SolMan", SchemaContext.MarketplaceApp, "SAP Solution-Manager Connector");
                    lst.Add("MPL_Ticketing", SchemaContext.MarketplaceApp, "Ticketing");
                    lst.Add("MPL_Time-Tracking", SchemaContext.MarketplaceApp, "Time-Tracking");
                    lst.Add("MPL_Utility", SchemaContext.MarketplaceUtility, "Core");
                    // This is the first entry with a trailing argument. Extra strings after the
                    // caption become the Classes array, which here holds one name. Entries without
                    // such strings get an empty Classes array.
                    lst.Add("MPL_Utility_CascDel", SchemaContext.MarketplaceUtility, "Cascading Deletion", "CUSTM42DeletionClassBase");
                    lst.Add("MPL_Utility_Core", SchemaContext.MarketplaceUtility, "Core", "MPLProjectSettings");
                    lst.Add("MPL_Utility_DbLog", SchemaContext.MarketplaceUtility, "Database-Logging");
                    lst.Add("MPL_Utility_SchemaDoc", SchemaContext.MarketplaceUtility, "Schema-Documentation");
                    lst.Add("MPL_Utility_WAC", SchemaContext.MarketplaceUtility, "Workflow-Activity Cloud");
                    lst.Add("ObjectTemplate", SchemaContext.MarketplaceApp, "Object-Template");
                    lst.Add("OpenURL", SchemaContext.MarketplaceApp, "Open URL");
                    lst.Add("PG", SchemaContext.Unspecified, "PG");
                    // Although written after "PG", this entry is stored at its sorted position,
                    // between MPL_JiraConnector and MPL_SchemaTransfer, because "J" < "P" < "S"
                    // under the ordinal comparison.
                    lst.Add("MPL_Platform_Convenience", SchemaContext.MarketplaceUtility, "Platform Convenience", "PLCVImplicitRelation");
                    lst.Add("Preh", SchemaContext.CustomerProject, "Dashboard Electronics");
                    lst.Add("SchemaDoc", SchemaContext.MarketplaceUtility, "Schema-Documentation");
                    lst.Add("SchemaViewer", SchemaContext.MarketplaceUtility, "SchemaViewer");
                    lst.Add("ServiceDesk_Webservice", SchemaContext.MarketplaceApp, "Service-Desk Webservice");
                    lst.Add("SetVisibility", SchemaContext.MarketplaceApp, "Set Visibility");
                    lst.Add("ShowTypeReport", SchemaContext.MarketplaceUtility, "Show Type-Report");
                    lst.Add("StatusChanger", SchemaContext.MarketplaceApp, "Status Changer");
                    // The two class names after the caption give a Classes array of length 2, in
                    // the order written. Only this entry and those for MPL_Utility_CascDel,
                    // MPL_Utility_Core and MPL_Platform_Convenience have a non-empty Classes
                    // array.
                    lst.Add("MPL_Transport_Operations", SchemaContext.MarketplaceUtility, "Transport Operations", "PLTOItemKind", "PLTOSelectionDescriptor");
                    lst.Add("UncAttachmentsControl", SchemaContext.MarketplaceApp, "UNC Attachments Control");
                    lst.Add("WorkflowStarter", SchemaContext.MarketplaceApp, "WorkflowStarter");
                    // The field is assigned only after every entry is in place, and later reads
                    // return this same instance. Because it is a mutable SortedList, entries added
                    // or removed through KnownKeys are seen by every later reader.
                    _list = lst;
                }
                // On the building path this returns the freshly filled local list; otherwise it
                // returns the instance already stored in _list.
                return lst;
            }
        }

        /// <summary>
        /// Additional class to the <see cref="SortedList{TKey, TValue}"/> that provides the Add(name, Context, Caption, classes) method.
        /// </summary>
        public class List : SortedList<string, SchemaKey>
        {
            /// <summary>
            /// Instantiates a new <see cref="List"/>.
            /// </summary>
            public List(IComparer<string> comparer) : base(comparer)
            {
            }

            /// <summary>
            /// Adds a new <see cref="SchemaKey"/>.
            /// </summary>
            /// <param name="name">The name of the schema.</param>
            /// <param name="context">The context of the schema.</param>
            /// <param name="caption">The caption of the schema.</param>
            /// <param name="classes">Zero or more classes <i>provided</i> by the schema.</param>
            public void Add(string name, SchemaContext context, string caption, params string[] classes)
            {
                // Assigning through the indexer either inserts a new key at its sorted position or
                // overwrites the value for an existing key. Keys are matched with the list's
                // comparer, so in KnownKeys "ABC" and "abc" count as the same key. SortedList.Add
                // would instead throw ArgumentException on a duplicate. A null name throws, either
                // in the constructor or in the indexer, so nothing is stored for it.
                this[name] = new SchemaKey(name, context, caption, classes);
            }
        }
    }
}
