/*
 * Holds a fixed, in-code catalogue of configuration sections, each with a key, a display caption,
 * an optional comment and a list of attribute descriptors that say how a stored value is typed and
 * shown. The static KnownSections property builds the whole catalogue on first access and caches
 * it in a shared static field, so later callers get the same list instance. Each section's
 * attributes are filled through collection initializers on the nested list type, whose Add
 * overloads pick the value kind, unit, editability flag and boolean display style from the
 * argument types. Callers find a descriptor with GetAttribute and turn a raw stored string into
 * display text with Resolve, while PascalString turns a camel-case identifier into spaced words.
 */
namespace Valnonex.CUSTUtility.Core
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;

    public class SpsConfig
    {
        /// <summary>
        /// Cache behind KnownSections: null until the first read, then the built list. Because it
        /// is public and static, any code can replace or clear it; setting it back to null makes
        /// the next KnownSections read rebuild a fresh catalogue.
        /// </summary>
        public static List<SpsConfig> _sps;

        /// <summary>
        /// Attribute descriptors of this section. The constructor never sets it, so it is only
        /// filled by the object initializers inside KnownSections, which can reach this private
        /// field because they run inside the class; every section built there sets it.
        /// </summary>
        private SpsConfigAttribute.List _attributes = null;

        /// <summary>
        /// Section identifier given as the first constructor argument. It is matched by no code
        /// here; only attribute keys are searched, through GetAttribute.
        /// </summary>
        public string Key;

        /// <summary>
        /// Human-readable title of the section. Two sections built below share the same caption, so
        /// a caption alone does not single out one section.
        /// </summary>
        public string Caption;

        /// <summary>
        /// Optional explanatory text; stays null for every section whose constructor call passes
        /// only key and caption.
        /// </summary>
        public string Comment;

        /// <summary>
        /// Exposes the live descriptor list, not a copy, so adding to or removing from it changes
        /// the cached section that every later caller sees.
        /// </summary>
        public SpsConfigAttribute.List AllAttributes => _attributes;


        /// <summary>
        /// Case-insensitive lookup of a descriptor by key within this section only; returns null
        /// when the list is null or nothing matches, and the first match if two keys differ only in
        /// case. Example: GetAttribute("COMMANDTIMEOUT") on the connector section that declares
        /// "commandTimeout" still finds it.
        /// </summary>
        public SpsConfigAttribute GetAttribute(string key) => _attributes?.FirstOrDefault(a => string.Equals(a.Key, key, StringComparison.OrdinalIgnoreCase));


        /// <summary>
        /// Private, so sections can only be created inside this class, which keeps the catalogue
        /// limited to the entries that KnownSections defines.
        /// </summary>
        private SpsConfig(string key, string caption, string comment = null)
        {
            Key = key;
            Caption = caption;
            Comment = comment;
        }

        /// <summary>
        /// Lazily builds the catalogue: the first read fills the static list, and each later read
        /// returns that same instance without rebuilding. The order of Add calls below is the order
        /// in which callers that iterate the list see the sections.
        /// </summary>
        public static List<SpsConfig> KnownSections
        {
            get
            {
                // Building happens only while the cache is null; once filled, the whole block is
                // skipped and none of the descriptor objects are created again.
                if (_sps == null)
                {
                    _sps = new List<SpsConfig>();

                    #region ## DataBase, Performance, Logging

                    // Timeout values here carry the unit "milliseconds", so Resolve("30000") on
                    // one of them yields "30000 milliseconds", while the two connection entries
                    // are plain text and pass through unchanged.
                    _sps.Add(
                        new SpsConfig("talnerex.SPS.DataLayer", "Database Layer Settings", "Change attributes to customize your database connection attributes.")
                        {
                            _attributes = new SpsConfigAttribute.List
                            {
                                { "databaseConnectString", "Database Connection-string" },
                                { "databaseConnector", "Database Connector" },
                                { "commandTimeOut", "Command Time-out" ,MetaInfo.TextKind.Int, "milliseconds"},
                                { "commandTimeOutGDIE", "Command Time-out GDIE", MetaInfo.TextKind.Int, "milliseconds" },
                                { "installationTimeOut", "Installation Time-out" , MetaInfo.TextKind.Int, "milliseconds" }
                            }
                        });

                    // Mixes the three initializer forms: two-argument entries become Text
                    // descriptors, entries with a BoolKind become Bool descriptors shown as
                    // yes/no, and entries with an Int kind and a unit get numeric normalisation.
                    // "enableSts" is declared with the Text kind, so Resolve returns its stored
                    // string as is rather than a formatted boolean.
                    _sps.Add(
                        new SpsConfig("talnerex.SPS.Console", "Console Settings", "Defines configuration and behavior of the console.")
                        {
                            _attributes = new SpsConfigAttribute.List
                            {
                                { "serviceAccount", "Service Account" },
                                { "enableDnsReverseLookup", "Enable DNS Reverse Lookup", MetaInfo.BoolKind.YesNo },
                                { "logoDelay", "Logo Delay" ,MetaInfo.TextKind.Int,"Seconds" },
                                { "defaultLanguage", "Default Language" },
                                { "defaultCatalogLanguage", "Default Catalog Language" },
                                { "supportedCultures", "Supported Cultures" },
                                { "supportedCatalogCultures", "Supported Catalog Cultures" },
                                { "csvExportCodepage", "CSV Export Codepage",MetaInfo.TextKind.Int },
                                { "gridPageSize", "Grid Page-size" ,MetaInfo.TextKind.Int,"items"},
                                { "typeAheadPageSize", "Type-ahead Page Size",MetaInfo.TextKind.Int},
                                { "disableLockChecks", "Disable Lock Checks", MetaInfo.BoolKind.YesNo },
                                { "allowDirtySearchPageReads", "Allow Dirty Search-page Reads", MetaInfo.BoolKind.YesNo },
                                { "ValnonexSupportEmail", "Valnonex Support Email" },
                                { "uploadFileSizeLimit", "Upload File-size Limit" ,MetaInfo.TextKind.Int,"MB"},
                                { "productVersion", "Product Version",MetaInfo.TextKind.Text},
                                { "enableSts", "Enable STS", MetaInfo.TextKind.Text },
                                { "stsHostName", "STS Host-name", MetaInfo.TextKind.Text }
                            }
                        });

                    // No comment argument is passed here, so this section's Comment stays null.
                    // Only "DocumentationVersion" is numeric; every other entry is Text.
                    _sps.Add(
                        new SpsConfig("valnonex.WPM.Documentation", "Valnonex Documentation Settings")
                        {
                            _attributes = new SpsConfigAttribute.List
                            {
                                { "DocumentationBaseUrl", "Documentation Base Url" },
                                { "DocumentationVersion", "Documentation Version" ,MetaInfo.TextKind.Int},
                                { "DocumentationHomePage", "Documentation Home-page" },
                                { "LocalDocumentationBaseUrl", "Local Documentation Base Url" },
                                { "KnowledgeBaseSearchURL", "Knowledge-Base Search URL" },
                                { "KnowledgeBaseURL", "Knowledge-Base URL" },
                                { "InstallationManualURL", "Installation Manual URL" },
                                { "OnlineManualsURL", "Online Manuals URL" },
                                { "WorkflowDesignerManualURL", "Workflow-Designer Manual URL" },
                                { "DefaultCulture", "Default Culture" },
                                { "SupportedCultures", "Supported Cultures" }
                            }
                        });


                    // All four entries use the two-argument form, so each is a Text descriptor
                    // without unit and Resolve returns the stored value untouched.
                    _sps.Add(
                        new SpsConfig("valnonex.WPM.Connectors", "Valnonex Connectors Staging DataBases")
                        {
                            _attributes = new SpsConfigAttribute.List
                            {
                                 { "MDMStagingDB", "MDM Staging-DB" },
                                { "SCCMStagingDB", "SCCM Staging-DB" },
                                { "EmpirumStagingDB", "Empirum Staging-DB" },
                                { "ADStagingDB", "AD Staging-DB" }

                            }
                        });

                    // Reuses the connection attribute keys of the first database section; that is
                    // allowed because GetAttribute searches only one section's list, so equal keys
                    // in different sections never clash.
                    _sps.Add(
                        new SpsConfig("talnerex.SPS.History", "History Settings")
                        {
                            _attributes = new SpsConfigAttribute.List
                            {
                                { "databaseConnectString", "Database Connection-string" },
                                { "databaseConnector", "Database Connector" },
                                { "enableRecycle", "Enable Recycle", MetaInfo.BoolKind.YesNo }
                            }
                        });

                    // "enablePerformanceLogging" gets the yes/no style, so a stored "1" or "true"
                    // resolves to that style's true text rather than the raw value.
                    _sps.Add(
                        new SpsConfig("talnerex.SPS.PerformanceMonitor", "Performance-Monitor Settings")
                        {
                            _attributes = new SpsConfigAttribute.List
                            {
                                { "dataStorageConnectString", "Data Storage Connection-string" },
                                { "enablePerformanceLogging", "Enable Performance Logging", MetaInfo.BoolKind.YesNo }
                            }
                        });

                    // The life-time value is Int without a unit, so Resolve only normalises it,
                    // for example " 07 " becomes "7" with nothing appended.
                    _sps.Add(
                        new SpsConfig("talnerex.SPS.LogSweeper", "Log-Sweeper Settings", "Settings for log file rolling routine.")
                        {
                            _attributes = new SpsConfigAttribute.List
                            {
                                { "logFilesLifeTime", "Log Files Life Time" ,MetaInfo.TextKind.Int}
                            }
                        });

                    // Declares "commandTimeOut" again with the same unit as the database layer
                    // section; the two descriptors are separate objects, so changing one does not
                    // affect the other.
                    _sps.Add(
                        new SpsConfig("talnerex.SPS.ConsoleConfigurationWizard", "Configuration Wizard", "Defines advanced behavior of the configuration wizard.")
                        {
                            _attributes = new SpsConfigAttribute.List
                            {
                                { "databaseCollation", "Database Collation" },  
                                { "commandTimeOut", "Command Time-out" ,MetaInfo.TextKind.Int,"milliseconds"}
                            }
                        });

                    // Combines yes/no flags with Text entries; the container names and connection
                    // string are returned by Resolve exactly as stored.
                    _sps.Add(
                        new SpsConfig("talnerex.SPS.Connector.SPS25", "SPS25 Connector Settings", "Defines database connection used to access DTM and behavior.")
                        {
                            _attributes = new SpsConfigAttribute.List
                            {
                                { "installed", "Installed", MetaInfo.BoolKind.YesNo },
                                { "enabled", "Enabled", MetaInfo.BoolKind.YesNo },
                                { "defaultUserContainer", "Default User-container" },
                                { "defaultComputerContainer", "Default Computer-container" },
                                { "createUsers", "Create Users", MetaInfo.BoolKind.YesNo },
                                { "databaseConnectString", "Database Connection-string" }
                            }
                        });
                    // Sections from here on down to the connector group each hold a single yes/no
                    // "installed" flag built through the BoolKind Add overload.
                    _sps.Add(
                        new SpsConfig("talnerex.SPS.Connector.NetInventory", "NetInventory Connector Settings", "Defines database connection used to access NetInventory.")
                        {
                            _attributes = new SpsConfigAttribute.List
                            {
                                { "installed", "Installed", MetaInfo.BoolKind.YesNo }
                            }
                        });
                    _sps.Add(
                        new SpsConfig("talnerex.SPS.Connector.Empirum", "Empirum Connector")
                        {
                            _attributes = new SpsConfigAttribute.List
                            {
                                { "installed", "Installed", MetaInfo.BoolKind.YesNo }
                            }
                        });
                    _sps.Add(
                        new SpsConfig("talnerex.SPS.Connector.LANDesk", "LANDESK Connector")
                        {
                            _attributes = new SpsConfigAttribute.List
                            {
                                { "installed", "Installed", MetaInfo.BoolKind.YesNo }
                            }
                        });
                    _sps.Add(
                        new SpsConfig("talnerex.SPS.Connector.SMSInventory", "SMS Inventory Connector")
                        {
                            _attributes = new SpsConfigAttribute.List
                            {
                                { "installed", "Installed", MetaInfo.BoolKind.YesNo }
                            }
                        });

                    // Spells its timeout keys with a lowercase "o" in "Timeout", unlike the
                    // "commandTimeOut" keys above; since GetAttribute ignores case, lookups with
                    // either spelling find these entries.
                    _sps.Add(
                        new SpsConfig("SCCMConnector", "SCCM Connector")
                        {
                            _attributes = new SpsConfigAttribute.List
                            {
                                { "connectionTimeout", "Connection Timeout", MetaInfo.TextKind.Int, "milliseconds" },
                                { "commandTimeout", "Command Time-out", MetaInfo.TextKind.Int, "milliseconds" },
                                { "installed", "Installed", MetaInfo.BoolKind.YesNo }
                            }
                        });
                    #endregion

                    // Besides Int and yes/no entries this section uses the Guid and Status kinds;
                    // Resolve has no branch for them, so their values, like Text values, come back
                    // unchanged.
                    _sps.Add(
                        new SpsConfig("talnerex.SPS.BizLayer.SelfService", "Self-Service Settings")
                        {
                            _attributes = new SpsConfigAttribute.List
                            {
                                { "navigationStyle", "Navigation Style" },
                                { "headerImage", "Header Image" },
                                { "headerHeight", "Header Height" },
                                { "headerTitle", "Header Title" },
                                { "startPage", "Start Page" },
                                { "defaultTabulator", "Default Tabulator" },
                                { "showSaveUserDataButton", "Show 'Save User Data' Button", MetaInfo.BoolKind.YesNo },
                                { "applicationServerName", "Application Server Name" },
                                { "autoCreateICAAssociations", "Auto Create ICA Associations", MetaInfo.BoolKind.YesNo },
                                { "decisionMakersRoleIDs", "Decision Makers Role IDs" ,MetaInfo.TextKind.Guid},
                                { "orderSpecificObjectTypeID", "Order Specific Object Type-ID",MetaInfo.TextKind.Guid },
                                { "restrictedEnvironments", "Restricted Environments" },
                                { "deadAssetDefaultTimeSpan", "Dead Asset Default Time Span",MetaInfo.TextKind.Int},
                                { "deadAssetsFinalState", "Dead Assets Final State",MetaInfo.TextKind.Status },
                                { "deadAssetBookedOutAlertRoleExprObjID", "Dead Asset Booked Out Alert Role Object-ID" ,MetaInfo.TextKind.Guid},
                                { "skipShoppingCart", "Skip Shopping-cart" , MetaInfo.BoolKind.YesNo},
                                { "sendOrderApprovedFinalizingAlert", "Send Order Approved Finalizing Alert", MetaInfo.BoolKind.YesNo },
                                { "useAssignedComputersEnvironment", "Use Assigned Computers Environment", MetaInfo.BoolKind.YesNo },
                                { "excludeComputersWhereStatusIn", "Exclude Computers where Status in" ,MetaInfo.TextKind.Status },
                                { "enableMasterTicketCreating", "Enable Master Ticket Creating", MetaInfo.BoolKind.YesNo },
                                { "portfolioControl", "Portfolio Control" },
                                { "hideObsoleteStepsForDeclinedOrders", "Hide Obsolete Steps For Declined Orders", MetaInfo.BoolKind.YesNo },
                                { "gridPageSize", "Grid Page Size",MetaInfo.TextKind.Int },
                                { "disableTicketReopening", "Disable Ticket Reopening",MetaInfo.BoolKind.YesNo }
                            }
                        });

                    // Single-entry collection initializer written on one line; it still goes
                    // through the BoolKind Add overload.
                    _sps.Add(
                        new SpsConfig("talnerex.SPS.BizLayer", "Business Layer Settings")
                        {
                            _attributes = new SpsConfigAttribute.List { { "trackingEnabled", "Tracking Enabled", MetaInfo.BoolKind.YesNo } }
                        });

                    // Both values are whole minutes, so a stored "15" resolves to "15 minutes".
                    _sps.Add(
                        new SpsConfig("talnerex.SPS.Security", "Security Settings")
                        {
                            _attributes = new SpsConfigAttribute.List
                            {
                                { "userMembershipExpiration", "User Membership Expiration",MetaInfo.TextKind.Int, "minutes" },
                                { "adRequestTimeOut", "AD Request Time-out" ,MetaInfo.TextKind.Int, "minutes"}
                            }
                        });

                    // One Text entry with neither unit nor flag.
                    _sps.Add(
                        new SpsConfig("talnerex.SPS.BizLayer.Mail", "Mail Settings")
                        {
                            _attributes = new SpsConfigAttribute.List
                            {
                                { "installationID", "Installation ID" }
                            }
                        });

                    // Both session timeouts are in minutes; a stored value that fails integer
                    // parsing, such as "1.5", is returned raw with " minutes" appended.
                    _sps.Add(
                        new SpsConfig("talnerex.SPS.BizLayer.ObjectWriter", "Object-Writer Settings")
                        {
                            _attributes = new SpsConfigAttribute.List
                            {
                                { "sessionTimeOut", "Session Time-out" ,MetaInfo.TextKind.Int, "minutes"},
                                { "sessionSerializerTimeOut", "Session Serializer Time-out",MetaInfo.TextKind.Int, "minutes" }
                            }
                        });

                    // The interval entry is Int without a unit; the two delete flags use the
                    // yes/no style, and the paths stay Text.
                    _sps.Add(
                        new SpsConfig("talnerex.SPS.LANDeskInventoryImport", "LANDESK Inventory Service Settings")
                        {
                            _attributes = new SpsConfigAttribute.List
                            {
                                { "inventoryDataPath", "Inventory Data Path" },
                                { "deleteFilesAfterImport", "Delete Files After Import", MetaInfo.BoolKind.YesNo },
                                { "deleteFilesOnError", "Delete Files On Error", MetaInfo.BoolKind.YesNo },
                                { "inventoryControlFileTemplate", "Inventory Control File Template" },
                                { "inventoryControlFile", "Inventory Control File" },
                                { "inventoryControlFileInterval", "Inventory Control File Interval" ,MetaInfo.TextKind.Int}
                            }
                        });

                    // Only the two notification flags and "enabled" are booleans; the other eight
                    // entries, including the logger level, are free text.
                    _sps.Add(
                        new SpsConfig("talnerex.SPS.Targeting", "Software Manager Targeting Settings")
                        {
                            _attributes = new SpsConfigAttribute.List
                            {
                                { "enabled", "Enabled", MetaInfo.BoolKind.YesNo },
                                { "defaultSeparator", "Default Separator" },
                                { "nidFiles", "Nid Files" },
                                { "helpSource", "Help Source" },
                                { "enableEmailNotification", "Enable Email Notification", MetaInfo.BoolKind.YesNo },
                                { "enableAutoAssignmentsNotification", "Enable Auto Assignments Notification", MetaInfo.BoolKind.YesNo },
                                { "computerManagedType", "Computer Managed Type" },
                                { "connectors", "Connectors" },
                                { "loggerLevel", "Logger Level" },
                                { "distributionGroupOUs", "Distribution Group Org-Units" }
                            }
                        });

                    // "sendErrorAlerts" and "inventoryFileValidity" use the two-argument form, so
                    // they are Text descriptors and get no boolean or numeric formatting.
                    _sps.Add(
                        new SpsConfig("talnerex.PortfolioScanner.Server", "Portfolio-Scanner Server")
                        {
                            _attributes = new SpsConfigAttribute.List
                            {
                                { "inboxPath", "Inbox Path" },
                                { "invalidFilesPath", "Invalid Files Path" },
                                { "createComputerObject", "Create Computer Object", MetaInfo.BoolKind.YesNo },
                                { "createSoftwareObject", "Create Software Object", MetaInfo.BoolKind.YesNo },
                                { "useSoftwareLanguage", "Use Software Language", MetaInfo.BoolKind.YesNo },
                                { "sendErrorAlerts", "Send Error Alerts" },
                                { "processingMode", "Processing Mode" },
                                { "activateLCMProcessing", "Activate LCM Processing", MetaInfo.BoolKind.YesNo },
                                { "inventoryFileValidity", "Inventory File Validity" }
                            }
                        });

                    // All four entries are Text descriptors, so Resolve returns each stored value
                    // exactly as given.
                    _sps.Add(
                        new SpsConfig("talnerex.SPS.WebDav", "WebDAV Settings")
                        {
                            _attributes = new SpsConfigAttribute.List
                            {
                                { "proxyUserDomain", "Proxy User Domain" },
                                { "proxyUserName", "Proxy User Name" },
                                { "proxyUserPassword", "Proxy User Password" },
                                { "defaultStorage", "Default Storage" }
                            }
                        });

                    // Two Text entries; the verbosity value is not parsed as a number.
                    _sps.Add(
                        new SpsConfig("talnerex.SPS.BizLayer.RuleEngine", "Business-Rules Engine Settings")
                        {
                            _attributes = new SpsConfigAttribute.List
                            {
                                { "verbosity", "Verbosity" },
                                { "repositoryUrl", "Repository URL" }
                            }
                        });

                    // The threshold is Int without a unit, and the trigger switch uses the yes/no
                    // style.
                    _sps.Add(
                        new SpsConfig("talnerex.SPS.BizLayer.ComplianceRules", "Compliance-Rules Engine Settings")
                        {
                            _attributes = new SpsConfigAttribute.List
                            {
                                { "disableActionTriggers", "Disable Action Triggers", MetaInfo.BoolKind.YesNo },
                                { "processingThreshold", "Processing Threshold" ,MetaInfo.TextKind.Int}
                            }
                        });

                    // One Int entry; Resolve returns a normalised number with no unit text.
                    _sps.Add(
                        new SpsConfig("talnerex.SPS.BizLayer.Export", "BizLayer Export Settings")
                        {
                            _attributes = new SpsConfigAttribute.List
                            {
                                { "maxRowSize", "Maximum Row Size",MetaInfo.TextKind.Int}
                            }
                        });

                    // Single Text entry holding a directory value.
                    _sps.Add(
                        new SpsConfig("talnerex.ContractManager.WebUI", "Contract Manager Settings")
                        {
                            _attributes = new SpsConfigAttribute.List
                            {
                                { "documentsDirectory", "Documents Directory" }
                            }
                        });

                    // Single Text entry; the same "inboxPath" key also appears in the scanner
                    // section above, again without conflict because lookups stay within a section.
                    _sps.Add(
                        new SpsConfig("talnerex.LicenseManager", "License Manager Settings")
                        {
                            _attributes = new SpsConfigAttribute.List
                            {
                                { "inboxPath", "Inbox Path" }
                            }
                        });

                    // Carries three different units: characters, seconds and items. A stored "300"
                    // for the alert time frame resolves to "300 seconds".
                    _sps.Add(
                        new SpsConfig("talnerex.ServiceManager", "Service Manager Settings")
                        {
                            _attributes = new SpsConfigAttribute.List
                            {
                                { "importedTicketMaxDescriptionSize","Imported Ticket maximum Description size",MetaInfo.TextKind.Int,"characters" },
                                { "defaultResponsibleRole", "Default Responsible Role" },
                                { "alertTimeFrameSec", "Alert Time Frame" ,MetaInfo.TextKind.Int,"seconds"},
                                { "kbSearchResultPageSize", "Knowledge-Base Search Result Page Size" ,MetaInfo.TextKind.Int,"items"},
                                { "enableEmailRobot", "Enable Email Robot", MetaInfo.BoolKind.YesNo },
                                { "emailAddress", "Email Address" },
                                { "mailAccount", "Mail Account" },
                                { "mailPassword", "Mail Password" },
                                { "mailServer", "Mail Server" },
                                { "mailServerDomain", "Mail Server Domain" },
                                { "mailServerProtocol", "Mail Server Protocol" },
                                { "notifyIncidentResponsible", "Notify Incident Responsible", MetaInfo.BoolKind.YesNo },
                                { "emailRobotRootFolder", "Email Robot Root Folder" },
                                { "fillLastIncidentOnLoad", "Fill Last Incident On Load",MetaInfo.BoolKind.YesNo }
                            }
                        });

                    // The ping interval is Int without a unit, and the two flags use the yes/no
                    // style.
                    _sps.Add(
                        new SpsConfig("talnerex.SPS.ReportingServices", "Reporting Services Settings")
                        {
                            _attributes = new SpsConfigAttribute.List
                            {
                                { "server", "Server" },
                                { "rootFolder", "Root Folder" },
                                { "pingInterval", "Ping Interval" ,MetaInfo.TextKind.Int},
                                { "useFormsAuthentication", "Use Forms-authentication", MetaInfo.BoolKind.YesNo },
                                { "deployReports", "Deploy Reports", MetaInfo.BoolKind.YesNo }
                            }
                        });

                    // Uses the key "databaseConnectionString", which differs from the
                    // "databaseConnectString" key used in other sections, so a lookup with one
                    // spelling does not find the other.
                    _sps.Add(
                        new SpsConfig("talnerex.DataWarehouse", "Data-Warehouse Settings")
                        {
                            _attributes = new SpsConfigAttribute.List
                            {
                                { "databaseConnectionString", "Database Connection-string" },
                                { "cubeConnectionString", "Cube Connection-string" },
                                { "cubeConnectionStringOLE", "Cube Connection-string OLE" },
                                { "deployAnalysisServices", "Deploy Analysis Services", MetaInfo.BoolKind.YesNo }
                            }
                        });

                    // Its caption is shared with a later section, so code telling the two apart
                    // has to use Key.
                    _sps.Add(
                        new SpsConfig("talnerex.SPS.DatabaseFileStorage", "File-Storage Settings")
                        {
                            _attributes = new SpsConfigAttribute.List
                            {
                                { "connectionString", "Connection-string" }
                            }
                        });

                    // "useHttps" and the service-account flag use the yes/no style; the host and
                    // group entries are Text.
                    _sps.Add(
                        new SpsConfig("Valnonex.ServiceLayer", "Service-Layer Settings")
                        {
                            _attributes = new SpsConfigAttribute.List
                            {
                                { "servicesHost", "Services Host" },
                                { "discoveryHostName", "Discovery Host Name" },
                                { "extraOrigins", "Extra Origins" },
                                { "useHttps", "Use HTTPS", MetaInfo.BoolKind.YesNo },
                                { "appFabricAdminGroup", "App-Fabric Admin Group" },
                                { "useServiceAccountForAppFabricService", "Use Service-Account for App-Fabric Service", MetaInfo.BoolKind.YesNo }
                            }
                        });

                    // The timeout entry is Int without a unit, next to a yes/no "installed" flag.
                    _sps.Add(
                        new SpsConfig("ADConnector", "AD-Connector Settings")
                        {
                            _attributes = new SpsConfigAttribute.List
                            {
                                { "installed", "Installed", MetaInfo.BoolKind.YesNo },
                                { "dsdeTimeout", "DSDE Time-out" ,MetaInfo.TextKind.Int}
                            }
                        });

                    // Single yes/no flag.
                    _sps.Add(
                        new SpsConfig("Valnonex.Web.Import.Customizations", "Web Import Customizations")
                        {
                            _attributes = new SpsConfigAttribute.List
                            {
                                { "disableSwitchingConstraints", "Disable Switching Constraints", MetaInfo.BoolKind.YesNo }
                            }
                        });

                    // Two yes/no flags followed by five Text entries that describe the directory
                    // connection.
                    _sps.Add(
                        new SpsConfig("talnerex.SPS.ConsoleAuthentication", "Console Authentication")
                        {
                            _attributes = new SpsConfigAttribute.List
                            {
                                { "ADGroupSyncEnabled", "AD-Group Sync Enabled", MetaInfo.BoolKind.YesNo },
                                { "acceptIISAuthenticatedUsers", "Accept IIS-authenticated Users", MetaInfo.BoolKind.YesNo },
                                { "ldapServerPath", "LDAP Server Path" },
                                { "ldapDirectoryType", "LDAP Directory Type" },
                                { "ldapAuthenticationType", "LDAP Authentication Type" },
                                { "ldapUserPattern", "LDAP User Pattern" },
                                { "defaultDomain", "Default Domain" }
                            }
                        });

                    // Same single-flag shape as the connector sections near the top, written on
                    // one line.
                    _sps.Add(
                        new SpsConfig("talnerex.SPS.Connector.ActiveDirectory", "Active Directory Connector")
                        {
                            _attributes = new SpsConfigAttribute.List { { "installed", "Installed", MetaInfo.BoolKind.YesNo } }
                        });

                    // Single Text entry with the capitalised caption "Connection-String".
                    _sps.Add(
                        new SpsConfig("talnerex.ContractManager.SAPFacade", "Contract-Manager SAP-Facade")
                        {
                            _attributes = new SpsConfigAttribute.List { { "databaseConnectString", "Database Connection-String" } }
                        });

                    // "aceProviderIs64" is added with only key and caption, so it is a Text
                    // descriptor and Resolve does not reformat a stored "true" as a boolean.
                    _sps.Add(
                        new SpsConfig("Valnonex.GDIE", "Data Import Settings")
                        {
                            _attributes = new SpsConfigAttribute.List { { "aceProviderIs64", "ACE-Provider is 64" } }
                        });
                    // Every entry is a two-argument Text descriptor, including "port" and "ssl",
                    // so Resolve neither normalises the port number nor formats the flag.
                    _sps.Add(
                        new SpsConfig("Valnonex.Distributed.Redis.Cache", "Distributed Redis Cache")
                        {
                            _attributes = new SpsConfigAttribute.List
                            {
                                { "defaultDatabase", "Database Connection-String" },
                                { "host", "Host Name" },
                                { "user", "User Name" },
                                { "password", "Password" },
                                { "port", "Port" },
                                { "ssl", "Use SSL" }
                            }
                        });

                    // Text entry whose caption names hours, but no unit is attached, so Resolve
                    // appends nothing.
                    _sps.Add(
                        new SpsConfig("Valnonex.FileStorage", "File-Storage Settings")
                        {
                            _attributes = new SpsConfigAttribute.List { { "MaxUploadTimeInHours", "Maximal Upload Time in Hours" } }
                        });

                    // Two Text entries in one initializer; "useAsRestApiHost" is not a Bool
                    // descriptor, so its stored value is shown raw.
                    _sps.Add(
                        new SpsConfig("Valnonex.LoadBalancer", "Load-Balancer Settings")
                        {
                            _attributes = new SpsConfigAttribute.List { { "hostName", "Host Name" }, { "useAsRestApiHost", "Use as Rest-API Host" } }
                        });

                }
                // Returns the cached instance, so mutations made by one caller are visible to all
                // others.
                return _sps;
            }
        }

        /// <summary>
        /// Turns a camel-case identifier into spaced words: the first character is upper-cased, and
        /// each later upper-case character gets a space before it. Example: "logoDelay" becomes
        /// "Logo Delay", and "MDMStagingDB" becomes "M D M Staging D B" because every capital
        /// counts. An empty string returns empty; a null argument throws when Length is read.
        /// </summary>
        public static string PascalString(string value)
        {
            var builder = new StringBuilder();
            for (var i = 0; i < value.Length; i++)
            {
                var character = value[i];
                // Upper-casing the first character before the capital test cannot add a leading
                // space, because the test below also needs an index above zero.
                if (i == 0) character = char.ToUpperInvariant(character);
                // Tests the character after any upper-casing; digits and lower-case letters never
                // trigger a space, so "port80Value" becomes "Port80 Value".
                if (char.IsUpper(character) && i > 0) builder.Append(" ");
                builder.Append(character);
            }

            return builder.ToString();
        }

        /// <summary>
        /// Describes one configuration attribute: its key, caption, value kind, optional unit, an
        /// editability flag and a boolean display style. Instances come from the nested list's Add
        /// overloads, and Resolve turns a stored string into display text using Kind, Unit and
        /// BoolKind together.
        /// </summary>
        public class SpsConfigAttribute
        {
            public string Key;

            public string Caption;

            /// <summary>
            /// Decides which branch of Resolve runs; Int and Bool are transformed, every other kind
            /// is returned as stored plus the unit.
            /// </summary>
            public MetaInfo.TextKind Kind;
            /// <summary>
            /// Display unit appended after a single space by Resolve; null or whitespace means
            /// nothing is appended.
            /// </summary>
            public string Unit;
            /// <summary>
            /// Defaults to false and is only set through the second constructor and the matching
            /// list overloads.
            /// </summary>
            public bool Alterable = false;
            /// <summary>
            /// Defaults to TrueFalse; the BoolKind-taking Add overloads replace it after
            /// construction, so it only affects descriptors whose Kind is Bool.
            /// </summary>
            public MetaInfo.BoolKind BoolKind = MetaInfo.BoolKind.TrueFalse;
            /// <summary>
            /// Kind defaults to Text and Unit to null, so a plain key and caption give a
            /// pass-through descriptor.
            /// </summary>
            public SpsConfigAttribute(string key, string caption, MetaInfo.TextKind kind = MetaInfo.TextKind.Text, string unit = null)
            {
                Key = key;
                Caption = caption;
                Kind = kind;
                Unit = unit;
            }

            /// <summary>
            /// Same as the constructor above but also sets Alterable.
            /// </summary>
            public SpsConfigAttribute(string key, string caption, bool alterable, MetaInfo.TextKind kind = MetaInfo.TextKind.Text, string unit = null)
            {
                Key = key;
                Caption = caption;
                Alterable = alterable;
                Kind = kind;
                Unit = unit;
            }

            /// <summary>
            /// Produces display text for a stored value. Null or whitespace gives an empty string
            /// with no unit. For Int, a value that parses as a whole number is re-emitted
            /// normalised with the unit; for Bool, recognised input is reformatted through the
            /// BoolKind style. Any other kind, or input that fails parsing, comes back unchanged
            /// with the unit appended. Example: Kind Int, Unit "MB", input "0050" gives "50 MB".
            /// </summary>
            public string Resolve(string attrValue)
            {
                // Empty input short-circuits before the unit is computed, so a blank timeout shows
                // as "" rather than " milliseconds".
                if (string.IsNullOrWhiteSpace(attrValue)) return "";
                else
                {
                    // Prefixes the space only when a unit exists, so unit-less descriptors get no
                    // trailing blank.
                    var unitAdd = string.IsNullOrWhiteSpace(Unit) ? "" : (" " + Unit);
                    switch (Kind)
                    {
                        case MetaInfo.TextKind.Int:
                            var builder = new StringBuilder();
                            var fonts = (attrValue ?? "").Split(new[] {' ', ',', ';'}, StringSplitOptions.RemoveEmptyEntries);

                            int td;
                            // Parses the whole string, not the split pieces, so "10,20" fails and
                            // falls through to be returned raw with the unit, while " 42 " or
                            // "+42" succeed and become "42".
                            if (int.TryParse(attrValue, out td)) return td.ToString() + unitAdd;
                            break;
                        case MetaInfo.TextKind.Bool:
                            int tlvl = 0;
                            // Accepts "true" or "false" in any letter case, or any integer, where
                            // non-zero counts as true. When the boolean parse succeeds the integer
                            // parse is skipped and tlvl stays 0, so only tlb decides; when it
                            // fails tlb is false and only tlvl decides. "1" gives true, "0" gives
                            // false, and "yes" matches neither and is left unchanged.
                            if (bool.TryParse(attrValue, out bool tlb) || int.TryParse(attrValue, out tlvl))
                            {
                                // Formats the decided boolean in the style chosen by BoolKind,
                                // replacing the raw input before the unit is appended.
                                attrValue = Extensions.ToString(tlb || tlvl != 0, BoolKind, null, null);
                            }
                            break;
                    }
                    // Reached for Bool results, failed Int parses and all other kinds; for Bool
                    // descriptors built by the list overloads Unit is null, so nothing is
                    // appended.
                    return attrValue + unitAdd;
                }
            }

            /// <summary>
            /// Lets sections be written as collection initializers: each inner brace calls the Add
            /// overload whose argument types match. A third argument of TextKind picks the first
            /// overload, a BoolKind picks the second, and a leading bool picks the alterable forms;
            /// a two-element entry uses the first overload with Text kind and no unit.
            /// </summary>
            public class List : List<SpsConfigAttribute>
            {
                /// <summary>
                /// Wraps the arguments in a descriptor and stores it through the inherited
                /// single-item Add, which is chosen because the argument is a descriptor rather
                /// than strings.
                /// </summary>
                public void Add(string key,string caption, MetaInfo.TextKind kind = MetaInfo.TextKind.Text, string unit = null)
                {
                    Add(new SpsConfigAttribute(key, caption, kind, unit));
                }
                /// <summary>
                /// Forces Kind to Bool and then overrides the default TrueFalse style with the
                /// given one; with this overload no unit can be given, so Resolve appends none.
                /// </summary>
                public void Add(string key,string caption, MetaInfo.BoolKind boolKind)
                {
                    Add(new SpsConfigAttribute(key, caption, MetaInfo.TextKind.Bool) { BoolKind =boolKind });
                }

                /// <summary>
                /// Alterable counterpart of the first overload; kind and unit keep the same
                /// defaults of Text and null.
                /// </summary>
                public void Add(string key,string caption, bool alterable, MetaInfo.TextKind kind = MetaInfo.TextKind.Text, string unit = null)
                {
                    Add(new SpsConfigAttribute(key, caption, alterable, kind, unit));
                }
                /// <summary>
                /// Alterable counterpart of the BoolKind overload, again fixing Kind to Bool before
                /// applying the display style.
                /// </summary>
                public void Add(string key,string caption, bool alterable, MetaInfo.BoolKind boolKind)
                {
                    Add(new SpsConfigAttribute(key, caption, alterable, MetaInfo.TextKind.Bool) { BoolKind = boolKind });
                }
            }
        }

        /// <summary>
        /// Marked obsolete with the error flag, so any reference to this enum fails to compile and
        /// value kinds have to be expressed with MetaInfo.TextKind instead.
        /// </summary>
        [Obsolete("Plase use MetaInfo.TextKind", true)]
        public enum DataKind
        {
            String,

            Integer,

            Float,

            /// <summary>
            /// The Description attribute attaches a display name that readers of
            /// System.ComponentModel descriptions can use instead of the member name.
            /// </summary>
            [System.ComponentModel.Description("GUID")]
            Guid,

            /// <summary>
            /// Carries its own Description text in the same way as the member above.
            /// </summary>
            [System.ComponentModel.Description("ASQL")]
            Asql,

            Date,

            Bool,

            Status
        }
    }
}
