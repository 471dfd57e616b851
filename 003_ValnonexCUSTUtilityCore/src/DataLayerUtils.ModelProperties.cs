/*
 * Maps readable property names on the nested Model class to the technical CI type names that
 * GetModel accepts. Each property is expression-bodied, so every read calls GetModel again with
 * its literal string, and what GetModel does with that name decides what the caller receives.
 * Members marked Obsolete with the error flag stay declared, but any compiled reference to them
 * fails the build. The System import supplies ObsoleteAttribute, and it also means that a property
 * named like a System type shadows that type inside Model.
 */
using System;

namespace Valnonex.CUSTUtility.Core
{
	public static partial class DataLayerUtils
	{
		public sealed partial class Model
		{
			/// <summary>
			/// Only the string argument reaches GetModel. Renaming a property changes the call
			/// sites and nothing else, while editing a string changes which CI type is looked up
			/// for every caller of that property.
			/// </summary>
			public static Model EngineActivation => GetModel("PLBEActivationType");
			public static Model EngineHost => GetModel("PLBEHostType");

			/// <summary>
			/// Passing true as the second argument makes every use of this property a compile error
			/// rather than a warning. The attribute acts only at compile time, so the getter stays
			/// in the assembly, and a call made through reflection would still run GetModel with
			/// the retired name.
			/// </summary>
			[Obsolete("The CI SVCEnteoConnectorType no longer exists", true)]
			public static Model EnteoConnector => GetModel("SVCEnteoConnectorType");

			/// <summary>
			/// This connector configuration name ends in the suffix EM after the shared
			/// SPSGenericConnectorConfigurationType stem. Some configuration names further down
			/// drop the Type part of that stem, so these names cannot be built by joining one
			/// common prefix and a suffix.
			/// </summary>
			public static Model EnterpriseManagerInventoryConfiguration => GetModel("SPSGenericConnectorConfigurationTypeEM");
			/// <summary>
			/// Inside Model, and in every other part of this partial class, the simple name
			/// Environment binds to this property and not to System.Environment. Code here that
			/// needs the system class must write it fully qualified.
			/// </summary>
			public static Model Environment => GetModel("SPSEnvironmentType");
			/// <summary>
			/// Fingerprint passes SPSApplicationType, and the property name and the technical name
			/// share no word. A search for either one will not find the other, so the mapping can
			/// only be read from this line.
			/// </summary>
			public static Model Fingerprint => GetModel("SPSApplicationType");
			public static Model ContractItemGeneral => GetModel("SPSContractItemTypeGeneral");
			public static Model ContractGeneralMasterContract => GetModel("SPSContractTypeMaster");
			public static Model GeneralPeripheral => GetModel("SPSAssetTypeGenericPeripheralDevice");
			public static Model GenericConnector => GetModel("SPSGenericConnectorType");
			public static Model GlobalSystemSettings => GetModel("SPSGlobalConfigurationType");

			/// <summary>
			/// HistoryDataSource keeps its getter like the other retired entries, but the error
			/// flag stops any source file from compiling against it.
			/// </summary>
			[Obsolete("The CI SPSHistoryDataSourceType no longer exists", true)]
			public static Model HistoryDataSource => GetModel("SPSHistoryDataSourceType");

			/// <summary>
			/// Holiday passes SVMCalendarEntryType, a technical name for calendar entries rather
			/// than one named for holidays.
			/// </summary>
			public static Model Holiday => GetModel("SVMCalendarEntryType");
			public static Model IcaAccounting => GetModel("SPSIAAccountingType");
			public static Model ImportLog => GetModel("GDIEImportLogType");
			public static Model ImportSequence => GetModel("GDIEImportType");
			/// <summary>
			/// Incident, ServiceRequest, Problem, Task, Ticket and WorkflowTask all pass names that
			/// begin with SPSActivityType and differ only in the trailing word. Problem uses
			/// GroupTicket and Task uses Base, so the trailing word does not match the property
			/// name in those two cases.
			/// </summary>
			public static Model Incident => GetModel("SPSActivityTypeIncident");
			public static Model InstallationPlatform => GetModel("SPSInstallationTypePlatform");
			public static Model InvoiceItem => GetModel("CTMInvoiceItemType");

			[Obsolete("The CI SPSJsonDataSourceType no longer exists", true)]
			public static Model JsonDataSource => GetModel("SPSJsonDataSourceType");

			[Obsolete("The CI SVMKBArticleRatingType no longer exists", true)]
			public static Model KbArticleRating => GetModel("SVMKBArticleRatingType");

			public static Model KnowledgeBaseArticle => GetModel("SVMKBArticleType");
			/// <summary>
			/// ContractItemLeasing and ContractItemRent pass the identical string
			/// SPSContractItemTypeRent, so both properties call GetModel with the same argument.
			/// Editing one of the two strings on its own makes them diverge.
			/// </summary>
			public static Model ContractItemLeasing => GetModel("SPSContractItemTypeRent");
			public static Model ContractItemRent => GetModel("SPSContractItemTypeRent");
			public static Model LedgerAccount => GetModel("CTMGeneralLedgerAccountType");
			public static Model License => GetModel("SPSAssetTypeLicense");
			public static Model LicenseCatalogItem => GetModel("LISLicenseCatalogItemType");
			public static Model LicenseModel => GetModel("LCMLicenseModelType");
			public static Model LicensePool => GetModel("LCMLicensePoolType");
			/// <summary>
			/// LicenseRequirement passes a Demand name, and its Dynamic variant passes the matching
			/// DemandRule name. The word Requirement appears in neither technical name.
			/// </summary>
			public static Model LicenseRequirement => GetModel("LCMLicenseDemandType");
			public static Model LicenseRequirementDynamic => GetModel("LCMLicenseDemandRuleType");
			public static Model LisOnlineUpdateConfiguration => GetModel("SPSGenericConnectorConfigurationTypeLisUpdate");
			public static Model Location => GetModel("SPSLocationType");
			public static Model ContractItemMaintenance => GetModel("SPSContractItemTypeMaintenance");
			public static Model ManualBooking => GetModel("SPSIATransactionTypeManual");
			public static Model MatchTemplateForApplication => GetModel("LISApplicationMatchEntryType");
			public static Model Material => GetModel("CTMMaterialType");
			public static Model MaterialGroup => GetModel("CTMMaterialGroupType");
			/// <summary>
			/// The Valnonex account models resolve CIs whose technical names keep an older prefix.
			/// The property name is the only place the new name appears, so the strings must stay
			/// as they are.
			/// </summary>
			public static Model ValnonexAccount => GetModel("SPSM42AccountType");
			public static Model ValnonexMyworkspaceConnectorConfiguration => GetModel("SPSGenericConnectorConfigurationTypeM42Accounts");
			/// <summary>
			/// The configuration names on this line and on the Silverback line omit the Type
			/// segment that the SPSGenericConnectorConfigurationType entries carry. Copying the
			/// pattern of the neighbouring lines would therefore produce a different string.
			/// </summary>
			public static Model MdmAirwatchConnectorConfiguration => GetModel("SPSGenericConnectorConfigurationAirWatch");
			public static Model MdmConnector => GetModel("SPSConnectorTypeMDM");
			public static Model MdmEnrollmentOrderForm => GetModel("SVCMDMEnrollmentOrderFormType");
			public static Model MdmSilverbackConnectorConfiguration => GetModel("SPSGenericConnectorConfigurationSilverback");
			public static Model MobileConfigurationProfile => GetModel("SPSMobileConfigurationProfileType");
			public static Model MobileDevice => GetModel("SPSAssetTypeMobile");
			public static Model Monitor => GetModel("SPSMonitorType");
			public static Model MplProjectSettings => GetModel("MPLProjectSettingsType");
			public static Model MsSqlAgentJob => GetModel("SPSSQLAgentJobType");
			/// <summary>
			/// Unlike most entries, MyFormType has no upper-case module prefix in front of its type
			/// word.
			/// </summary>
			public static Model Myform => GetModel("MyFormType");
			public static Model NetinstallInventoryConflict => GetModel("SPSConflictTypeNIImport");
			public static Model NetinstallProject => GetModel("SPSNIProjectType");
			public static Model NetworkDevice => GetModel("SPSAssetTypeNetworkDevice");
			/// <summary>
			/// Note passes CTMMemorandumType, so the technical name uses Memorandum where the
			/// property says Note.
			/// </summary>
			public static Model Note => GetModel("CTMMemorandumType");

			[Obsolete("The CI SPSContentTypeSearchTab no longer exists", true)]
			public static Model ObjectSearch => GetModel("SPSContentTypeSearchTab");

			/// <summary>
			/// This prefix is written Mpl, while MplProjectSettings passes MPLProjectSettingsType.
			/// Each literal has to be kept exactly as written, case included.
			/// </summary>
			public static Model ObjectClassification => GetModel("MplClassificationType");

			/// <summary>
			/// Both OEM license entries are retired with the error flag, while License above still
			/// passes the active SPSAssetTypeLicense name.
			/// </summary>
			[Obsolete("The CI SPSAssetTypeLicenseBaseAssoc no longer exists", true)]
			public static Model OemLicenseAssoc => GetModel("SPSAssetTypeLicenseBaseAssoc");

			[Obsolete("The CI SPSAssetTypeLicenseOEM no longer exists", true)]
			public static Model OemLicense => GetModel("SPSAssetTypeLicenseOEM");

			public static Model OperationLevelAgreement => GetModel("SVCOperationLevelAgreementType");
			public static Model OracleCluster => GetModel("ASMOracleClusterType");
			public static Model OracleDatabaseInstance => GetModel("ASMOracleInstanceType");
			public static Model OracleFeatureCatalog => GetModel("ASMOracleFeatureType");
			public static Model OracleInventoryConfiguration => GetModel("SPSGenericConnectorConfigurationTypeOracle");
			public static Model OracleOption => GetModel("ASMOracleOptionType");
			public static Model Order => GetModel("SPSOrderType");

			[Obsolete("The CI SPSOrderItemType no longer exists", true)]
			public static Model OrderItem => GetModel("SPSOrderItemType");

			/// <summary>
			/// Three order item names appear in this class. OrderRequest passes
			/// SPSSelfServiceOrderItemType, the retired OrderItem passes SPSOrderItemType, and
			/// RequisitionItem passes CTMOrderItemType. Only the first and last of these still
			/// compile.
			/// </summary>
			public static Model OrderRequest => GetModel("SPSSelfServiceOrderItemType");

			[Obsolete("The CI SPSWorkflowTypeScArticleOrderRequest no longer exists", true)]
			public static Model OrderItemRequest => GetModel("SPSWorkflowTypeScArticleOrderRequest");

			public static Model OrganizationalUnit => GetModel("SPSOrgUnitType");

			[Obsolete("The CI SPSTargetingOrgUnitMapType no longer exists", true)]
			public static Model OuMapTarget => GetModel("SPSTargetingOrgUnitMapType");

			public static Model Package => GetModel("SPSPackageType");

			[Obsolete("The CI SPSResourceGroupType no longer exists", true)]
			public static Model PackageGroup => GetModel("SPSResourceGroupType");

			public static Model Payment => GetModel("CTMContractPaymentType");
			public static Model Person => GetModel("SPSUserType");
			public static Model PortableStorageMedium => GetModel("SPSPortableStorageType");
			public static Model PortalCategory => GetModel("SPSArticleCategoryType");
			public static Model Printer => GetModel("SPSPrinterType");
			public static Model Problem => GetModel("SPSActivityTypeGroupTicket");
			public static Model ProcessQueue => GetModel("SPSProcessQueueType");
			public static Model ProductVersion => GetModel("PLBAProductVersionType");
			public static Model ContractItemProfessionalService => GetModel("SPSContractItemTypeService");
			public static Model ProvisioningAssignAdGroup => GetModel("SVCServiceProvisioningTypeAssignADGroup");
			public static Model ProvisioningCreateChange => GetModel("SVCServiceProvisioningTypeCreateChange");
			public static Model ProvisioningCreateTask => GetModel("SVCServiceProvisioningTypeCreateTask");
			public static Model ProvisioningCreateWfChange => GetModel("SVCServiceProvisioningTypeCreateWFChange");
			public static Model ProvisioningExecuteScript => GetModel("SVCServiceProvisioningTypeExecuteScript");
			public static Model ProvisioningMdmEnrollment => GetModel("SVCServiceProvisioningTypeMDMEnrollment");
			public static Model ProvisioningMdmInstallApplication => GetModel("SVCServiceProvisioningTypeMDMInstallApplication");
			public static Model ProvisioningSendEMail => GetModel("SVCServiceProvisioningTypeSendEmail");
			public static Model ProvisioningUnInstallSoftwareViaAltiris => GetModel("SVCServiceProvisioningAltirisType");
			public static Model ProvisioningUnInstallSoftwareWEm => GetModel("SVCServiceProvisioningEMType");
			/// <summary>
			/// This entry passes the generic SVCServiceProvisioningTypeInstallSoftware name. Its
			/// neighbours pass names with the system word placed before Type, so none of these
			/// strings can be derived from their property names.
			/// </summary>
			public static Model ProvisioningUnInstallSoftwareWEmpirum => GetModel("SVCServiceProvisioningTypeInstallSoftware");
			public static Model ProvisioningUnInstallSoftwareWEnteo => GetModel("SVCServiceProvisioningEnteoType");
			public static Model ProvisioningUnInstallSoftwareWSccm => GetModel("SVCServiceProvisioningSCCMType");
			public static Model ContractItemPurchase => GetModel("SPSContractItemTypePurchase");

			[Obsolete("The CI SPSQueryType no longer exists", true)]
			public static Model Query => GetModel("SPSQueryType");

			public static Model QuickCallTemplate => GetModel("SPSQuickCallType");

			[Obsolete("The CI SPSContentTypeQuickStartTab no longer exists", true)]
			public static Model QuickStart => GetModel("SPSContentTypeQuickStartTab");

			/// <summary>
			/// ReductionBooking and ManualBooking are both SPSIATransactionType names. The
			/// reduction entry ends in Complain, not in a word matching its property.
			/// </summary>
			public static Model ReductionBooking => GetModel("SPSIATransactionTypeComplain");
			public static Model RepositoryBinaryComponent => GetModel("PLSLBinaryComponentType");
			public static Model RepositoryComponentCategory => GetModel("PLSLComponentCategoryType");
			public static Model RepositoryServiceConfiguration => GetModel("PLSLServiceConfigurationType");
			public static Model RepositoryXamlComponent => GetModel("PLSLXamlComponentType");
			public static Model RequisitionItem => GetModel("CTMOrderItemType");
			public static Model RequisitionTemplate => GetModel("SPSOrderTemplateType");

			[Obsolete("The CI SPSResourceAssocType no longer exists", true)]
			public static Model ResourceAssignment => GetModel("SPSResourceAssocType");

			[Obsolete("The CI SPSRESTDataSourceType no longer exists", true)]
			public static Model RestServiceDataSource => GetModel("SPSRESTDataSourceType");

			public static Model RuleCategory => GetModel("PLRECategoryType");
			public static Model SccmInventoryConfiguration => GetModel("SPSGenericConnectorConfigurationTypeSCCM");
			public static Model SccmSoftwareOrderForm => GetModel("SVCSCCMSoftwareOrderFormType");
			/// <summary>
			/// This is the only entry whose technical name starts with CUST, the same token that
			/// appears in this namespace.
			/// </summary>
			public static Model SchemaTransferDefinition => GetModel("CUSTSchemaTransferDefinitionType");
			public static Model ScriptDefinition => GetModel("SPSScriptDefinitionType");
			/// <summary>
			/// Service and ServiceSet pass article type names. ServiceBundle and ServiceGroup below
			/// pass SVCService names instead, so the shared Service word in the property names does
			/// not mean a shared technical stem.
			/// </summary>
			public static Model Service => GetModel("SPSArticleTypeService");
			public static Model ServiceBooking => GetModel("SVCServiceBookingType");
			public static Model ServiceBundle => GetModel("SVCServiceTypeBundle");
			public static Model ServiceGroup => GetModel("SVCServiceTypeConfigGroup");
			public static Model ServiceInterface => GetModel("PLBEServiceInterfaceType");
			public static Model ServiceLevelAgreement => GetModel("SVCServiceLevelAgreementType");

			[Obsolete("The CI SPSScRoleType no longer exists", true)]
			public static Model ServiceManagerRole => GetModel("SPSScRoleType");

			/// <summary>
			/// ServiceRequest belongs to the activity family described at Incident, not to the
			/// article or SVCService names around it.
			/// </summary>
			public static Model ServiceRequest => GetModel("SPSActivityTypeServiceRequest");
			public static Model ServiceSet => GetModel("SPSArticleTypeGroup");
			public static Model ServiceTimeProfile => GetModel("SVMServiceTimeProfileType");
			public static Model ShoppingCart => GetModel("SVCShoppingCartType");
			public static Model SilverbackEnrollmentOrderForm => GetModel("SVCSilverbackEnrollmentOrderFormType");
			public static Model SilverbackTagServiceForm => GetModel("SPSSilverbackTagServiceFormType");
			public static Model SimCard => GetModel("SPSAssetTypeSIM");
			/// <summary>
			/// SoftwareAllocation passes a targeting association name. The retired TargetingQuery
			/// further down comes from the same SPSTargeting stem but no longer compiles.
			/// </summary>
			public static Model SoftwareAllocation => GetModel("SPSTargetingAssocTypeSoftware");
			public static Model SoftwareProduct => GetModel("SPSSoftwareType");
			public static Model SoftwareProductTemplate => GetModel("LISSoftwareProductType");

			[Obsolete("The CI SPSAssetTypeSpecialDevice no longer exists", true)]
			public static Model SpecialDevice => GetModel("SPSAssetTypeSpecialDevice");

			[Obsolete("The CI SPSSqlQueryDataSourceType no longer exists", true)]
			public static Model SqlQueryDataSource => GetModel("SPSSqlQueryDataSourceType");

			[Obsolete("The CI SPSContentTypeStaticContentTab no longer exists", true)]
			public static Model StaticContent => GetModel("SPSContentTypeStaticContentTab");

			public static Model StockKeepingUnit => GetModel("SPSStockKeepingUnitType");

			[Obsolete("The CI SPSContentTypeStructureStatic no longer exists", true)]
			public static Model Structure => GetModel("SPSContentTypeStructureStatic");

			public static Model SystemCulture => GetModel("SPSSystemCultureType");

			[Obsolete("The CI SPSTargetingQueryType no longer exists", true)]
			public static Model TargetingQuery => GetModel("SPSTargetingQueryType");

			/// <summary>
			/// Task passes the base activity name SPSActivityTypeBase, so it is a different
			/// argument from WorkflowTask, which passes SPSActivityTypeWorkflowTask.
			/// </summary>
			public static Model Task => GetModel("SPSActivityTypeBase");
			public static Model TaskTemplate => GetModel("SPSActivityTemplateType");
			public static Model TaskTicketId => GetModel("SPSActivityTicketIDType");
			public static Model Ticket => GetModel("SPSActivityTypeTicket");
			public static Model UnderpinningContract => GetModel("SVCUnderpinningContractType");
			/// <summary>
			/// UniversalAsset passes the bare SPSAssetType name. The other asset entries, such as
			/// License, MobileDevice and SimCard, add a suffix after it.
			/// </summary>
			public static Model UniversalAsset => GetModel("SPSAssetType");

			[Obsolete("The CI SPSAssetTypeLicenseUpdate no longer exists", true)]
			public static Model UpdateLicense => GetModel("SPSAssetTypeLicenseUpdate");

			public static Model UserRole => GetModel("SPSSecurityTypeRole");
			public static Model UuxAction => GetModel("PDRActionType");
			public static Model UuxApplication => GetModel("PDRApplicationType");
			/// <summary>
			/// UuxContentWidget passes the Base content widget name. The Dialog, Email,
			/// LandingPage, List, ObjectDetails and Wizard entries below pass the same stem with
			/// their own suffix.
			/// </summary>
			public static Model UuxContentWidget => GetModel("PDRContentWidgetTypeBase");
			public static Model UuxContentWidgetTemplate => GetModel("PDRContentWidgetTemplateType");
			public static Model UuxContentWidgetTemplateView => GetModel("PDRContentWidgetTemplateViewType");
			public static Model UuxControlDescriptor => GetModel("PDRControlDescriptorType");
			public static Model UuxDataQuery => GetModel("PDRDataQueryType");
			public static Model UuxDataQueryFilter => GetModel("PDRDataQueryFilterType");

			/// <summary>
			/// UuxDatasetView passes the List widget name, and UuxPreview below passes
			/// ObjectDetails. For these widget entries, the property word and the technical suffix
			/// differ.
			/// </summary>
			public static Model UuxDatasetView => GetModel("PDRContentWidgetTypeList");

			public static Model UuxDialog => GetModel("PDRContentWidgetTypeDialog");
			public static Model UuxEMailDescriptor => GetModel("PDRContentWidgetTypeEmail");

			public static Model UuxLandingPage => GetModel("PDRContentWidgetTypeLandingPage");

			/// <summary>
			/// UuxMigrationHistory and UuxNavigationItem use the PDR prefix without the
			/// ContentWidget stem, so they are not widget variants.
			/// </summary>
			public static Model UuxMigrationHistory => GetModel("PDRMigrationHistoryType");
			public static Model UuxNavigationItem => GetModel("PDRNavigationItemType");

			public static Model UuxPreview => GetModel("PDRContentWidgetTypeObjectDetails");

			public static Model UuxStructure => GetModel("PDRContentStructureType");
			public static Model UuxTheme => GetModel("PDRThemeType");

			public static Model UuxWizard => GetModel("PDRContentWidgetTypeWizard");

			public static Model VolumeLicenseAgreement => GetModel("SPSContractTypeVolumeLicenseAgreement");
			public static Model VolumeLicenseProgram => GetModel("LISVolumeLicenseAgreemantType");
			/// <summary>
			/// WcfService and WebapiService pass names that share the PLSLServiceType stem and
			/// differ only in the final word.
			/// </summary>
			public static Model WcfService => GetModel("PLSLServiceTypeWCF");
			public static Model WebServer => GetModel("PLSLWebServerType");
			public static Model WebServiceOperation => GetModel("PLSLWebServiceOperationType");
			public static Model WebapiService => GetModel("PLSLServiceTypeWebAPI");

			/// <summary>
			/// The retired Wizard and WizardPage names are separate from UuxWizard above, which
			/// stays usable and passes a content widget name instead.
			/// </summary>
			[Obsolete("The CI SPSWizardTypeWizard no longer exists", true)]
			public static Model Wizard => GetModel("SPSWizardTypeWizard");

			[Obsolete("The CI SPSWizardTypeWizardPage no longer exists", true)]
			public static Model WizardPage => GetModel("SPSWizardTypeWizardPage");

			public static Model WorkflowAssemblyLibrary => GetModel("PLSLWorkflowAssemblyLibraryType");
			public static Model WorkflowConfiguration => GetModel("PLSLWorkflowConfigurationType");
			/// <summary>
			/// WorkflowDefinition passes a Descriptor name, so the technical name uses Descriptor
			/// where the property says Definition.
			/// </summary>
			public static Model WorkflowDefinition => GetModel("PLWEWorkflowDescriptorType");
			public static Model WorkflowEngineError => GetModel("PLWEWorkflowEngineErrorType");
			/// <summary>
			/// WorkflowInstance and WorkflowProcessInstance pass names with different prefixes,
			/// PLWE and PLSL. They are therefore two separate arguments to GetModel despite their
			/// similar property names.
			/// </summary>
			public static Model WorkflowInstance => GetModel("PLWEWorkflowInstanceType");
			public static Model WorkflowProcessInstance => GetModel("PLSLWorkflowProcessInstanceType");
			public static Model WorkflowTask => GetModel("SPSActivityTypeWorkflowTask");
			/// <summary>
			/// Workplace is the only entry here with the ASM prefix apart from the Oracle entries
			/// above.
			/// </summary>
			public static Model Workplace => GetModel("ASMWorkplaceType");

			[Obsolete("The CI SPSContentTypeWorkspace no longer exists", true)]
			public static Model Workspace => GetModel("SPSContentTypeWorkspace");

			/// <summary>
			/// WorkspaceTab passes a name ending in Tabulator, not Tab. As with every Obsolete
			/// member carrying the error flag in this class, any build that references it fails.
			/// </summary>
			[Obsolete("The CI SPSContentTypeTabulator no longer exists", true)]
			public static Model WorkspaceTab => GetModel("SPSContentTypeTabulator");
		}
	}
}
