/*
 * Holds the static name tables of DataLayerUtils, plus a nested Model class that ties one named
 * entry to a schema type name and a class name. A static property such as Model.Computer passes a
 * fixed key to GetModel, which returns the Model registered under that key in _typeMainClasses, or
 * null. On the first read of Available, Caption, Type, Class or WhereClause, Resolve looks both
 * names up in SPSDataEngineSchemaReader and keeps the outcome for the life of that Model. The
 * other fields list keywords and reserved identifiers for an expression language, obsolete classes
 * and relations, excluded columns and a few shared values.
 */
using Valnonex.DataLayer.Common;
using System;
using System.Collections.Generic;
using talnerex.SPS.DataLayer.Schema.Internal;
using talnerex.SPS.DataLayer.Schema;
using talnerex.SPS.Utility;
using talnerex.SPS.Instrumentation;
using talnerex.SPS.Security;
using Microsoft.Data.SqlClient;
using talnerex.SPS.DataLayer;
using talnerex.SPS.Contracts;
using Valnonex.Contracts.Common;

namespace Valnonex.CUSTUtility.Core
{
    public static partial class DataLayerUtils
    {
        #region Classnames

        public sealed partial class Model
        {
            #region Types and Classes definition

            /// <summary>
            /// Key that Resolve looks up in SPSDataEngineSchemaReader.ObjectTypes. It is set only
            /// in the constructor, so a Model never changes which type it points to. TypeName
            /// returns it without resolving.
            /// </summary>
            private string _typeName;
            /// <summary>
            /// Key that Resolve looks up in SPSDataEngineSchemaReader.ObjectClasses. It is
            /// consulted only after the type lookup has succeeded, because the two lookups are
            /// joined with a short-circuit &amp;&amp;.
            /// </summary>
            private string _className;
            /// <summary>
            /// Optional display text. It stays null when the constructor gets no caption, and
            /// Resolve never touches it.
            /// </summary>
            private string _caption;
            /// <summary>
            /// Optional filter text, passed through unchanged from the constructor and null when
            /// none was given. Nothing here parses or checks it.
            /// </summary>
            private string _where;

            /// <summary>
            /// Exposes the same _typeMainClasses object that GetModel searches by type name. The
            /// entries seen through this getter are exactly the ones the static Model properties
            /// can return.
            /// </summary>
            public static List TypeMainClasses
            {
                get { return _typeMainClasses; }
            }

            /// <summary>
            /// True only when both the type name and the class name were found in the schema
            /// reader. The first read runs Resolve, and after that the answer is fixed. For
            /// example, if the type is found but the class is not, this stays false while Type is
            /// non-null and Class is null. Check this before using Type or Class.
            /// </summary>
            public bool Available
            {
                get
                {
                    Resolve();
                    return _available;
                }
            }

            /// <summary>
            /// Calls Resolve so the lookup gets cached, but the text it returns is the constructor
            /// value. That text is the same whether or not resolution succeeded.
            /// </summary>
            public string Caption
            {
                get
                {
                    Resolve();
                    return _caption;
                }
            }

            /// <summary>
            /// Schema type for _typeName, or null when the name was missing from ObjectTypes at the
            /// time of the first resolving read.
            /// </summary>
            public ObjectType Type
            {
                get
                {
                    Resolve();
                    return _type;
                }
            }

            /// <summary>
            /// Schema class for _className. It is null when the class was missing, and also when
            /// the type was missing, because the class lookup is then never run.
            /// </summary>
            public ObjectClass Class
            {
                get
                {
                    Resolve();
                    return _class;
                }
            }

            /// <summary>
            /// Returns the constructor's where clause unchanged. Like Caption, it forces resolution
            /// first, but its value does not depend on the outcome.
            /// </summary>
            public string WhereClause
            {
                get
                {
                    Resolve();
                    return _where;
                }
            }

            /// <summary>
            /// Reads the stored name without calling Resolve. It works even before the schema
            /// reader holds any names, and reading it never fixes the cached lookup result.
            /// </summary>
            public string TypeName
            {
                get { return _typeName; }
            }

            /// <summary>
            /// Like TypeName, returns the stored class name without triggering resolution.
            /// </summary>
            public string ClassName
            {
                get { return _className; }
            }

            /// <summary>
            /// Guard for Resolve, set after the first attempt whatever the outcome, so a failed
            /// lookup is never retried. A Model first read before the schema reader holds its names
            /// therefore stays unavailable for the life of that instance.
            /// </summary>
            private bool _resolved = false;
            /// <summary>
            /// Meaningful only once _resolved is true. Before that it reads false even when both
            /// names exist, which is why Available calls Resolve instead of returning this field
            /// directly.
            /// </summary>
            private bool _available = false;
            /// <summary>
            /// _type and _class are filled through the out parameters of TryGetValue inside
            /// Resolve. A miss writes the default value, which for these reference types is null.
            /// </summary>
            private ObjectType _type = null;
            private ObjectClass _class = null;

            /// <summary>
            /// Private, so instances come only from inside Model. It stores the four values and
            /// does no lookup, so construction does not depend on the schema reader. An omitted
            /// caption or where clause defaults to null.
            /// </summary>
            private Model(string typeName, string className, string caption = null, string whereClause = null)
            {
                _caption = caption;
                _typeName = typeName;
                _className = className;
                _where = whereClause;
            }

            /// <summary>
            /// Returns the Model registered under typeName, or null when the key is absent; it
            /// never creates one. Every static Model property goes through here on each read, so
            /// callers must null-check before touching Available or other members. Example:
            /// Model.Computer calls GetModel("SPSComputerType") and yields null if that key was not
            /// registered.
            /// </summary>
            private static Model GetModel(string typeName)
            {
                if (_typeMainClasses.TryGetValue(typeName, out var model)) { return model; }
                return null;
            }

            /// <summary>
            /// Resolves both names lazily, once per instance. The type lookup runs first, and the
            /// class is looked up only if it succeeds. _available is the logical AND of the two
            /// results.
            /// </summary>
            private void Resolve()
            {
                if (!_resolved)
                {
                    // Trace: if _typeName is found and _className is missing, _type is set, _class
                    // gets null from the failed TryGetValue, and _available is false. If _typeName
                    // is missing, the && stops early, _class keeps its initial null, and
                    // _available is false.
                    _available = (SPSDataEngineSchemaReader.ObjectTypes.TryGetValue(_typeName, out _type) &&
                        SPSDataEngineSchemaReader.ObjectClasses.TryGetValue(_className, out _class));
                    // Marks the lookup as done whatever it returned. Without this, every resolving
                    // property read would repeat both schema lookups.
                    _resolved = true;
                }
            }

            #endregion // Types and Classes definition

            #region Models

            /// <summary>
            /// Passing true to Obsolete makes any use of this property a compile error rather than
            /// a warning. The name stays declared but cannot be called from code that compiles.
            /// </summary>
            [Obsolete("The CI SPSContentTypeGridLayoutEx no longer exists", true)]
            public static Model GridLayout { get { return GetModel("SPSContentTypeGridLayoutEx"); } }
            [Obsolete("The CI SPSContentTypeTabulator no longer exists", true)]
            public static Model Tabulator { get { return GetModel("SPSContentTypeTabulator"); } }

            /// <summary>
            /// Portfolio and Catalog both pass "SPSPortfolioType", so they return the same
            /// registered entry, or both return null.
            /// </summary>
            public static Model Portfolio { get { return GetModel("SPSPortfolioType"); } }
            /// <summary>
            /// Property names do not always echo their keys: Article uses "SPSArticleTypeService"
            /// and Booking uses "SVCServiceBookingType", so trace a property by its key string.
            /// Each read repeats the lookup; nothing is cached at property level.
            /// </summary>
            public static Model Article { get { return GetModel("SPSArticleTypeService"); } }
            public static Model Gdie { get { return GetModel("GDIEImportType"); } }
            public static Model Booking { get { return GetModel("SVCServiceBookingType"); } }
            public static Model Account { get { return GetModel("SPSAccountTypeAD"); } }
            /// <summary>
            /// Action and ActionGroup look up task keys, SPSActionTypeTask and SPSTaskGroupType,
            /// rather than keys containing the word Action.
            /// </summary>
            public static Model Action { get { return GetModel("SPSActionTypeTask"); } }
            public static Model ActionGroup { get { return GetModel("SPSTaskGroupType"); } }
            public static Model ActiveDirectoryDomain { get { return GetModel("SPSADDomainType"); } }
            public static Model AdConnector { get { return GetModel("SPSConnectorTypeAD"); } }
            public static Model LdapConnector { get { return GetModel("SPSGenericConnectorTypeLdap"); } }
            /// <summary>
            /// Despite its AD name, this property looks up the key ending in TypeLDAP.
            /// ConnectorConfiguration uses the same stem without a suffix, and
            /// DatacenterInventoryConfiguration uses the Datacenter suffix.
            /// </summary>
            public static Model AdConnectorConfiguration { get { return GetModel("SPSGenericConnectorConfigurationTypeLDAP"); } }
            public static Model AdGroup { get { return GetModel("SPSSecurityGroupTypeAD"); } }
            public static Model AdjustingEntry { get { return GetModel("SPSIATransactionTypeCorrect"); } }
            public static Model Alert { get { return GetModel("SPSActivityTypeAlert"); } }
            [Obsolete("The CI SPSAlertDescriptorType no longer exists", true)]
            public static Model AlertDefinition { get { return GetModel("SPSAlertDescriptorType"); } }
            [Obsolete("The CI SPSConnectorTypeAltiris no longer exists", true)]
            public static Model AltirisConnector { get { return GetModel("SPSConnectorTypeAltiris"); } }
            public static Model Announcement { get { return GetModel("SVMAnnouncementType"); } }
            public static Model ApplicationDomain { get { return GetModel("WSApplicationDomainType"); } }
            public static Model Appointment { get { return GetModel("CTMAppointmentType"); } }
            public static Model Approval { get { return GetModel("SVCApprovalTaskType"); } }
            /// <summary>
            /// IaArticle looks up "SPSIACategoryType". That name also appears as the first column
            /// of a row in _obsoleteRelations, and SPSIACategoryClassBase is listed in
            /// _obsoleteClasses.
            /// </summary>
            public static Model IaArticle { get { return GetModel("SPSIACategoryType"); } }
            /// <summary>
            /// "SPSTargetingAssocTypeBase" also appears in _obsoleteRelations, paired with
            /// RelatedSPSTargetingAssocClassBase.
            /// </summary>
            public static Model ArticleAllocation { get { return GetModel("SPSTargetingAssocTypeBase"); } }
            public static Model AutoBookings { get { return GetModel("SPSIATransactionTypeAuto"); } }
            public static Model AutomatedProcess { get { return GetModel("PLBEEngineTypeCustom"); } }
            /// <summary>
            /// Its key, SPSTargetingAutoAssignmentType, is also a first-column entry in
            /// _obsoleteRelations.
            /// </summary>
            [Obsolete("The CI SPSTargetingAutoAssignmentType no longer exists", true)]
            public static Model AutomaticAssignment { get { return GetModel("SPSTargetingAutoAssignmentType"); } }
            public static Model BaseForm { get { return GetModel("SPSFormTypeBase"); } }
            public static Model BookingEntry { get { return GetModel("CTMBookingEntryType"); } }
            public static Model BusinessContact { get { return GetModel("SPSContactType"); } }
            public static Model BusinessPartner { get { return GetModel("SPSSupplierType"); } }
            public static Model BusinessRule { get { return GetModel("PLRERuleType"); } }
            public static Model CascadingDeletionDefinition { get { return GetModel("CUSTM42DeletionType"); } }
            /// <summary>
            /// Same key as Portfolio: two property names for one entry.
            /// </summary>
            public static Model Catalog { get { return GetModel("SPSPortfolioType"); } }
            public static Model Category { get { return GetModel("SPSScCategoryType"); } }
            public static Model Change { get { return GetModel("SVMChangeRequestType"); } }
            public static Model ChangeApproval { get { return GetModel("SVMChangeApprovalType"); } }
            public static Model ChangeTemplate { get { return GetModel("SVMChangeTemplateType"); } }
            [Obsolete("The CI PLThemeType no longer exists", true)]
            public static Model ColorTheme { get { return GetModel("PLThemeType"); } }
            /// <summary>
            /// Shares the key of the GridLayout property and is blocked at compile time in the same
            /// way.
            /// </summary>
            [Obsolete("The CI SPSContentTypeGridLayoutEx no longer exists", true)]
            public static Model ColumnsSetting { get { return GetModel("SPSContentTypeGridLayoutEx"); } }
            public static Model Command { get { return GetModel("PLSLMessageCommandType"); } }
            public static Model CommunicationPort { get { return GetModel("SPSCommunicationPortType"); } }
            public static Model ComplexSystem { get { return GetModel("ASMComplexSystemType"); } }
            public static Model ComplianceRule { get { return GetModel("SPSComplianceRuleType"); } }
            public static Model ComplianceRuleEventQueue { get { return GetModel("CREventQueueType"); } }
            public static Model Computer { get { return GetModel("SPSComputerType"); } }
            public static Model ConnectorConfiguration { get { return GetModel("SPSGenericConnectorConfigurationType"); } }
            public static Model ConnectorProvisioningForm { get { return GetModel("SPSConnectorProvisioningFormType"); } }
            public static Model Contract { get { return GetModel("SPSContractType"); } }
            public static Model CostCategory { get { return GetModel("CTMCostCategoryType"); } }
            public static Model CostCenter { get { return GetModel("SPSCostCenterType"); } }
            public static Model CostPlan { get { return GetModel("CTMCostPlanType"); } }
            public static Model Currency { get { return GetModel("SPSCurrencyType"); } }
            [Obsolete("The CI SPSDashboardType no longer exists", true)]
            public static Model Dashboard { get { return GetModel("SPSDashboardType"); } }
            [Obsolete("The CI DashboardConfigurationItem no longer exists", true)]
            public static Model DashboardContainer { get { return GetModel("DashboardConfigurationItem"); } }
            [Obsolete("The CI SPSDashboardWidgetTemplateType no longer exists", true)]
            public static Model DashboardWidgetTemplate { get { return GetModel("SPSDashboardWidgetTemplateType"); } }
            /// <summary>
            /// DataGateway looks up SPSRemoteAgentType and DataProvider looks up
            /// ASMGenericConnectorType. Neither key repeats its property's name.
            /// </summary>
            public static Model DataGateway { get { return GetModel("SPSRemoteAgentType"); } }
            public static Model DataProvider { get { return GetModel("ASMGenericConnectorType"); } }
            public static Model DatacenterInventoryConfiguration { get { return GetModel("SPSGenericConnectorConfigurationTypeDatacenter"); } }
            public static Model DeliveryItem { get { return GetModel("CTMDeliveryItemType"); } }
            public static Model DeviceConfigurationGroup { get { return GetModel("SPSDeviceConfigurationGroupType"); } }
            /// <summary>
            /// Uses an ASM key, unlike the other configuration properties, which use
            /// SPSGenericConnectorConfiguration keys.
            /// </summary>
            public static Model DeviceInventoryConfiguration { get { return GetModel("ASMInventoryConnectorTypeConfig"); } }
            [Obsolete("The CI SPSContentTypeObjectDialogTab no longer exists", true)]
            public static Model DialogPage { get { return GetModel("SPSContentTypeObjectDialogTab"); } }
            public static Model EasyrecoveryOrderForm { get { return GetModel("SVCEasyRecoveryOrderFormType"); } }
            public static Model EmRolloutPlan { get { return GetModel("SVCEMRolloutPlanType"); } }
            public static Model EmSoftwareOrderForm { get { return GetModel("SVCEMSoftwareOrderFormType"); } }
            public static Model Email { get { return GetModel("SPSEMailType"); } }
            public static Model EMailSignature { get { return GetModel("SVMEmailSignatureType"); } }
            public static Model EMailTemplate { get { return GetModel("SVMEmailTemplateType"); } }
            /// <summary>
            /// SPSTargetingMailType is also a first-column entry in _obsoleteRelations.
            /// </summary>
            [Obsolete("The CI SPSTargetingMailType no longer exists", true)]
            public static Model EMailTemplateTarget { get { return GetModel("SPSTargetingMailType"); } }
            public static Model EmpirumAutomationForm { get { return GetModel("EMPAutomationFormType"); } }
            public static Model EmpirumConnector { get { return GetModel("SPSConnectorTypeEmpirum"); } }
            #endregion // Models
        }
        #endregion

        #region Members

        /// <summary>
        /// Fixed identifier parsed once during static initialization. Guid.Parse throws on
        /// malformed input, and a throw here would surface as a TypeInitializationException on
        /// first use of DataLayerUtils. Being readonly, it cannot be reassigned.
        /// </summary>
        public static readonly Guid DwpFileInfoTypeId = Guid.Parse("07220940-71b0-ec11-4388-14dae9c52057");
        /// <summary>
        /// Public, writable and null until some code assigns it, so anything logging through it
        /// must allow for null.
        /// </summary>
        public static ILogger StorageFileLogger = null;

        /// <summary>
        /// Holds DBNull.Value in an object-typed field. DBNull.Value is the single shared instance,
        /// so this refers to that instance rather than a new value.
        /// </summary>
        static object _dbNullValue = DBNull.Value;
        /// <summary>
        /// Starts at 160,800; the underscore is only a digit separator. It is not readonly, so code
        /// inside the class can change it at run time.
        /// </summary>
        private static int _updateChunkSize = 160_800;

        #endregion //Members

        #region ExpressionEdit

        /// <summary>
        /// Per-class display expressions keyed by string. SortedList keeps keys in order and finds
        /// them by binary search. Add throws on a duplicate key while the indexer overwrites it.
        /// The default string comparer is culture-sensitive and case-sensitive.
        /// </summary>
        private static System.Collections.Generic.SortedList<string, string> _classDisplayExpressions = new System.Collections.Generic.SortedList<string, string>();
        /// <summary>
        /// Same shape as _classDisplayExpressions but kept separately, so a class and a type with
        /// the same name get separate entries.
        /// </summary>
        private static System.Collections.Generic.SortedList<string, string> _typeDisplayExpressions = new System.Collections.Generic.SortedList<string, string>();

        #endregion

        #region AsqlParser

        /// <summary>
        /// Identifiers the expression language reserves. OrdinalIgnoreCase makes membership ignore
        /// case without culture rules, so "null", "NULL" and "Null" all match. The set differs from
        /// AsqlKeywords: it includes "abs" but not "is" or "case".
        /// </summary>
        private static System.Collections.Generic.HashSet<string> _asqlReservedIdentifier = new System.Collections.Generic.HashSet<string>(StringComparer.OrdinalIgnoreCase)
    {
        "Null",
        "Then",
        "End",
        "As",
        "Like",
        "And",
        "Or",
        "When",
        "Else",
        "Not",
        "count",
        "max",
        "min",
        "sum",
        "abs",
        "reverse",
        "isnull",
        "CurrentUserID",
        "InteractiveUserID",
        "IsUsedInType",
        "in",
        "T",
        "Join",
        "TypeContext",
        "CurrentSecurity",
        "GetDate",
        "Coalesce",
        "SubQuery",
        "Combine",
        "Exists",
        "PatIndex",
        "Left",
        "Len",
        "LTrim",
        "Replace",
        "Right",
        "RTrim",
        "SubString",
        "DateAdd",
        "DateDiff",
        "DatePart",
        "NewID",
        "Cast",
        "Recursive"
    };

        #endregion

        #region ResolveKeywordIssues

        /// <summary>
        /// Class names treated as obsolete, compared with the default comparer, which is ordinal
        /// and case-sensitive. Several names appear twice in the initializer. The collection
        /// initializer calls Add, which returns false on a repeat instead of throwing, so each name
        /// is stored once, 29 distinct names in all.
        /// </summary>
        private static System.Collections.Generic.HashSet<string> _obsoleteClasses = new System.Collections.Generic.HashSet<string>()
    {
        "SPSActivityTicketIDClassBase",
        "SPSADConnectorClassConfig",
        "SPSADDomainClassConnector",
        "SPSADDomainClassImport",
        "SPSArticleClassActionWorkflowParameter",
        "SPSArticleGroupClassBase",
        "SPSAssetClassLicenseBaseAssoc",
        "SPSIACategoryClassBase",
        "SPSNIProjectClassBase",
        "SPSNIProjectPickupType",
        "SPSOrderItemClassBase",
        "SPSResourceAssocClassBase",
        "SPSResourceClassBase",
        "SPSResourceClassEnvironment",
        "SPSResourceGroupClassBase",
        "SPSResourceGroupClassEnvironment",
        "SPSResourcePickupStatus",
        "SPSSelfServiceOrderItemClassArticle",
        "SPSSelfServiceOrderItemClassArticleGroup",
        "SPSTargetingAssocClassBase",
        "SPSTargetingAutoAssignmentClassBase",
        "SPSTargetingMailTemlateClassBase",
        "SPSTargetingOrgUnitMapClassBase",
        "SPSTargetingQueryClassBase",
        "SPSWorkflowClassBase",
        "SPSWorkflowClassStats",
        "SPSWorkflowSelfServiceClassApproval",
        "SPSWorkflowSelfServiceClassArticleOrderRequest",
        "SVMKBArticleRatingClassBase",
        "SPSADConnectorClassConfig",
        "SPSADDomainClassConnector",
        "SPSADDomainClassImport",
        "SPSArticleClassActionWorkflowParameter",
        "SPSWorkflowClassBase",
        "SPSWorkflowClassStats",
        "SPSWorkflowSelfServiceClassApproval",
    };

        /// <summary>
        /// Name pairs, one per row: column 0 holds a type, class or pickup name, and column 1 a
        /// relation name on it. The rectangular array forces every row to have exactly two entries.
        /// There is no key index, so a membership check scans rows 0 to GetLength(0) - 1 comparing
        /// both columns. Many relations appear from both ends, e.g. {"SPSResourcePickupStatus",
        /// "Pickup_SPSResourceClassBase_Status"} and {"SPSResourceClassBase", "Status"}. Two rows
        /// use owner names with a -CI suffix.
        /// </summary>
        private static System.String[,] _obsoleteRelations = new System.String[,]
    {
        {
            "SPSAccountClassAD",
            "OrderGroupItems"
        },
        {
            "SPSAccountClassAD",
            "OrderItems"
        },
        {
            "SPSAccountClassAD",
            "WflScApprovalAccount"
        },
        {
            "SPSAccountClassBase",
            "ArticleAssocs"
        },
        {
            "SPSAccountClassBase",
            "ResourceAssoc"
        },
        {
            "SPSActivityTicketIDType",
            "RelatedSPSActivityTicketIDClassBase"
        },
        {
            "SPSADDomainClassBase",
            "ConfigDefaultDomain"
        },
        {
            "SPSADDomainClassBase",
            "OUMappings"
        },
        {
            "SPSADDomainPickupNamingSchema",
            "Pickup_SPSADDomainClassConnector_CnNamingSchema"
        },
        {
            "SPSArticleClassBase",
            "ArticleAssocs"
        },
        {
            "SPSArticleClassBase",
            "OrderItems"
        },
        {
            "SPSArticleClassBase",
            "WflScApprovalArticle"
        },
        {
            "SPSArticleGroupClassArticle",
            "GroupArticles"
        },
        {
            "SPSArticleGroupClassBase",
            "ArticleGroupAssocs"
        },
        {
            "SPSArticleGroupClassBase",
            "OrderGroup"
        },
        {
            "SPSArticlePickup",
            "Pickup_SPSArticleGroupClassBase_AssignmentOnTargetType"
        },
        {
            "SPSArticlePickupSet",
            "Pickup_SPSSelfServiceOrderItemClassArticle_Set"
        },
        {
            "SPSArticleTypeGroup",
            "RelatedSPSArticleGroupClassBase"
        },
        {
            "SPSAssetClassLicense",
            "BaseLicenses"
        },
        {
            "SPSAssetClassLicense",
            "UpgradedTo"
        },
        {
            "SPSAssetTypeLicenseBaseAssoc",
            "RelatedSPSAssetClassLicenseBaseAssoc"
        },
        {
            "SPSComputerClassBase",
            "ArticleAssocs"
        },
        {
            "SPSComputerClassBase",
            "OrderGroupItems"
        },
        {
            "SPSComputerClassBase",
            "OrderItems"
        },
        {
            "SPSComputerClassBase",
            "ResourceAssoc"
        },
        {
            "SPSComputerClassBase",
            "WflScApprovalComputer"
        },
        {
            "SPSCostCenterClassBase",
            "OrderItems"
        },
        {
            "SPSCostCenterClassBase",
            "TargetCostCenter"
        },
        {
            "SPSCostCenterClassBase",
            "WflScApprovalCostCenter"
        },
        {
            "SPSEnvironmentClassBase",
            "AutoAssignments"
        },
        {
            "SPSEnvironmentClassBase",
            "InstallationGroup"
        },
        {
            "SPSEnvironmentClassBase",
            "InstallationPackage"
        },
        {
            "SPSIACategoryClassBase",
            "ArticleGroups"
        },
        {
            "SPSIACategoryClassBase",
            "Articles"
        },
        {
            "SPSIACategoryType",
            "RelatedSPSIACategoryClassBase"
        },
        {
            "SPSInstallationClassPlatform",
            "InstallationGroups"
        },
        {
            "SPSLocationClassBase",
            "AutoAssignments"
        },
        {
            "SPSNIProjectClassBase",
            "InstalledOn"
        },
        {
            "SPSNIProjectClassBase",
            "LicenseDemands"
        },
        {
            "SPSNIProjectClassBase",
            "SoftwareResource"
        },
        {
            "SPSNIProjectPickupType",
            "CIValues"
        },
        {
            "SPSNIProjectPickupType",
            "Pickup_SPSNIProjectClassBase_ProjectType"
        },
        {
            "SPSNIProjectType",
            "RelatedSPSNIProjectClassBase"
        },
        {
            "SPSNIProjectType",
            "RelatedSPSResourceClassBase"
        },
        {
            "SPSNIProjectType",
            "RelatedSPSResourceClassEnvironment"
        },
        {
            "SPSOrderClassBase",
            "OrderItems"
        },
        {
            "SPSOrderItemType",
            "RelatedSPSOrderItemClassBase"
        },
        {
            "SPSOrgUnitClassBase",
            "AutoAssignments"
        },
        {
            "SPSResourceAssocType",
            "RelatedSPSResourceAssocClassBase"
        },
        {
            "SPSResourceClassBase",
            "Articles"
        },
        {
            "SPSResourceClassBase",
            "ResourceAssoc"
        },
        {
            "SPSResourceGroupClassBase",
            "Parents"
        },
        {
            "SPSResourceGroupClassBase",
            "ResourceAssoc"
        },
        {
            "SPSResourceGroupClassBase",
            "Resources"
        },
        {
            "SPSResourceGroupType",
            "RelatedSPSResourceGroupClassBase"
        },
        {
            "SPSResourceGroupType",
            "RelatedSPSResourceGroupClassEnvironment"
        },
        {
            "SPSResourcePickupStatus",
            "CIValues"
        },
        {
            "SPSResourcePickupStatus",
            "Pickup_SPSResourceClassBase_Status"
        },
        {
            "SPSResourcePickupStatus",
            "Pickup_SPSResourceClassEnvironment_Status"
        },
        {
            "SPSResourcePickupStatus",
            "Pickup_SPSResourceGroupClassBase_Status"
        },
        {
            "SPSResourcePickupStatus",
            "Pickup_SPSResourceGroupClassEnvironment_Status"
        },
        {
            "SPSSecurityGroupClassAD",
            "NiProject"
        },
        {
            "SPSSelfServiceOrderItemArticlePickupCustomProvisioningState",
            "Pickup_SPSSelfServiceOrderItemClassArticle_CustomProvisioningState"
        },
        {
            "SPSSelfServiceOrderItemArticlePickupCustomProvisioningState",
            "Pickup_SPSSelfServiceOrderItemClassArticleGroup_CustomProvisioningState"
        },
        {
            "SPSSelfServiceOrderItemArticlePickupProvisioningState",
            "Pickup_SPSSelfServiceOrderItemClassArticle_ProvisioningState"
        },
        {
            "SPSSelfServiceOrderItemArticlePickupProvisioningState",
            "Pickup_SPSSelfServiceOrderItemClassArticleGroup_ProvisioningState"
        },
        {
            "SPSSelfServiceOrderItemClassArticle",
            "ActivityTemplate"
        },
        {
            "SPSSelfServiceOrderItemClassArticle",
            "BaseTasks"
        },
        {
            "SPSSelfServiceOrderItemClassArticle",
            "SSPOrderArticleAssoc"
        },
        {
            "SPSSelfServiceOrderItemClassArticle",
            "WflScApprovalOrderItem"
        },
        {
            "SPSSelfServiceOrderItemClassArticleGroup",
            "ActivityTemplate"
        },
        {
            "SPSSelfServiceOrderItemClassArticleGroup",
            "OrderItemArticle"
        },
        {
            "SPSSelfServiceOrderItemClassArticleGroup",
            "SSPOrderArticleGroupAssoc"
        },
        {
            "SPSSelfServiceOrderItemClassBase",
            "WflScApprovalShoppingCart"
        },
        {
            "SPSSelfServiceOrderItemPickupState",
            "Pickup_SPSSelfServiceOrderItemClassArticle_State"
        },
        {
            "SPSSelfServiceOrderItemPickupState",
            "Pickup_SPSWorkflowSelfServiceClassApproval_State"
        },
        {
            "SPSSelfServiceOrderItemType",
            "RelatedSPSSelfServiceOrderItemClassArticle"
        },
        {
            "SPSSelfServiceOrderItemType",
            "RelatedSPSSelfServiceOrderItemClassArticleGroup"
        },
        {
            "SPSSoftwareClassBase",
            "RecognizedAsPackage"
        },
        {
            "SPSSupplierClassBase",
            "SupplierOrderItem"
        },
        {
            "SPSTargetingAssocClassBase",
            "Transactions"
        },
        {
            "SPSTargetingAssocPickupIAState",
            "Pickup_SPSTargetingAssocClassBase_IAState"
        },
        {
            "SPSTargetingAssocTypeBase",
            "RelatedSPSTargetingAssocClassBase"
        },
        {
            "SPSTargetingAssocTypeSoftware",
            "RelatedSPSTargetingAssocClassBase"
        },
        {
            "SPSTargetingAutoAssignmentClassBase",
            "Assignments"
        },
        {
            "SPSTargetingAutoAssignmentClassBase",
            "PackageGroups"
        },
        {
            "SPSTargetingAutoAssignmentClassBase",
            "Packages"
        },
        {
            "SPSTargetingAutoAssignmentType",
            "RelatedSPSTargetingAutoAssignmentClassBase"
        },
        {
            "SPSTargetingClassTarget",
            "ArticleAssocs"
        },
        {
            "SPSTargetingMailType",
            "RelatedSPSTargetingMailTemlateClassBase"
        },
        {
            "SPSTargetingOrgUnitMapType",
            "RelatedSPSTargetingOrgUnitMapClassBase"
        },
        {
            "SPSTargetingQueryClassBase",
            "AutoAssignments"
        },
        {
            "SPSTargetingQueryType",
            "RelatedSPSTargetingQueryClassBase"
        },
        {
            "SPSUserClassBase",
            "DelegatedResources"
        },
        {
            "SPSUserClassBase",
            "ManagedResources"
        },
        {
            "SPSUserClassBase",
            "OrderGroupItems"
        },
        {
            "SPSUserClassBase",
            "OrderItemRequestFor"
        },
        {
            "SPSUserClassBase",
            "WflContact"
        },
        {
            "SPSUserClassBase",
            "WflInitiator"
        },
        {
            "SPSUserClassBase",
            "WflScApprovalRecipient"
        },
        {
            "SPSUserClassBase",
            "WflScApprovalRequestFor"
        },
        {
            "SPSUserClassBase",
            "WflScApprovalRequestor"
        },
        {
            "SPSWorkflowTypeScArticleOrderRequest",
            "RelatedSPSWorkflowSelfServiceClassArticleOrderRequest"
        },
        {
            "SVCServicePickupPaymentCycle",
            "Pickup_SPSTargetingAssocClassBase_PaymentMethod"
        },
        {
            "SVCServicePickupPaymentCycle",
            "Pickup_SPSWorkflowSelfServiceClassApproval_PaymentMethod"
        },
        {
            "SVCServicePickupPaymentMethod",
            "Pickup_SPSTargetingAssocClassBase_OrderType"
        },
        {
            "SVCServicePickupPaymentMethod",
            "Pickup_SPSWorkflowSelfServiceClassApproval_OrderType"
        },
        {
            "SVCServiceSetPickupPaymentMethod",
            "Pickup_SPSSelfServiceOrderItemClassArticle_PriceType"
        },
        {
            "SVMKBArticleClassBase",
            "Rating"
        },
        {
            "SVMKBArticleRatingType",
            "RelatedSVMKBArticleRatingClassBase"
        },
        {
            "SPSSelfServiceOrderItemClassArticleGroup",
            "InstallOnAccount"
        },
        {
            "SPSSelfServiceOrderItemClassArticle",
            "InstallOnAccount"
        },
        {
            "SPSWorkflowSelfServiceClassApproval",
            "Account"
        },
        {
            "SPSTargetingAssocClassBase",
            "Account"
        },
        {
            "SPSResourceAssocClassBase",
            "Account"
        },
        {
            "SPSActivityTicketIDClassBase",
            "UsedInTypeSPSActivityTicketIDType"
        },
        {
            "SPSADConnectorClassConfig",
            "DefaultDomain"
        },
        {
            "SPSTargetingOrgUnitMapClassBase",
            "Domain"
        },
        {
            "SPSADDomainClassConnector",
            "CnNamingSchema"
        },
        {
            "SPSTargetingAssocClassBase",
            "Article"
        },
        {
            "SPSSelfServiceOrderItemClassArticle",
            "Article"
        },
        {
            "SPSWorkflowSelfServiceClassApproval",
            "Article"
        },
        {
            "SPSSelfServiceOrderItemClassArticle",
            "GroupArticle"
        },
        {
            "SPSTargetingAssocClassBase",
            "ArticleGroup"
        },
        {
            "SPSSelfServiceOrderItemClassArticleGroup",
            "Group"
        },
        {
            "SPSArticleGroupClassBase",
            "AssignmentOnTargetType"
        },
        {
            "SPSSelfServiceOrderItemClassArticle",
            "Set"
        },
        {
            "SPSArticleGroupClassBase",
            "UsedInTypeSPSArticleTypeGroup"
        },
        {
            "SPSAssetClassLicenseBaseAssoc",
            "UpdateLicense"
        },
        {
            "SPSAssetClassLicenseBaseAssoc",
            "BaseLicense"
        },
        {
            "SPSAssetClassLicenseBaseAssoc",
            "UsedInTypeSPSAssetTypeLicenseBaseAssoc"
        },
        {
            "SPSTargetingAssocClassBase",
            "Computer"
        },
        {
            "SPSSelfServiceOrderItemClassArticleGroup",
            "InstallOnComputer"
        },
        {
            "SPSSelfServiceOrderItemClassArticle",
            "InstallOnComputer"
        },
        {
            "SPSResourceAssocClassBase",
            "Computer"
        },
        {
            "SPSWorkflowSelfServiceClassApproval",
            "Computer"
        },
        {
            "SPSSelfServiceOrderItemClassArticle",
            "ICACostCenter"
        },
        {
            "SPSTargetingAssocClassBase",
            "CostCenter"
        },
        {
            "SPSWorkflowSelfServiceClassApproval",
            "CostCenter"
        },
        {
            "SPSTargetingAutoAssignmentClassBase",
            "Environment"
        },
        {
            "SPSResourceGroupClassEnvironment",
            "Environment"
        },
        {
            "SPSResourceClassEnvironment",
            "Environment"
        },
        {
            "SPSArticleGroupClassBase",
            "IACategory"
        },
        {
            "SPSArticleClassBase",
            "IACategory"
        },
        {
            "SPSIACategoryClassBase",
            "UsedInTypeSPSIACategoryType"
        },
        {
            "SPSResourceGroupClassBase",
            "Platforms"
        },
        {
            "SPSTargetingAutoAssignmentClassBase",
            "Location"
        },
        {
            "SPSComputerClassNIProject",
            "ReportedNIProject"
        },
        {
            "LCMLicenseDemandClassSource",
            "SourcePackage"
        },
        {
            "SPSSoftwareClassBase",
            "NiProject"
        },
        {
            "SPSNIProjectPickupType-CI",
            "Owner"
        },
        {
            "SPSNIProjectClassBase",
            "ProjectType"
        },
        {
            "SPSNIProjectClassBase",
            "UsedInTypeSPSNIProjectType"
        },
        {
            "SPSResourceClassBase",
            "UsedInTypeSPSNIProjectType"
        },
        {
            "SPSResourceClassEnvironment",
            "UsedInTypeSPSNIProjectType"
        },
        {
            "SPSOrderItemClassBase",
            "OrderItemInOrder"
        },
        {
            "SPSOrderItemClassBase",
            "UsedInTypeSPSOrderItemType"
        },
        {
            "SPSTargetingAutoAssignmentClassBase",
            "OrgUnit"
        },
        {
            "SPSResourceAssocClassBase",
            "UsedInTypeSPSResourceAssocType"
        },
        {
            "SPSArticleClassBase",
            "Resources"
        },
        {
            "SPSResourceAssocClassBase",
            "Resource"
        },
        {
            "SPSResourceGroupClassBase",
            "Children"
        },
        {
            "SPSResourceAssocClassBase",
            "Group"
        },
        {
            "SPSResourceClassBase",
            "Groups"
        },
        {
            "SPSResourceGroupClassBase",
            "UsedInTypeSPSResourceGroupType"
        },
        {
            "SPSResourceGroupClassEnvironment",
            "UsedInTypeSPSResourceGroupType"
        },
        {
            "SPSResourcePickupStatus-CI",
            "Owner"
        },
        {
            "SPSResourceClassBase",
            "Status"
        },
        {
            "SPSResourceClassEnvironment",
            "Status"
        },
        {
            "SPSResourceGroupClassBase",
            "Status"
        },
        {
            "SPSResourceGroupClassEnvironment",
            "Status"
        },
        {
            "SPSNIProjectClassBase",
            "DistributionGroup"
        },
        {
            "SPSSelfServiceOrderItemClassArticle",
            "CustomProvisioningState"
        },
        {
            "SPSSelfServiceOrderItemClassArticleGroup",
            "CustomProvisioningState"
        },
        {
            "SPSSelfServiceOrderItemClassArticle",
            "ProvisioningState"
        },
        {
            "SPSSelfServiceOrderItemClassArticleGroup",
            "ProvisioningState"
        },
        {
            "SPSSelfServiceOrderItemClassActivityTemplate",
            "OrderArticle"
        },
        {
            "SPSActivityClassBase",
            "SelfServiceArticle"
        },
        {
            "SPSTargetingAssocClassBase",
            "SSPOrderArticle"
        },
        {
            "SPSWorkflowSelfServiceClassApproval",
            "OrderItem"
        },
        {
            "SPSSelfServiceOrderItemClassActivityTemplate",
            "OrderArticleGroup"
        },
        {
            "SPSSelfServiceOrderItemClassArticle",
            "OrderItemGroup"
        },
        {
            "SPSTargetingAssocClassBase",
            "SSPOrderArticleGroup"
        },
        {
            "SPSWorkflowSelfServiceClassApproval",
            "ShoppingCart"
        },
        {
            "SPSSelfServiceOrderItemClassArticle",
            "State"
        },
        {
            "SPSWorkflowSelfServiceClassApproval",
            "State"
        },
        {
            "SPSSelfServiceOrderItemClassArticle",
            "UsedInTypeSPSSelfServiceOrderItemType"
        },
        {
            "SPSSelfServiceOrderItemClassArticleGroup",
            "UsedInTypeSPSSelfServiceOrderItemType"
        },
        {
            "SPSNIProjectClassBase",
            "Software"
        },
        {
            "SPSOrderItemClassBase",
            "Supplier"
        },
        {
            "SPSIATransactionClassBase",
            "TargetingAssoc"
        },
        {
            "SPSTargetingAssocClassBase",
            "IAState"
        },
        {
            "SPSTargetingAssocClassBase",
            "UsedInTypeSPSTargetingAssocTypeBase"
        },
        {
            "SPSTargetingAssocClassBase",
            "UsedInTypeSPSTargetingAssocTypeSoftware"
        },
        {
            "SPSResourceAssocClassBase",
            "AutoAssignment"
        },
        {
            "SPSResourceGroupClassBase",
            "AutoAssignments"
        },
        {
            "SPSResourceClassBase",
            "AutoAssignments"
        },
        {
            "SPSTargetingAutoAssignmentClassBase",
            "UsedInTypeSPSTargetingAutoAssignmentType"
        },
        {
            "SPSTargetingAssocClassBase",
            "Target"
        },
        {
            "SPSTargetingMailTemlateClassBase",
            "UsedInTypeSPSTargetingMailType"
        },
        {
            "SPSTargetingOrgUnitMapClassBase",
            "UsedInTypeSPSTargetingOrgUnitMapType"
        },
        {
            "SPSTargetingAutoAssignmentClassBase",
            "Query"
        },
        {
            "SPSTargetingQueryClassBase",
            "UsedInTypeSPSTargetingQueryType"
        },
        {
            "SPSResourceClassBase",
            "TechnicalDelegates"
        },
        {
            "SPSResourceClassBase",
            "TechnicalOwner"
        },
        {
            "SPSSelfServiceOrderItemClassArticleGroup",
            "RequestFor"
        },
        {
            "SPSSelfServiceOrderItemClassArticle",
            "RequestFor"
        },
        {
            "SPSWorkflowClassBase",
            "ContactUser"
        },
        {
            "SPSWorkflowClassBase",
            "InitiatorUser"
        },
        {
            "SPSWorkflowSelfServiceClassApproval",
            "Recipient"
        },
        {
            "SPSWorkflowSelfServiceClassApproval",
            "RequestFor"
        },
        {
            "SPSWorkflowSelfServiceClassApproval",
            "Requestor"
        },
        {
            "SPSWorkflowSelfServiceClassArticleOrderRequest",
            "UsedInTypeSPSWorkflowTypeScArticleOrderRequest"
        },
        {
            "SPSTargetingAssocClassBase",
            "PaymentMethod"
        },
        {
            "SPSWorkflowSelfServiceClassApproval",
            "PaymentMethod"
        },
        {
            "SPSTargetingAssocClassBase",
            "OrderType"
        },
        {
            "SPSWorkflowSelfServiceClassApproval",
            "OrderType"
        },
        {
            "SPSSelfServiceOrderItemClassArticle",
            "PriceType"
        },
        {
            "SVMKBArticleRatingClassBase",
            "Article"
        },
        {
            "SVMKBArticleRatingClassBase",
            "UsedInTypeSVMKBArticleRatingType"
        }
    };

        #endregion

        #region ExpressionParser

        /// <summary>
        /// Public keyword list for the expression parser. As an array, lookups are linear and case
        /// handling is left to whoever compares, while entries mix cases such as "Null" and
        /// "count". It shares most entries with _asqlReservedIdentifier, but adds "is" and "case"
        /// and lacks "abs". The field is not readonly, so the array reference itself can be
        /// replaced.
        /// </summary>
        public static System.String[] AsqlKeywords = new string[]
    {
        "Null",
        "Then",
        "End",
        "As",
        "Like",
        "And",
        "Or",
        "When",
        "Else",
        "Not",
        "is",
        "case",
        "count",
        "max",
        "min",
        "sum",
        "reverse",
        "isnull",
        "CurrentUserID",
        "InteractiveUserID",
        "IsUsedInType",
        "in",
        "T",
        "Join",
        "TypeContext",
        "CurrentSecurity",
        "GetDate",
        "Coalesce",
        "SubQuery",
        "Combine",
        "Exists",
        "PatIndex",
        "Left",
        "Len",
        "LTrim",
        "Replace",
        "Right",
        "RTrim",
        "SubString",
        "DateAdd",
        "DateDiff",
        "DatePart",
        "NewID",
        "Cast",
        "Recursive"
    };

        /// <summary>
        /// Seven column names. They mix plain names such as ID and TimeStamp with prefixed ones
        /// such as Expression-TypeID and Base-ClassAccessControl, so comparisons must use the full
        /// string including its prefix. readonly fixes only the array reference; its elements can
        /// still be overwritten.
        /// </summary>
        public static readonly System.String[] ObjectResolutionExcludedColumns = new String[] {
        "ID",
        "Expression-ObjectID",
        "TimeStamp",
        "Base-ClassAccessControl",
        "Expression-TypeCase",
        "Expression-TypeID",
        "TypeID"
    };

        #endregion

        #region RegistryIssues

        /// <summary>
        /// Holds a single class name. The trailing comma in the initializer is legal and adds no
        /// element.
        /// </summary>
        private static System.String[] _forceUsedInType = new string[]
    {
        "PDRContentWidgetClassBase",
    };
        #endregion
    }
}
