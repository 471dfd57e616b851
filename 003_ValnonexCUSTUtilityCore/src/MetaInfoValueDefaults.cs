/*
 * Holds a fixed table of suggested MetaInfo entries and offers lookups over it. Each entry pairs a
 * schema type, a class, or an attribute of a class with a key such as DisplayExpression, TextKind
 * or BlobKind and a suggested value. Every public reader except the two display-expression helpers
 * goes through Suggestions, which copies the static table and appends a TextKind of AutoNumber for
 * each auto-number attribute reported by SPSDataEngineSchemaReader, so those readers query the
 * schema on each call. GetSuggestion and GetSuggestions filter that combined array, and
 * SuggestionsSorted and SuggestionsGrouped reorder or bucket it. DisplayExpressionSuggestion and
 * DisplayExpressionSvSuggestion read only the static table.
 */
using talnerex.SPS.DataLayer;
using talnerex.SPS.DataLayer.Schema.Internal;
using System;
using System.Collections.Generic;
using System.Linq;
namespace Valnonex.CUSTUtility.Core
{
    /// <summary>
    /// Suggestions for MetaInfo values
    /// <para />
    /// Note that there is no generic way to find out the "default" MetaInfo
    /// values for a type or class, because most of them are defined via
    /// <see cref="SPSDataEngineSchemaReader.MetaInfoDefaultValueLocator"/>.
    /// <para />
    /// </summary>
    public static class MetaInfoValueDefaults
    {
        /// <summary>
        /// Each entry is built with one of the two MetaInfoValue constructors. Type and Class
        /// entries give a name, a key and a value, while Attribute entries put the attribute name
        /// between the name and the key. Order matters because GetSuggestion,
        /// DisplayExpressionSuggestion and DisplayExpressionSvSuggestion return the first match, so
        /// an entry placed above an existing one with the same name and key changes what they
        /// return. An empty value stays in the table as a real entry: GetSuggestion and
        /// GetSuggestions skip it, while the display-expression helpers return it as an empty
        /// string.
        /// </summary>
        private static MetaInfoValue[] _suggestions = new[] {
            #region Present by default, could/should be removed

            new MetaInfoValue(Target.Type, "SVCEnteoConnectorType", "Deprecated", "True"),
            new MetaInfoValue(Target.Type, "SPSAssetTypeLicenseBaseAssoc", "Deprecated", "True"),
            new MetaInfoValue(Target.Type, "SPSAssetTypeLicenseOEM", "Deprecated", "True"),
            new MetaInfoValue(Target.Type, "SPSAssetTypeLicenseUpdate", "Deprecated", "True"),
            new MetaInfoValue(Target.Type, "SPSConnectorTypeAltiris", "Deprecated", "True"),
            new MetaInfoValue(Target.Type, "SPSOrderItemType", "Deprecated", "True"),
            new MetaInfoValue(Target.Type, "SPSResourceAssocType", "Deprecated", "True"),
            new MetaInfoValue(Target.Type, "SPSResourceGroupType", "Deprecated", "True"),
            new MetaInfoValue(Target.Type, "SPSAssetTypeSpecialDevice", "Deprecated", "True"),
            new MetaInfoValue(Target.Type, "SPSTargetingAutoAssignmentType", "Deprecated", "True"),
            new MetaInfoValue(Target.Type, "SPSTargetingMailType", "Deprecated", "True"),
            new MetaInfoValue(Target.Type, "SPSTargetingOrgUnitMapType", "Deprecated", "True"),
            new MetaInfoValue(Target.Type, "SPSScRoleType", "Deprecated", "True"),
            new MetaInfoValue(Target.Type, "SPSTargetingQueryType", "Deprecated", "True"),
            new MetaInfoValue(Target.Type, "SPSWorkflowTypeScArticleOrderRequest", "Deprecated", "True"),
            new MetaInfoValue(Target.Type, "SVMKBArticleRatingType", "Deprecated", "True"),

            new MetaInfoValue(Target.Type, "SPSUserType", "DisableUINew", "False"),

            new MetaInfoValue(Target.Type, "SPSTargetingAssocTypeSoftware", "DisplayExpression", ""),
            new MetaInfoValue(Target.Type, "SPSGlobalConfigurationType", "DisplayExpression", "'Global Config'", custom: true),
            new MetaInfoValue(Target.Type, "SPSGlobalConfigurationClassBase", "DisplayExpression", "DefaultWindowTitle", custom: true),

            new MetaInfoValue(Target.Type, "SPSResourceAssocType", "DisplayExpression", ""),
            new MetaInfoValue(Target.Type, "SPSResourceGroupType", "DisplayExpression", ""),

            new MetaInfoValue(Target.Type, "SPSSQLAgentJobType", "DisplayExpression", "RelatedSPSSQLAgentJobClassBase[[Name] + ISNULL(' ('+JobType.[DisplayString]+')','')]"),

            new MetaInfoValue(Target.Type, "SPSTargetingAssocTypeBase", "DisplayExpression", ""),
            new MetaInfoValue(Target.Type, "SPSFormTypeBase", "DisplayExpression", "RelatedSPSFormClassBase.[Name] + ' - ' + ISNULL(RelatedSPSFormClassBase.Order.[TicketNumber], '')", custom: true),
            new MetaInfoValue(Target.Type, "SPSTargetingAutoAssignmentType", "DisplayExpression", ""),
            new MetaInfoValue(Target.Type, "SPSAccountTypeAD", "DisplayExpression", "RelatedSPSAccountClassBase[ISNULL(AccountName, T(SPSAccountClassAD).NBAccountName) + ISNULL(' ('+DisplayName+')','')]") {
                Faulty = new [] {
                 "RelatedSPSAccountClassBase.AccountName+' ('+RelatedSPSAccountClassBase.DisplayName+')'"
                }
            },
            new MetaInfoValue(Target.Type, "SPSTargetingOrgUnitMapType", "DisplayExpression", ""),
            new MetaInfoValue(Target.Type, "SPSTargetingQueryType", "DisplayExpression", ""),
            new MetaInfoValue(Target.Type, "SPSWorkflowTypeScArticleOrderRequest", "DisplayExpression", ""),
            new MetaInfoValue(Target.Type, "SVCApprovalTaskType", "DisplayExpression", "RelatedSPSActivityClassBase.TicketNumber + ' - Approval for Order ' + RelatedSVCApprovalTaskClassBase.Order.TicketNumber", custom: true),
            new MetaInfoValue(Target.Type, "SVCMDMEnrollmentOrderFormType", "DisplayExpression", "RelatedSVCMDMEnrollmentOrderFormClassBase[Username + ISNULL(' ('+EmailAddress+')','')]"),
            new MetaInfoValue(Target.Type, "SVCServiceProvisioningTypeExecuteScript", "DisplayExpression", ""),
            new MetaInfoValue(Target.Type, "SVMKBArticleRatingType", "DisplayExpression", ""),

            new MetaInfoValue(Target.Type, "SPSEnvironmentType", "DisplayExpression", "RelatedSPSEnvironmentClassBase.Name", custom: true),
            new MetaInfoValue(Target.Type, "SPSUserType", "DisplayExpression", "RelatedSPSUserClassBase[LastName+ISNULL(', '+FirstName,'')]") {
                Faulty = new [] { "RelatedSPSUserClassBase.LastName+ISNULL(', '+RelatedSPSUserClassBase.FirstName, '')" }
            },
            new MetaInfoValue(Target.Type, "SPSTargetingMailType", "DisplayExpression", ""),
            new MetaInfoValue(Target.Type, "ASMWorkplaceType", "DisplayExpression", "RelatedASMWorkplaceClassBase.Name", custom: true),

            new MetaInfoValue(Target.Type, "CREventQueueType", "DisplayExpression", ""),
            new MetaInfoValue(Target.Type, "GDIEImportLogType", "DisplayExpression", ""),
            new MetaInfoValue(Target.Type, "LCMLicenseDemandRuleType", "DisplayExpression", ""),
            new MetaInfoValue(Target.Type, "PLWEWorkflowEngineErrorType", "DisplayExpression", ""),
            new MetaInfoValue(Target.Type, "LISLicenseCatalogItemType", "DisplayExpression", ""),

            new MetaInfoValue(Target.Type, "PLWEWorkflowInstanceType", "DisplayExpression", "RelatedPLWEWorkflowInstanceClassBase[Descriptor.[Name] + ' : ' + CAST([StartDate], string, 'yyyy-MM-dd HH:mm:ss.fff')]", custom: true),
            new MetaInfoValue(Target.Type, "PLBEEngineTypeCustom", "DisplayExpression", "RelatedPLBEEngineClassBase.Name + ' (' + ISNULL(RelatedPLBEEngineClassBase.RemotedType, ' - ') + ')'", custom: true),
            new MetaInfoValue(Target.Type, "PLBEActivationType", "DisplayExpression", "RelatedPLBEActivationClassBase.Name", custom: true),
            new MetaInfoValue(Target.Type, "LISSoftwareProductType", "DisplayExpression", ""),
            new MetaInfoValue(Target.Type, "PLBEHostType", "DisplayExpression", "RelatedPLBEHostClassBase.Name", custom: true),

            new MetaInfoValue(Target.Type, "SPSUserType", "UseCustomReports", "False"),
            new MetaInfoValue(Target.Type, "SPSUserType", "UseSimpleExpression", "True"),

            new MetaInfoValue(Target.Class, "SPSArticleClassActionWorkflowParameter", "Deprecated", "True"),
            new MetaInfoValue(Target.Class, "SPSArticleClassActionWorkflow", "Deprecated", "True"),
            new MetaInfoValue(Target.Class, "SPSArticleClassActionSecurityGroup", "Deprecated", "True"),
            new MetaInfoValue(Target.Class, "SPSArticleClassActionMail", "Deprecated", "True"),
            new MetaInfoValue(Target.Class, "SPSArticleClassActionInstallation", "Deprecated", "True"),
            new MetaInfoValue(Target.Class, "SPSADDomainClassConnector", "Deprecated", "True"),
            new MetaInfoValue(Target.Class, "SPSADDomainClassImport", "Deprecated", "True"),
            new MetaInfoValue(Target.Class, "SPSADConnectorClassConfig", "Deprecated", "True"),
            new MetaInfoValue(Target.Class, "SPSActivityTicketIDClassBase", "Deprecated", "True"),
            new MetaInfoValue(Target.Class, "SPSArticleClassPaymentInfo", "Deprecated", "True"),
            new MetaInfoValue(Target.Class, "SPSArticleClassActionActivity", "Deprecated", "True"),
            new MetaInfoValue(Target.Class, "SPSArticleGroupClassBase", "Deprecated", "True"),
            new MetaInfoValue(Target.Class, "SPSResourceAssocClassBase", "Deprecated", "True"),
            new MetaInfoValue(Target.Class, "SPSIACategoryClassBase", "Deprecated", "True"),
            new MetaInfoValue(Target.Class, "SVMKBArticleRatingClassBase", "Deprecated", "True"),
            new MetaInfoValue(Target.Class, "SPSWorkflowSelfServiceClassArticleOrderRequest", "Deprecated", "True"),
            new MetaInfoValue(Target.Class, "SPSWorkflowSelfServiceClassApproval", "Deprecated", "True"),
            new MetaInfoValue(Target.Class, "SPSWorkflowClassStats", "Deprecated", "True"),
            new MetaInfoValue(Target.Class, "SPSWorkflowClassBase", "Deprecated", "True"),
            new MetaInfoValue(Target.Class, "SPSTargetingQueryClassBase", "Deprecated", "True"),
            new MetaInfoValue(Target.Class, "SPSTargetingOrgUnitMapClassBase", "Deprecated", "True"),
            new MetaInfoValue(Target.Class, "SPSAssetClassLicenseBaseAssoc", "Deprecated", "True"),
            new MetaInfoValue(Target.Class, "SPSTargetingAutoAssignmentClassBase", "Deprecated", "True"),
            new MetaInfoValue(Target.Class, "SPSTargetingAssocClassBase", "Deprecated", "True"),
            new MetaInfoValue(Target.Class, "SPSTargetingMailTemlateClassBase", "Deprecated", "True"),
            new MetaInfoValue(Target.Class, "SPSOrderItemClassBase", "Deprecated", "True"),
            new MetaInfoValue(Target.Class, "SPSSelfServiceOrderItemClassArticle", "Deprecated", "True"),
            new MetaInfoValue(Target.Class, "SPSResourceClassEnvironment", "Deprecated", "True"),
            new MetaInfoValue(Target.Class, "SPSResourceGroupClassBase", "Deprecated", "True"),
            new MetaInfoValue(Target.Class, "SPSResourceGroupClassEnvironment", "Deprecated", "True"),
            new MetaInfoValue(Target.Class, "SPSNIProjectClassBase", "Deprecated", "True"),
            new MetaInfoValue(Target.Class, "SPSResourceClassBase", "Deprecated", "True"),
            new MetaInfoValue(Target.Class, "SPSNIProjectPickupType", "Deprecated", "True"),
            new MetaInfoValue(Target.Class, "SPSSelfServiceOrderItemClassArticleGroup", "Deprecated", "True"),
            new MetaInfoValue(Target.Class, "SPSResourcePickupStatus", "Deprecated", "True"),

            new MetaInfoValue(Target.Class, "GDIEImportClassSourceFile", "DisplayExpression", "FileUrl"),
            new MetaInfoValue(Target.Class, "GDIEImportClassAction", "DisplayExpression", "CASE WHEN [Insert]=0 THEN 'No ' ELSE '' END + 'Insert, ' + CASE WHEN [Update]=0 THEN 'No ' ELSE '' END + 'Update, ' + CASE WHEN [Delete]=0 THEN 'No ' ELSE '' END + 'Delete'"),
            new MetaInfoValue(Target.Class, "LISLicenseCatalogItemClassBase", "DisplayExpression", ""),
            new MetaInfoValue(Target.Class, "CREventData", "DisplayExpression", ""),
            new MetaInfoValue(Target.Class, "CUSTM42JumpShellConfigExtension", "DisplayExpression", "CommandType.[DisplayString] + ' \"' + [Command] + '\" : ' + COALESCE([TypeName],[ClassName],[AttributeName],[Label],'')"),
            new MetaInfoValue(Target.Class, "SPSGlobalConfigurationClassNetworkSettings", "DisplayExpression", "COALESCE([StartIPAddress]+' - '+[EndIPAddress], [StartIPAddress], [EndIPAddress])"),
            new MetaInfoValue(Target.Class, "PLSLIntermediateStorageClass", "DisplayExpression", "ISNULL(ComponentFullTypeName, '') + ISNULL(' - ' + User[LastName + ISNULL(', ' + FirstName,'')], '')"),
            new MetaInfoValue(Target.Class, "SPSAccountClassAD", "DisplayExpression", "ISNULL(T(SPSAccountClassBase).AccountName, NBAccountName)") {
                Faulty = new [] { "T(SPSAccountClassBase).AccountName" }
            },
            new MetaInfoValue(Target.Class, "LISSoftwareProductClassBase", "DisplayExpression", ""),
            new MetaInfoValue(Target.Class, "SPSGlobalConfigurationAssetRemoteSettings", "DisplayExpression", "RemoteControlType.DisplayString"),
            new MetaInfoValue(Target.Class, "SVMKBArticleRatingClassBase", "DisplayExpression", ""),
            new MetaInfoValue(Target.Class, "SCCMPackage", "DisplayExpression", ""),
            new MetaInfoValue(Target.Class, "GDIEImportClassSourceObject", "DisplayExpression", "Expression"),
            new MetaInfoValue(Target.Class, "PLSLWorkflowProcessInstanceClassBase", "DisplayExpression", "Workflow.T(PLSLComponentClassBase)[ISNULL(Title, Name)] + ' - ' + ISNULL( CAST(T(PLSLProcessInstanceClassBase).Start, STRING, 'yyyy-MM-dd HH:mm:ss'), '')"),
            new MetaInfoValue(Target.Class, "SPSContactColumnClassBase", "DisplayExpression", "ISNULL(DisplayName+' = ','') + Name"),
            new MetaInfoValue(Target.Class, "CREventQueueClassBase", "DisplayExpression", "SUBQUERY(SPSComplianceRuleClassBase AS cr, cr.Name, cr.[Expression-ObjectID] = base.CRID) + ISNULL(' -- ' + SUBQUERY(BasicSchemaObjectType AS type, type.Name + ISNULL(' ('+type.DisplayName+')', ''), type.ID = base.CIID), '')"),
            new MetaInfoValue(Target.Class, "SVMActivityPickupPriorityMapping", "DisplayExpression", ""),
            new MetaInfoValue(Target.Class, "CTMContractItemClassFreightTerm", "DisplayExpression", "FreightCostRegulation.[DisplayString] + ' (' + CAST(FreightCostRegulation.[Value], string) + ')'"),
            new MetaInfoValue(Target.Class, "CTMContractItemClassMaintenance", "DisplayExpression", ""),
            new MetaInfoValue(Target.Class, "CTMContractItemClassPhoneSupport", "DisplayExpression", ""),
            new MetaInfoValue(Target.Class, "CTMContractItemClassRepairService", "DisplayExpression", "ServiceType.[DisplayString] + ' (' + CAST(ServiceType.[Value], string) + ')'"),
            new MetaInfoValue(Target.Class, "CTMContractItemClassService", "DisplayExpression", ""),
            new MetaInfoValue(Target.Class, "GDIEImportClassMapRule", "DisplayExpression", "DestAttribName"),
            new MetaInfoValue(Target.Class, "CTMContractItemClassTerm", "DisplayExpression", ""),
            new MetaInfoValue(Target.Class, "CTMCostPlanPickupCalculationMethod", "DisplayExpression", ""),
            new MetaInfoValue(Target.Class, "LCMLicenseDemandClassLicenseAssignment", "DisplayExpression", ""),
            new MetaInfoValue(Target.Class, "LCMLicenseDemandClassSource", "DisplayExpression", ""),
            new MetaInfoValue(Target.Class, "PLSLProcessInstanceClassRelatedObject", "DisplayExpression", "JOIN(BasicSchemaObjectType, L.TypeID = R.ID)[ISNULL(DisplayName,Name)] + ISNULL(' - ' + JOIN(SPSCommonClassBase, L.ObjectID = R.UsedInType)[COALESCE(T(SPSSelfServiceOrderItemClassBase).TicketNumber,T(SVCServiceBookingClassBase).BookingID,T(SPSComputerClassBase).Name,T(SPSAssetClassBase).Name,T(SPSActivityClassBase).TicketNumber,T(SPSGenericConnectorClassBase).Name,T(SPSADDomainImportClassBaseDN).Name,T(SPSSecurityGroupClassAD).Name,T(GDIEImportLogClassBase).ImportSequence.Name)], '')") { JoinNeeded = true },
            new MetaInfoValue(Target.Class, "PLSLXamlComponentClassStep", "DisplayExpression", "CAST(Position, STRING)+': '+ISNULL(Name,'')+' - '+JOIN(PLSLXamlComponentClassVersion, L.Version = R.ID)[CAST(MajorVersion,STRING)+'.'+CAST(MinorVersion,STRING)]") { JoinNeeded = true },
            new MetaInfoValue(Target.Class, "PLSLXamlComponentClassVersionResource", "DisplayExpression", "Version[CAST(MajorVersion,STRING)+'.'+RIGHT('000'+CAST(MinorVersion,string), 3)]") {
                Faulty = new [] { "Value", "CAST(Version.MajorVersion,STRING)+'.'+CAST(Version.MinorVersion,STRING)", "Version[CAST(MajorVersion,STRING)+'.'+CAST(MinorVersion,STRING)]" }
            },
            new MetaInfoValue(Target.Class, "PLSLXamlComponentClassVersion", "DisplayExpression", "ISNULL(CAST(MajorVersion,string) + '.' + RIGHT('000'+CAST(MinorVersion,string), 3), 'ERROR')") {
                Faulty = new [] { "CAST(MajorVersion,string) + '.' + CAST(MinorVersion,string)", "T(PLSLComponentClassBase)[COALESCE(Title,Name,'[Unnamed]')] + ': ' + CAST(MajorVersion,string) + '.' + ISNULL(CAST(MajorVersion,string) + '.' + CAST(MinorVersion,string), '[]')" }
            },
            new MetaInfoValue(Target.Class, "PLSLXamlComponentClassVersion", "SvDisplayExpression", "T(PLSLComponentClassBase)[COALESCE(Title,Name,'[Unnamed]')] + ' - ' + ISNULL(CAST(MajorVersion,string) + '.' + RIGHT('000'+CAST(MinorVersion,string), 3), '[]')") {
                Faulty = new [] { "T(PLSLComponentClassBase)[COALESCE(Title,Name,'[Unnamed]')] + ': ' + CAST(MajorVersion,string) + '.' + ISNULL(CAST(MajorVersion,string) + '.' + CAST(MinorVersion,string), '[]')" }
            },
            new MetaInfoValue(Target.Class, "CTMCostPlanItemClassBase", "DisplayExpression", ""),
            new MetaInfoValue(Target.Class, "SVCShoppingCartClassItem", "DisplayExpression", "CAST([OrderAmount], STRING) + ' x ' + Service.[SSPName]", custom: true),
            new MetaInfoValue(Target.Class, "SCCMPackageProgram", "DisplayExpression", "ProgramName"),
            new MetaInfoValue(Target.Class, "SVCServiceProvisioningSCCMProgramClassBase", "DisplayExpression", ""),
            new MetaInfoValue(Target.Class, "SPSContentClassQuickStartTabBase", "DisplayExpression", "T(SPSActionClassBase).[Name] + ISNULL(' (' + ItemType.DisplayString + ')', '')"),
            new MetaInfoValue(Target.Class, "SPSConnectorManagementTypePickup", "DisplayExpression", "DisplayString"),
            new MetaInfoValue(Target.Class, "SPSConnectorClassSCCMLocation", "DisplayExpression", "SCCMHost"),
            new MetaInfoValue(Target.Class, "SPSConnectorClassSCCM", "DisplayExpression", "T(SPSConnectorClassBase).Name"),
            new MetaInfoValue(Target.Class, "SPSConnectorClassEnterpriseManager", "DisplayExpression", "T(SPSConnectorClassBase).Name"),
            new MetaInfoValue(Target.Class, "SPSConnectorClassEnteo", "DisplayExpression", "T(SPSConnectorClassBase).Name"),
            new MetaInfoValue(Target.Class, "SPSConnectorClassEmpirum", "DisplayExpression", "T(SPSConnectorClassBase).Name"),
            new MetaInfoValue(Target.Class, "SPSConnectorClassAltirisLocation", "DisplayExpression", "AltirisHost"),
            new MetaInfoValue(Target.Class, "SPSConnectorClassAltiris", "DisplayExpression", "T(SPSConnectorClassBase).Name"),
            new MetaInfoValue(Target.Class, "SPSConnectorClassAD", "DisplayExpression", "T(SPSConnectorClassBase).Name"),
            new MetaInfoValue(Target.Class, "SPSComputerClassNetworkCard", "DisplayExpression", "ISNULL([Model], '') + ISNULL(' -- ' + CASE WHEN MACAddress = 'Unknown' THEN NULL ELSE MACAddress END, '')"),
            new MetaInfoValue(Target.Class, "SPSComputerClassSoundCard", "DisplayExpression", "Model"),
            new MetaInfoValue(Target.Class, "SPSComputerClassOpticalDrive", "DisplayExpression", "Model"),
            new MetaInfoValue(Target.Class, "SPSComputerClassModem", "DisplayExpression", "ISNULL(Type.[DisplayString] + ' ', '') + ISNULL([Model],'') + ISNULL(' - '+ComPort,'')"),
            new MetaInfoValue(Target.Class, "SPSComputerClassMemoryModule", "DisplayExpression", "MemoryType"),
            new MetaInfoValue(Target.Class, "SPSComputerClassHardDisk", "DisplayExpression", "ISNULL([Model],'?') + ISNULL(' - ' + [SerialNumber],'')"),
            new MetaInfoValue(Target.Class, "SPSComputerClassGraphicCard", "DisplayExpression", "COALESCE(Model + ' (' + Manufacturer + ')', Model, '(' + Manufacturer + ')')"),
            new MetaInfoValue(Target.Class, "SPSComputerClassDiskPartition", "DisplayExpression", "DriveLetter + ': (' + ISNULL(PartitionType, '---') + ')'"),
            new MetaInfoValue(Target.Class, "SPSComplianceRuleConditionClause", "DisplayExpression", "COALESCE(JOIN(BasicSchemaObjectClass, L.AttributeId = R.ID)[COALESCE(DisplayNameCustom,DisplayName,Name)], JOIN(BasicSchemaAttributeClass, L.AttributeId = R.ID)[COALESCE(DisplayNameCustom,DisplayName,Name)], '?') + ' ' + ISNULL(Operator.DisplayString,'?') + ' ' + CASE WHEN Operator IN (0,1,2,3,4,5,10,11) THEN COALESCE(ValueExpression,Value,'') ELSE '' END") {
                Faulty = new [] { "JOIN(BasicSchemaAttributeClass, L.AttributeId = R.ID)[COALESCE(DisplayNameCustom,DisplayName,Name)] + ' ' + ISNULL(Operator.DisplayString,'?') + ' ' + CASE WHEN Operator IN (0,1,2,3,4,5,10,11) THEN COALESCE(ValueExpression,Value,'') ELSE '' END" }
            },
            new MetaInfoValue(Target.Class, "SPSComplianceRuleClassRestrictedTypes", "DisplayExpression", "SUBQUERY(BasicSchemaObjectType AS t, t.Name, t.[ID] = base.[CIID])"),
            new MetaInfoValue(Target.Class, "SPSComplianceRuleChangeData", "DisplayExpression", "TargetExpression"),
            new MetaInfoValue(Target.Class, "SPSContentClassSearchTabLink", "DisplayExpression", "LinkedTab.T(SPSActionClassBase).Name"),
            new MetaInfoValue(Target.Class, "SPSContentClassSearchTabType", "DisplayExpression", "SUBQUERY(BasicSchemaObjectType AS t, t.Name, t.ID=base.NewObjectType)"),
            new MetaInfoValue(Target.Class, "SPSCurrencyExchangeRateClassItem", "DisplayExpression", "SourceCurrencyCode + ' - ' + TargetCurrencyCode + ISNULL(' (' + CAST([Date],string,'yyyy-MM-dd') + ')','')"),
            new MetaInfoValue(Target.Class, "SPSCustomStringsClass", "DisplayExpression", "Key"),
            new MetaInfoValue(Target.Class, "SPSSoftwareClassADGroup", "DisplayExpression", "T(SPSSoftwareClassBase).Name + ISNULL(', ' + ADGroup.[Name],'')", custom: true),
            new MetaInfoValue(Target.Class, "SPSSoftwareClassAlert", "DisplayExpression", ""),
            new MetaInfoValue(Target.Class, "PLSCRuleDimensionOU", "DisplayExpression", "OU.Name"),
            new MetaInfoValue(Target.Class, "PLSCRuleDimensionLocation", "DisplayExpression", "Location.Name"),
            new MetaInfoValue(Target.Class, "PLSCAttributeRuleClassBase", "DisplayExpression", "AttributeId.BelongsToSchemaObjectClass.DisplayName + '.' + AttributeId.DisplayName"),
            new MetaInfoValue(Target.Class, "PLSCAccessRule", "DisplayExpression", "Action.[Name]"),
            new MetaInfoValue(Target.Class, "PLBEServiceInterfaceClassVersion", "DisplayExpression", "ContractType + ISNULL(' (' + Version + ')','')"),
            new MetaInfoValue(Target.Class, "PLWEWorkflowEngineErrorClassBase", "DisplayExpression", ""),
            new MetaInfoValue(Target.Class, "SPSRatingClassBase", "DisplayExpression", "ISNULL(COALESCE(T(SVCServiceBookingClassBase).[BookingID], T(SPSActivityClassBase).[TicketNumber], T(SPSSelfServiceOrderItemClassBase).[TicketNumber]) + ' : ','') + CAST(Rate, string) + '*' + ISNULL(' - ' + User[LastName + ISNULL(', ' + FirstName,'')],'')", custom: true) {
                Faulty = new [] { "COALESCE(T(SVCServiceBookingClassBase).[BookingID], T(SPSActivityClassBase).[TicketNumber], T(SPSSelfServiceOrderItemClassBase).[TicketNumber]) + ' : ' + CAST(Rate, string) + ' - ' + User[LastName + ISNULL(', ' + FirstName,'')]" }
            },
            new MetaInfoValue(Target.Class, "SPSObjectClassDependency", "DisplayExpression", ""),
            new MetaInfoValue(Target.Class, "SPSScriptDefinitionClassParameter", "DisplayExpression", "Name"),
            new MetaInfoValue(Target.Class, "SPSMonitorClass", "DisplayExpression", "T(SPSAssetClassBase).Name", custom: true),
            new MetaInfoValue(Target.Class, "PLWEWorkflowEngineValidityPickup", "DisplayExpression", "DisplayText"),
            new MetaInfoValue(Target.Class, "SPSGlobalConfigurationClassServices", "DisplayExpression", "Transport") {
                Faulty = new [] { "Transform" }
            },
            new MetaInfoValue(Target.Class, "SPSGlobalConfigurationClassLicenseManagement", "DisplayExpression", ""),
            new MetaInfoValue(Target.Class, "SPSGlobalConfigurationClassContractManagement", "DisplayExpression", ""),
            new MetaInfoValue(Target.Class, "PLWEWorkflowInstanceClassBase", "DisplayExpression", "Descriptor.[Name] + ' : ' + CAST([StartDate], string, 'yyyy-MM-dd HH:mm:ss.fff')"),
            new MetaInfoValue(Target.Class, "PLWEWorkflowInstanceClassParams", "DisplayExpression", "ParamName"),
            new MetaInfoValue(Target.Class, "SPSEmailClassBase", "DisplayExpression", "T(SPSEMailClassAddress).[Address] + ' (' + T(SPSEMailClassAddress).[DisplayName] + ') ' + ISNULL(Status.[DisplayString], '')", custom: true),
            new MetaInfoValue(Target.Class, "SPSEMailClassAttachment", "DisplayExpression", "Name"),
            new MetaInfoValue(Target.Class, "SPSEMailClassAddress", "DisplayExpression", "[Address] + ISNULL(' ('+AddressKind.Name+')','')"),
            new MetaInfoValue(Target.Class, "SPSEMailAddressKind", "DisplayExpression", "Name"),
            new MetaInfoValue(Target.Class, "SPSInventoryClassApplication", "DisplayExpression", "ReportedApplication.[Name] + ISNULL(' ' + ReportedApplication.[Version],'') + ISNULL(' (' + ReportedApplication.Manufacturer + ')', '')"),
            new MetaInfoValue(Target.Class, "SPSComplianceRuleActions", "DisplayExpression", "COALESCE(CAST([OrderNumber], string) + ': ' + Action.[DisplayString] + ' (' + CAST([LCID], string) + ') ' + T(SPSComplianceRuleClassBase).[Name], Action.[DisplayString] + ' ' + T(SPSComplianceRuleClassBase).[Name])") {
                Faulty = new [] { "CAST([OrderNumber], string) + ': ' + Action.[DisplayString] + ' (' + CAST([LCID], string) + ') ' + T(SPSComplianceRuleClassBase).[Name]" }
            },
            new MetaInfoValue(Target.Class, "SPSComplianceRuleAdditionalAttributes", "DisplayExpression", "Alias"),
            new MetaInfoValue(Target.Class, "SPSAssetClassLicenseExclusiveUsage", "DisplayExpression", "ValidForTarget[CASE WHEN UsedInTypeSPSAssetTypeMobile IS NOT NULL THEN ISNULL('Mobile Device: '+ T(SPSComputerClassBase).Name, '') ELSE ISNULL('Computer: '+ T(SPSComputerClassBase).Name, '') + ISNULL('User: ' +T(SPSUserClassBase).LastName  +ISNULL(', ' + T(SPSUserClassBase).FirstName,'') , '') +ISNULL('OrgUnit: ' +ISNULL(T(SPSOrgUnitClassBase).IDName + ' - ','') + T(SPSOrgUnitClassBase).NAME, '')   + ISNULL('Location: ' + T(SPSLocationClassBase).Name,'')  + ISNULL('CostCenter: ' + ISNULL(T(SPSCostCenterClassBase).IDNumber + ' - ','') + T(SPSCostCenterClassBase).NAME,'') END]"),
            new MetaInfoValue(Target.Class, "SVCServiceProvisioningClassBaseExecuteScript", "DisplayExpression", ""),
            new MetaInfoValue(Target.Class, "SVCServiceProvisioningAltirisProgramClassBase", "DisplayExpression", ""),
            new MetaInfoValue(Target.Class, "PLBEActivationClassSchedule", "DisplayExpression", "[Name] + ISNULL(' (' + ScheduleType[DisplayString] + ')', '')"),
            new MetaInfoValue(Target.Class, "SVCMDMEnrollmentOrderFormClassBase", "DisplayExpression", "Username + ISNULL(' ('+EmailAddress+')','')"),
            new MetaInfoValue(Target.Class, "PLBEActivationClassTask", "DisplayExpression", "T(PLBEActivationClassBase).Name"),
            new MetaInfoValue(Target.Class, "SVCApprovalTaskClassBase", "DisplayExpression", "T(SPSActivityClassBase).TicketNumber + ' - Approval for Order ' + Order.TicketNumber", custom: true),
            new MetaInfoValue(Target.Class, "SPSWizardClassWizardPage", "DisplayExpression", "ISNULL(Wizard.[Name] + ' : ', '') + CAST(Position, string) + ' - ' + Name", custom: true),
            new MetaInfoValue(Target.Class, "SchemaSecurityDefinition", "DisplayExpression", ""),
            new MetaInfoValue(Target.Class, "PLBEActivationClassBase", "DisplayExpression", ""),
            new MetaInfoValue(Target.Class, "SchemaSecurityView", "DisplayExpression", ""),
            new MetaInfoValue(Target.Class, "SPSActionTaskClassObjectState", "DisplayExpression", "CAST(StateID.[Value], STRING) + ' - ' + StateID.[DisplayString]"),
            new MetaInfoValue(Target.Class, "SPSActionTaskClassObjectType", "DisplayExpression", "SUBQUERY(BasicSchemaObjectType AS type, type.DisplayName, type.[ID] = base.[TypeID])"),
            new MetaInfoValue(Target.Class, "SPSActivityClassAlert", "DisplayExpression", "T(SPSActivityClassBase).TicketNumber + ' (Alert)'"),
            new MetaInfoValue(Target.Class, "SPSActivityClassTimeTracking", "DisplayExpression", "User[LastName + ISNULL(', ' + FirstName,'')] + ' -- ' + ISNULL(CAST([Begin], string, 'yyyy-MM-dd HH:mm'), '?') + ' -- ' + ISNULL(CAST([End], string, 'yyyy-MM-dd HH:mm'), '?')"),
            new MetaInfoValue(Target.Class, "SPSActivityClassUnitOfWork", "DisplayExpression", "ActivityAction.[DisplayString] + ' - ' + CAST([CreatedDate], string, 'yyyy-MM-dd HH:mm:ss') + Creator[' - ' + LastName + ISNULL(', ' + FirstName,'')]"),
            new MetaInfoValue(Target.Class, "SPSActivityClassUnitOfWork", "SvDisplayExpression", "CAST(CreatedDate, string, 'yyyy-MM-dd HH:mm:ss') + ' - ' + ActivityAction.DisplayString + ISNULL(' - ' + Creator[LastName + ISNULL(', ' + FirstName,'')], '')"),
            new MetaInfoValue(Target.Class, "SLMConfigClassBase", "DisplayExpression", "Weekday + ' ' + CAST(StartTime / 60, string) + ':' + RIGHT('0' + CAST(StartTime - (60*(StartTime/60)), string),2) + '-' + CAST(EndTime / 60, string) + ':' + RIGHT('0' + CAST(EndTime - (60*(EndTime/60)), string),2)"),
            new MetaInfoValue(Target.Class, "PLSCTypeRule", "DisplayExpression", "SUBQUERY(BasicSchemaObjectType AS type, type.[Name], base.[Type] = type.[ID])"),
            new MetaInfoValue(Target.Class, "SPSActivityClassWorkflowTask", "DisplayExpression", "Name"),
            new MetaInfoValue(Target.Class, "SPSAssetClassLicenseBaseLicense", "DisplayExpression", "ISNULL(BaseLicense[T(SPSAssetClassBase).Name + ', ' + Type.DisplayString] + ', ','') + ISNULL(BaseLicense.LicenseModel.Name, '?')"),
            new MetaInfoValue(Target.Class, "SPSArticleClassActionWorkflow", "DisplayExpression", "T(SPSArticleClassBase).[Name] + ' -- ' + ISNULL(Workflow.[Name], '?')"),
            new MetaInfoValue(Target.Class, "SPSAlertDescriptorClassSubscribers", "DisplayExpression", "SubscribedRole.Name"),
            new MetaInfoValue(Target.Class, "SPSAlertingConfiguration", "DisplayExpression", "Mode.DisplayString"),
            new MetaInfoValue(Target.Class, "SPSGlobalConfigurationAssetRemoteSettings", "SvDisplayExpression", "RemoteControlType.DisplayString + ISNULL(': '+ClientPath,'') + ISNULL(' ('+ClientUrl+')','')") {
                Faulty = new [] { "RemoteControlType.DisplayString + '' + ISNULL(': '+ClientPath,'') + ISNULL(' ('+ClientUrl+')','')" }
            },
            new MetaInfoValue(Target.Class, "SPSWizardClassWizardPage", "SvDisplayExpression", "RIGHT('000'+CAST(ISNULL(Position,0),string),4) + ' - ' + ISNULL(Name, '?')"),
            new MetaInfoValue(Target.Class, "PDRDataQueryClassColumn", "SvDisplayExpression", "RIGHT('0000'+CAST(ISNULL(Position,0),string),5) + ' - ' + ISNULL(Title, Name)"),
            new MetaInfoValue(Target.Attribute, "PLBEActivationClassTask", "ActivationParms", "BlobKind", "Dto") {
                Faulty = new [] { "Binary" }
            },
            new MetaInfoValue(Target.Attribute, "PLWEWorkflowInstanceClassBase", "Args", "BlobKind", "WorkflowArgs"),
            new MetaInfoValue(Target.Attribute, "PLSLIntermediateStorageClass", "Data", "BlobKind", "StorageObject"),
            new MetaInfoValue(Target.Attribute, "SPSEMailClassAttachment", "Data", "BlobKind", "File"),
            new MetaInfoValue(Target.Attribute, "SPSContentClassObjectDialogTab", "FormXml", "BlobKind", "ZippedXml"),
            new MetaInfoValue(Target.Attribute, "SPSContentClassObjectDialogTab", "InitialPageFormXml", "BlobKind", "ZippedXml"),
            new MetaInfoValue(Target.Attribute, "SPSContentClassObjectDialogTab", "OriginalVersion", "BlobKind", "ZippedXml"),
            new MetaInfoValue(Target.Attribute, "SPSContentClassObjectDialogTab", "PreviousVersion", "BlobKind", "ZippedXml"),
            new MetaInfoValue(Target.Attribute, "SPSProcessQueueClassItem", "SerializedInfo", "BlobKind", "ZippedXml"),
            new MetaInfoValue(Target.Attribute, "SPSComplianceRuleActions", "Template", "BlobKind", "ZippedXml"),
            new MetaInfoValue(Target.Attribute, "SPSUserClassBase", "UserProfileXml", "BlobKind", "ZippedXml"),
            new MetaInfoValue(Target.Attribute, "PLWEWorkflowInstanceClassBase", "WorkflowState", "BlobKind", "ZippedWorkflow"),
            new MetaInfoValue(Target.Attribute, "SPSGlobalConfigurationClassContractManagement", "AvailableContractItemStatuses", "PickupClass", "SPSCommonPickupObjectStatus"),
            new MetaInfoValue(Target.Attribute, "SPSGlobalConfigurationClassContractManagement", "AvailableContractStatuses", "PickupClass", "SPSCommonPickupObjectStatus"),
            new MetaInfoValue(Target.Attribute, "SPSGlobalConfigurationClassAssetManagement", "EligibleEndOfLifeStatuses", "PickupClass", "SPSCommonPickupObjectStatus"),
            new MetaInfoValue(Target.Attribute, "SPSGlobalConfigurationClassServiceCatalog", "ExcludeAccountsWhereStatusIn", "PickupClass", "SPSCommonPickupObjectStatus"),
            new MetaInfoValue(Target.Attribute, "SPSGlobalConfigurationClassServiceCatalog", "ExcludeComputersWhereStatusIn", "PickupClass", "SPSCommonPickupObjectStatus"),
            new MetaInfoValue(Target.Attribute, "SPSGlobalConfigurationClassServiceDesk", "ExcludeComputersWhereStatusIn", "PickupClass", "SPSCommonPickupObjectStatus"),
            new MetaInfoValue(Target.Attribute, "SPSGlobalConfigurationClassServiceCatalog", "ExcludeUsersWhereStatusIn", "PickupClass", "SPSCommonPickupObjectStatus"),
            new MetaInfoValue(Target.Attribute, "SPSGlobalConfigurationClassServiceDesk", "ExcludeUsersWhereStatusIn", "PickupClass", "SPSCommonPickupObjectStatus"),
            new MetaInfoValue(Target.Attribute, "SPSGlobalConfigurationClassAssetManagement", "RelevantForLicenseComplianceStatuses", "PickupClass", "SPSCommonPickupObjectStatus"),
            new MetaInfoValue(Target.Attribute, "SPSGlobalConfigurationClassContractManagement", "StandartStatusFilterForCostReports", "PickupClass", "SPSCommonPickupObjectStatus"),
            new MetaInfoValue(Target.Attribute, "PDRThemeClassBase", "ActionBtnColor", "TextKind", "HtmlColor"),
            new MetaInfoValue(Target.Attribute, "PDRThemeClassBase", "ActiveColor", "TextKind", "HtmlColor"),
            new MetaInfoValue(Target.Attribute, "SPSComputerClassApplicationUsage", "ApplicationVersion", "TextKind", "Version"),
            new MetaInfoValue(Target.Attribute, "SPSApplicationClassUsage", "ApplicationVersion", "TextKind", "Version"),
            new MetaInfoValue(Target.Attribute, "CUSTM42DynamicApprovalWorkflowConfigClassStep", "ApprovalTaskBookingASQLFilter", "TextKind", "Asql"),
            new MetaInfoValue(Target.Attribute, "SPSQueryClassBase", "ASQL", "TextKind", "Asql"),
            new MetaInfoValue(Target.Attribute, "SPSArticleClassBase", "ASQLBookingConsumerStatement", "TextKind", "Asql"),
            new MetaInfoValue(Target.Attribute, "CUSTM42DynamicApprovalWorkflowConfigClassStep", "ASQLCondition", "TextKind", "Asql"),
            new MetaInfoValue(Target.Attribute, "SPSArticleClassBase", "ASQLCustomCommentStatement", "TextKind", "Asql"),
            new MetaInfoValue(Target.Attribute, "SPSArticleClassBase", "ASQLCustomPriceStatement", "TextKind", "Asql"),
            new MetaInfoValue(Target.Attribute, "CUSTM42DynamicApprovalWorkflowConfigClassStep", "ASQLExpression", "TextKind", "Asql"),
            new MetaInfoValue(Target.Attribute, "SPSArticleClassBase", "ASQLFilterStatement", "TextKind", "Asql"),
            new MetaInfoValue(Target.Attribute, "SPSArticleClassBase", "ASQLInstanceStatement", "TextKind", "Asql"),
            new MetaInfoValue(Target.Attribute, "CUSTM42DeletionClassBase", "AsqlNodes", "TextKind", "Xml"),
            new MetaInfoValue(Target.Attribute, "CUSTM42DeletionClassBase", "AsqlPath", "TextKind", "Asql"),
            new MetaInfoValue(Target.Attribute, "SPSArticleClassBase", "ASQLTargetStatement", "TextKind", "Asql"),
            new MetaInfoValue(Target.Attribute, "SPSConnectorClassBase", "Assembly", "TextKind", "Assembly"),
            new MetaInfoValue(Target.Attribute, "SPSGenericConnectorConfigurationClassImportSettings", "Assembly", "TextKind", "Assembly"),
            new MetaInfoValue(Target.Attribute, "PLBEEngineClassBase", "Assembly", "TextKind", "Assembly"),
            new MetaInfoValue(Target.Attribute, "CTMEngineMailClassBase", "AttachmentFilePaths", "TextKind", "File"),
            new MetaInfoValue(Target.Attribute, "SPSGlobalConfigurationClassContractManagement", "AvailableContractItemStatuses", "TextKind", "PickupList"),
            new MetaInfoValue(Target.Attribute, "SPSGlobalConfigurationClassContractManagement", "AvailableContractStatuses", "TextKind", "PickupList"),
            new MetaInfoValue(Target.Attribute, "SPSComputerClassGraphicCard", "BIOSVersion", "TextKind", "Version"),
            new MetaInfoValue(Target.Attribute, "SPSComputerClassBase", "BIOSVersion", "TextKind", "Version"),
            new MetaInfoValue(Target.Attribute, "PDRThemeClassBase", "BodyBgColor", "TextKind", "HtmlColor"),
            new MetaInfoValue(Target.Attribute, "PDRThemeClassBase", "BodyIconColor", "TextKind", "HtmlColor"),
            new MetaInfoValue(Target.Attribute, "PDRThemeClassBase", "BodyTextColor", "TextKind", "HtmlColor"),
            new MetaInfoValue(Target.Attribute, "PDRControlDescriptorClassBase", "BodyXslt", "TextKind", "Xslt"),
            new MetaInfoValue(Target.Attribute, "PDRThemeClassBase", "BtnColor", "TextKind", "HtmlColor"),
            new MetaInfoValue(Target.Attribute, "SPSAccountClassADUSer", "BusinessFax", "TextKind", "Phone"),
            new MetaInfoValue(Target.Attribute, "SPSUserClassBase", "BusinessPhone", "TextKind", "Phone"),
            new MetaInfoValue(Target.Attribute, "SPSAccountClassADUSer", "BusinessPhone", "TextKind", "Phone"),
            new MetaInfoValue(Target.Attribute, "SPSComputerClassSession", "ClientIPAddress", "TextKind", "IP"),
            new MetaInfoValue(Target.Attribute, "SPSGlobalConfigurationAssetRemoteSettings", "ClientUrl", "TextKind", "Url"),
            new MetaInfoValue(Target.Attribute, "SPSActionTaskClassBase", "CodeAssembly", "TextKind", "Assembly"),
            new MetaInfoValue(Target.Attribute, "SPSActionTaskClassBase", "CodeAssembly", "TextKind", "Assembly"),
            new MetaInfoValue(Target.Attribute, "PLWEWorkflowDescriptorClassBase", "CodeAssembly", "TextKind", "Assembly"),
            new MetaInfoValue(Target.Attribute, "PLWEWorkflowDescriptorClassBase", "CodeAssembly", "TextKind", "Assembly"),
            new MetaInfoValue(Target.Attribute, "PLWEWorkflowDescriptorClassBase", "CodeType", "TextKind", "Assembly"),
            new MetaInfoValue(Target.Attribute, "SPSActionTaskClassBase", "CodeType", "TextKind", "Assembly"),
            new MetaInfoValue(Target.Attribute, "SPSComputerRemoteControlTypes", "Color", "TextKind", "HexColor"),
            new MetaInfoValue(Target.Attribute, "SPSPackageInstallationStatus", "Color", "TextKind", "HexColor"),
            new MetaInfoValue(Target.Attribute, "SPSProcessQueueWorkItemPriority", "Color", "TextKind", "HexColor"),
            new MetaInfoValue(Target.Attribute, "SPSProcessQueueWorkItemState", "Color", "TextKind", "HexColor"),
            new MetaInfoValue(Target.Attribute, "CUSTM42_ReisekostenAbzugVerpflegung", "Color", "TextKind", "HexColor"),
            new MetaInfoValue(Target.Attribute, "CUSTM42_ReisekostenBelegeKostenart", "Color", "TextKind", "HexColor"),
            new MetaInfoValue(Target.Attribute, "CUSTM42_ReisekostenMonat", "Color", "TextKind", "HexColor"),
            new MetaInfoValue(Target.Attribute, "CUSTM42_ReisekostenBelegeSteuersatz", "Color", "TextKind", "HexColor"),
            new MetaInfoValue(Target.Attribute, "SPSCultureObjectType", "Color", "TextKind", "HexColor"),
            new MetaInfoValue(Target.Attribute, "CUSTMPTGlobalConfigurationM42System", "Color", "TextKind", "HexColor"),
            new MetaInfoValue(Target.Attribute, "CUSTM42_ReisekostenJahr", "Color", "TextKind", "HexColor"),
            new MetaInfoValue(Target.Attribute, "CUSTM42_ReisekostenKilometersatz", "Color", "TextKind", "HexColor"),
            new MetaInfoValue(Target.Attribute, "CUSTM42_ReisekostenLand", "Color", "TextKind", "HexColor"),
            new MetaInfoValue(Target.Attribute, "PDRDataQueryClassColumn", "Color", "TextKind", "HtmlColor"),
            new MetaInfoValue(Target.Attribute, "ColorDefinitionClassBase", "Color1", "TextKind", "HtmlColor") {
                Faulty = new[] { "HexColor" }
            },
            new MetaInfoValue(Target.Attribute, "ColorDefinitionClassBase", "Color2", "TextKind", "HtmlColor") {
                Faulty = new[] { "HexColor" }
            },
            new MetaInfoValue(Target.Attribute, "ColorDefinitionClassBase", "Color3", "TextKind", "HtmlColor") {
                Faulty = new[] { "HexColor" }
            },
            new MetaInfoValue(Target.Attribute, "ColorDefinitionClassBase", "Color4", "TextKind", "HtmlColor") {
                Faulty = new[] { "HexColor" }
            },
            new MetaInfoValue(Target.Attribute, "ColorDefinitionClassBase", "Color5", "TextKind", "HtmlColor") {
                Faulty = new[] { "HexColor" }
            },
            new MetaInfoValue(Target.Attribute, "ColorDefinitionClassBase", "Color6", "TextKind", "HtmlColor") {
                Faulty = new[] { "HexColor" }
            },
            new MetaInfoValue(Target.Attribute, "PDRDataQueryClassColumn", "ColorScript", "TextKind", "HtmlColor"),
            new MetaInfoValue(Target.Attribute, "SPSConnectorClassEmpirumLocation", "ComputerInventoryUrl", "TextKind", "Url"),
            new MetaInfoValue(Target.Attribute, "CUSTCTMContractRequestItemClassService", "ConsultantProfileText", "TextKind", "File"),
            new MetaInfoValue(Target.Attribute, "SPSContractClassBase", "ContactFax", "TextKind", "Phone"),
            new MetaInfoValue(Target.Attribute, "SPSContractClassBase", "ContactMail", "TextKind", "Mail"),
            new MetaInfoValue(Target.Attribute, "SPSContractClassBase", "ContactPhone", "TextKind", "Phone"),
            new MetaInfoValue(Target.Attribute, "SPSWorkflowClassBase", "ContactUserPhone", "TextKind", "Phone"),
            new MetaInfoValue(Target.Attribute, "PDRThemeClassBase", "ContentBgColor", "TextKind", "HtmlColor"),
            new MetaInfoValue(Target.Attribute, "PDRThemeClassBase", "ContentIconColor", "TextKind", "HtmlColor"),
            new MetaInfoValue(Target.Attribute, "PDRThemeClassBase", "ContentTextColor", "TextKind", "HtmlColor"),
            new MetaInfoValue(Target.Attribute, "PLBEServiceInterfaceClassVersion", "ContractAssembly", "TextKind", "Assembly"),
            new MetaInfoValue(Target.Attribute, "PDRControllerClassBase", "ControllerUrl", "TextKind", "Url"),
            new MetaInfoValue(Target.Attribute, "SVMActivityClassChange", "CostEstimationHTML", "TextKind", "HtmlSnippet"),
            new MetaInfoValue(Target.Attribute, "SVMChangeTemplateClassBase", "CostEstimationHTML", "TextKind", "HtmlSnippet"),
            new MetaInfoValue(Target.Attribute, "SVMChangeTemplateClassBase", "CounteractionsHTML", "TextKind", "HtmlSnippet"),
            new MetaInfoValue(Target.Attribute, "SVMActivityClassChange", "CounteractionsHTML", "TextKind", "HtmlSnippet"),
            new MetaInfoValue(Target.Attribute, "SPSContentClassStructureStatic", "CustomAssembly", "TextKind", "Assembly"),
            new MetaInfoValue(Target.Attribute, "SPSScriptDefinitionClassBase", "DatabaseFile", "TextKind", "File"),
            new MetaInfoValue(Target.Attribute, "PDRContentWidgetTemplateView", "Content", "TextKind", "Json"),
            new MetaInfoValue(Target.Attribute, "PLDashboardContainerClassBase", "Layout", "TextKind", "Json"),
            new MetaInfoValue(Target.Attribute, "PDRContentWidgetTemplateClassBase", "DataModelExtention", "TextKind", "Json"),
            new MetaInfoValue(Target.Attribute, "PDRContentWidgetTemplateClassViewCustom", "DataModelExtentionDiff", "TextKind", "Json"),
            new MetaInfoValue(Target.Attribute, "SPSScCategoryClassBase", "DefaultDescriptionHTML", "TextKind", "HtmlSnippet"),
            new MetaInfoValue(Target.Attribute, "PDRThemeClassBase", "DefaultFontColor", "TextKind", "HtmlColor"),
            new MetaInfoValue(Target.Attribute, "SPSScCategoryClassBase", "DefaultSolutionHTML", "TextKind", "HtmlSnippet"),
            new MetaInfoValue(Target.Attribute, "CUSTM42ConsultingPackageClassBase", "DescriptionEnglishHtml", "TextKind", "HtmlSnippet"),
            new MetaInfoValue(Target.Attribute, "CUSTM42ConsultingPackageClassBase", "DescriptionGermanHtml", "TextKind", "HtmlSnippet"),
            new MetaInfoValue(Target.Attribute, "SPSActivityTemplateClassBase", "DescriptionHTML", "TextKind", "HtmlSnippet"),
            new MetaInfoValue(Target.Attribute, "SPSActivityClassBase", "DescriptionHTML", "TextKind", "HtmlSnippet"),
            new MetaInfoValue(Target.Attribute, "CTMContractItemClassBase", "DocumentURL", "TextKind", "Url"),
            new MetaInfoValue(Target.Attribute, "BCOOrderClassBase", "DocumentURL", "TextKind", "Url"),
            new MetaInfoValue(Target.Attribute, "BCOInvoiceClassBase", "DocumentURL", "TextKind", "Url"),
            new MetaInfoValue(Target.Attribute, "SPSAlertDescriptorClassBase", "EditUrl", "TextKind", "Url"),
            new MetaInfoValue(Target.Attribute, "SPSGlobalConfigurationClassAssetManagement", "EligibleEndOfLifeStatuses", "TextKind", "PickupList"),
            new MetaInfoValue(Target.Attribute, "SPSAddressClassBase", "eMail", "TextKind", "Mail"),
            new MetaInfoValue(Target.Attribute, "SPSContactClassBase", "eMail", "TextKind", "Mail"),
            new MetaInfoValue(Target.Attribute, "SVCSilverbackEnrollmentOrderFormClassBase", "EmailAddress", "TextKind", "Mail"),
            new MetaInfoValue(Target.Attribute, "SVCMDMEnrollmentOrderFormClassBase", "EmailAddress", "TextKind", "Mail"),
            new MetaInfoValue(Target.Attribute, "SPSSecurityClassRole", "EmailAddress", "TextKind", "Mail"),
            new MetaInfoValue(Target.Attribute, "CTMContractItemClassPhoneSupport", "EmailAddress", "TextKind", "Mail"),
            new MetaInfoValue(Target.Attribute, "SPSGlobalConfigurationClassMailBox", "EmailAddress", "TextKind", "Mail"),
            new MetaInfoValue(Target.Attribute, "SPSAlertingConfiguration", "EmailsFolder", "TextKind", "File"),
            new MetaInfoValue(Target.Attribute, "SVCServiceProvisioningClassBaseInstallSoftware", "EmpirumObjectVersion", "TextKind", "Version"),
            new MetaInfoValue(Target.Attribute, "SPSConnectorClassEnteo", "EnteoServiceURL", "TextKind", "Url"),
            new MetaInfoValue(Target.Attribute, "PDRThemeClassBase", "ErrorColor", "TextKind", "HtmlColor"),
            new MetaInfoValue(Target.Attribute, "SPSGlobalConfigurationClassServiceCatalog", "ExcludeAccountsWhereStatusIn", "TextKind", "PickupList"),
            new MetaInfoValue(Target.Attribute, "SPSGlobalConfigurationClassServiceDesk", "ExcludeComputersWhereStatusIn", "TextKind", "PickupList"),
            new MetaInfoValue(Target.Attribute, "SPSGlobalConfigurationClassServiceCatalog", "ExcludeComputersWhereStatusIn", "TextKind", "PickupList"),
            new MetaInfoValue(Target.Attribute, "SPSGlobalConfigurationClassServiceCatalog", "ExcludeUsersWhereStatusIn", "TextKind", "PickupList"),
            new MetaInfoValue(Target.Attribute, "SPSGlobalConfigurationClassServiceDesk", "ExcludeUsersWhereStatusIn", "TextKind", "PickupList"),
            new MetaInfoValue(Target.Attribute, "PLSLWorkflowBookmarkClassBase", "ExternalSystemUrl", "TextKind", "Url"),
            new MetaInfoValue(Target.Attribute, "SPSAddressClassBase", "Facsimile", "TextKind", "Phone"),
            new MetaInfoValue(Target.Attribute, "SPSContactClassBase", "Facsimile", "TextKind", "Phone"),
            new MetaInfoValue(Target.Attribute, "SPSUserClassBase", "Fax", "TextKind", "Phone"),
            new MetaInfoValue(Target.Attribute, "CTMContractItemClassPhoneSupport", "FaxNumber", "TextKind", "Phone"),
            new MetaInfoValue(Target.Attribute, "CTMDocumentClassBase", "FileDirectory", "TextKind", "File"),
            new MetaInfoValue(Target.Attribute, "CUSTRUVCTMDocumentClassBase", "FileDirectory", "TextKind", "File"),
            new MetaInfoValue(Target.Attribute, "CUSTRUVCTMDocumentClassBase", "FileName", "TextKind", "File"),
            new MetaInfoValue(Target.Attribute, "SPSApplicationClassBase", "FileName", "TextKind", "File"),
            new MetaInfoValue(Target.Attribute, "CTMDocumentClassBase", "FileName", "TextKind", "File"),
            new MetaInfoValue(Target.Attribute, "SPSScriptDefinitionClassBase", "FilePath", "TextKind", "File"),
            new MetaInfoValue(Target.Attribute, "SVMKBArticleClassBase", "FileStorage", "TextKind", "File"),
            new MetaInfoValue(Target.Attribute, "GDIEImportClassSourceFile", "FileUrl", "TextKind", "Url"),
            new MetaInfoValue(Target.Attribute, "PLSLWorkflowAssemblyLibraryClassAssembly", "FileVersion", "TextKind", "Version"),
            new MetaInfoValue(Target.Attribute, "SPSApplicationClassBase", "FileVersion", "TextKind", "Version"),
            new MetaInfoValue(Target.Attribute, "SPSContactClassBase", "FirstPhone", "TextKind", "Phone"),
            new MetaInfoValue(Target.Attribute, "PDRThemeClassBase", "HeaderBgColor", "TextKind", "HtmlColor"),
            new MetaInfoValue(Target.Attribute, "PDRThemeClassBase", "HeaderColor", "TextKind", "HtmlColor"),
            new MetaInfoValue(Target.Attribute, "PDRThemeClassBase", "HeaderIconColor", "TextKind", "HtmlColor"),
            new MetaInfoValue(Target.Attribute, "PDRThemeClassBase", "HeaderTextColor", "TextKind", "HtmlColor"),
            new MetaInfoValue(Target.Attribute, "SPSContentClassTabulator", "HelpIndexUrl", "TextKind", "Url"),
            new MetaInfoValue(Target.Attribute, "SPSGlobalConfigurationClassSecurity", "ImageUploadFileTypes", "TextKind", "Mime"),
            new MetaInfoValue(Target.Attribute, "PLBEServiceInterfaceClassVersion", "ImplementationAssembly", "TextKind", "Assembly"),
            new MetaInfoValue(Target.Attribute, "PLSLServiceClassBase", "ImplementationAssembly", "TextKind", "Assembly"),
            new MetaInfoValue(Target.Attribute, "PDRThemeClassBase", "InfoColor", "TextKind", "HtmlColor"),
            new MetaInfoValue(Target.Attribute, "SPSWorkflowClassBase", "InitiatorPhoneNumber", "TextKind", "Phone"),
            new MetaInfoValue(Target.Attribute, "SVCServiceProvisioningClassBaseCreateTask", "InstallationDescriptionHTML", "TextKind", "HtmlSnippet"),
            new MetaInfoValue(Target.Attribute, "SVCServiceProvisioningClassBaseCreateChange", "InstallationDescriptionHTML", "TextKind", "HtmlSnippet"),
            new MetaInfoValue(Target.Attribute, "SVCServiceProvisioningSendEmailClassBase", "InstallationEmailAddresses", "TextKind", "Mail"),
            new MetaInfoValue(Target.Attribute, "SPSActivityClassWorkflowTask", "InteractionURL", "TextKind", "Url"),
            new MetaInfoValue(Target.Attribute, "SPSComputerClassBase", "IPAddress", "TextKind", "IP"),
            new MetaInfoValue(Target.Attribute, "SPSPeripheralClassBase", "IPAddress", "TextKind", "IP"),
            new MetaInfoValue(Target.Attribute, "SPSComputerClassNetworkCard", "IPAddress", "TextKind", "IP"),
            new MetaInfoValue(Target.Attribute, "SPSComputerClassBase", "IPGateway", "TextKind", "IP"),
            new MetaInfoValue(Target.Attribute, "SPSPeripheralClassBase", "IPGateway", "TextKind", "IP"),
            new MetaInfoValue(Target.Attribute, "SPSAccountClassADUSer", "IPPhone", "TextKind", "Phone"),
            new MetaInfoValue(Target.Attribute, "SPSUserClassBase", "IPPhone", "TextKind", "Phone"),
            new MetaInfoValue(Target.Attribute, "SPSComputerClassBase", "IPSubnetMask", "TextKind", "IP"),
            new MetaInfoValue(Target.Attribute, "SPSPeripheralClassBase", "IPSubnetMask", "TextKind", "IP"),
            new MetaInfoValue(Target.Attribute, "SPSComputerClassNetworkCard", "IPv6Address", "TextKind", "IP"),
            new MetaInfoValue(Target.Attribute, "SPSComputerClassBase", "IPv6Address", "TextKind", "IP"),
            new MetaInfoValue(Target.Attribute, "SPSJsonDataSourceClassBase", "JSON", "TextKind", "Json"),
            new MetaInfoValue(Target.Attribute, "SVMActivityClassChange", "KnownRisksHTML", "TextKind", "HtmlSnippet"),
            new MetaInfoValue(Target.Attribute, "SVMChangeTemplateClassBase", "KnownRisksHTML", "TextKind", "HtmlSnippet"),
            new MetaInfoValue(Target.Attribute, "SPSGenericConnectorConfigurationClassLDAP", "LDAPQuery", "TextKind", "Ldap"),
            new MetaInfoValue(Target.Attribute, "RVVWorkflowContractRequestClassBase", "LocationContactMailAddress", "TextKind", "Mail"),
            new MetaInfoValue(Target.Attribute, "SPSAccountClassADUSer", "MailAddress", "TextKind", "Mail"),
            new MetaInfoValue(Target.Attribute, "SPSUserClassBase", "MailAddress", "TextKind", "Mail"),
            new MetaInfoValue(Target.Attribute, "SPSComputerClassBase", "MBVersion", "TextKind", "Version"),
            new MetaInfoValue(Target.Attribute, "SVMAnnouncementClassBase", "MessageHTML", "TextKind", "HtmlSnippet"),
            new MetaInfoValue(Target.Attribute, "SVMEmailTemplateClassBase", "MessageHTML", "TextKind", "HtmlSnippet"),
            new MetaInfoValue(Target.Attribute, "PLSLWebServerClassBase", "MetaInfoUrl", "TextKind", "Url"),
            new MetaInfoValue(Target.Attribute, "SPSAccountClassADUSer", "MobilePhone", "TextKind", "Phone"),
            new MetaInfoValue(Target.Attribute, "SPSContactClassBase", "MobilePhone", "TextKind", "Phone"),
            new MetaInfoValue(Target.Attribute, "SPSUserClassBase", "MobilePhone", "TextKind", "Phone"),
            new MetaInfoValue(Target.Attribute, "PDRContentWidgetTemplateClassBase", "NonVisualControls", "TextKind", "Json"),
            new MetaInfoValue(Target.Attribute, "SPSArticleClassBase", "ObsoleteDetectionSQL", "TextKind", "Sql"),
            new MetaInfoValue(Target.Attribute, "SPSActivityClassUnitOfWork", "OriginalSolutionHtml", "TextKind", "HtmlSnippet"),
            new MetaInfoValue(Target.Attribute, "SPSSQLAgentJobClassBase", "OutputFile", "TextKind", "File"),
            new MetaInfoValue(Target.Attribute, "SPSAccountClassADUSer", "Pager", "TextKind", "Phone"),
            new MetaInfoValue(Target.Attribute, "SPSAddressClassBase", "Phone", "TextKind", "Phone"),
            new MetaInfoValue(Target.Attribute, "SVCSilverbackEnrollmentOrderFormClassBase", "PhoneNumber", "TextKind", "Phone"),
            new MetaInfoValue(Target.Attribute, "SPSAssetClassSIMCard", "PhoneNumber", "TextKind", "Phone"),
            new MetaInfoValue(Target.Attribute, "CTMContractItemClassPhoneSupport", "PhoneNumber", "TextKind", "Phone"),
            new MetaInfoValue(Target.Attribute, "SVCMDMEnrollmentOrderFormClassBase", "PhoneNumber", "TextKind", "Phone"),
            new MetaInfoValue(Target.Attribute, "SPSArticleClassBase", "PrerequisitesAsql", "TextKind", "Asql"),
            new MetaInfoValue(Target.Attribute, "SPSUserClassBase", "PrivateMailAddress", "TextKind", "Mail"),
            new MetaInfoValue(Target.Attribute, "SPSUserClassBase", "PrivatePhone", "TextKind", "Phone"),
            new MetaInfoValue(Target.Attribute, "SPSAccountClassADUSer", "PrivatePhone", "TextKind", "Phone"),
            new MetaInfoValue(Target.Attribute, "SPSAccountClassAD", "ProfilePath", "TextKind", "File"),
            new MetaInfoValue(Target.Attribute, "PDRControlDescriptorClassBase", "PropertiesXslt", "TextKind", "Xslt"),
            new MetaInfoValue(Target.Attribute, "SPSGlobalConfigurationClassMobileApplications", "PushServerUrl", "TextKind", "Url"),
            new MetaInfoValue(Target.Attribute, "CTMChangeNoticeClassBase", "RecipientMailAddress", "TextKind", "Mail"),
            new MetaInfoValue(Target.Attribute, "PLBEServiceInterfaceClassVersion", "RelativeUrl", "TextKind", "Url"),
            new MetaInfoValue(Target.Attribute, "SPSGlobalConfigurationClassAssetManagement", "RelevantForLicenseComplianceStatuses", "TextKind", "PickupList"),
            new MetaInfoValue(Target.Attribute, "SVCServiceProvisioningClassBaseCreateTask", "RepairDescriptionHTML", "TextKind", "HtmlSnippet"),
            new MetaInfoValue(Target.Attribute, "SVCServiceProvisioningClassBaseCreateChange", "RepairDescriptionHTML", "TextKind", "HtmlSnippet"),
            new MetaInfoValue(Target.Attribute, "SVCServiceProvisioningSendEmailClassBase", "RepairEmailAddresses", "TextKind", "Mail"),
            new MetaInfoValue(Target.Attribute, "SVMActivityClassChange", "RequiredRessourcesHTML", "TextKind", "HtmlSnippet"),
            new MetaInfoValue(Target.Attribute, "SVMChangeTemplateClassBase", "RequiredRessourcesHTML", "TextKind", "HtmlSnippet"),
            new MetaInfoValue(Target.Attribute, "CUSTM42DeletionClassBase", "ReversePath", "TextKind", "Asql"),
            new MetaInfoValue(Target.Attribute, "SVMActivityClassChange", "ReviewResultsHTML", "TextKind", "HtmlSnippet"),
            new MetaInfoValue(Target.Attribute, "SVMActivityClassChange", "RollbackStrategyHTML", "TextKind", "HtmlSnippet"),
            new MetaInfoValue(Target.Attribute, "SVMChangeTemplateClassBase", "RollbackStrategyHTML", "TextKind", "HtmlSnippet"),
            new MetaInfoValue(Target.Attribute, "ASMOracleInstanceClassBase", "ScanScriptVersion", "TextKind", "Version"),
            new MetaInfoValue(Target.Attribute, "WSApplicationDomainClassBase", "SearchProviderAssembly", "TextKind", "Assembly"),
            new MetaInfoValue(Target.Attribute, "SPSContactClassBase", "SecondPhone", "TextKind", "Phone"),
            new MetaInfoValue(Target.Attribute, "SVMEmailTemplateClassBase", "SendersMailAddress", "TextKind", "Mail"),
            new MetaInfoValue(Target.Attribute, "SPSGenericConnectorConfigurationClassSilverback", "ServerUrl", "TextKind", "Url"),
            new MetaInfoValue(Target.Attribute, "SPSConnectorClassEmpirumLocation", "ServiceURL", "TextKind", "Url"),
            new MetaInfoValue(Target.Attribute, "CTMContractItemClassMaintenance", "SoftwareDownloadUrl", "TextKind", "Url"),
            new MetaInfoValue(Target.Attribute, "SPSActivityClassBase", "SolutionHTML", "TextKind", "HtmlSnippet"),
            new MetaInfoValue(Target.Attribute, "SPSActivityClassUnitOfWork", "SolutionHTML", "TextKind", "HtmlSnippet"),
            new MetaInfoValue(Target.Attribute, "SVMKBArticleClassBase", "Solution", "TextKind", "HtmlSnippet"),
            new MetaInfoValue(Target.Attribute, "SPSQuickCallClassBase", "SolutionHTML", "TextKind", "HtmlSnippet"),
            new MetaInfoValue(Target.Attribute, "SPSActivityTemplateClassBase", "SolutionHTML", "TextKind", "HtmlSnippet"),
            new MetaInfoValue(Target.Attribute, "PLBAProductVersionClassHistory", "SourceVersion", "TextKind", "Version"),
            new MetaInfoValue(Target.Attribute, "SPSTargetingQueryClassBase", "SQL", "TextKind", "Sql"),
            new MetaInfoValue(Target.Attribute, "PDRDataQueryClassBase", "SQLQuery", "TextKind", "Sql"),
            new MetaInfoValue(Target.Attribute, "SPSArticleClassBase", "SSPDescriptionHTML", "TextKind", "HtmlSnippet"),
            new MetaInfoValue(Target.Attribute, "SPSGlobalConfigurationClassContractManagement", "StandartStatusFilterForCostReports", "TextKind", "PickupList"),
            new MetaInfoValue(Target.Attribute, "SPSAlertDescriptorClassBase", "SubscribeUrl", "TextKind", "Url"),
            new MetaInfoValue(Target.Attribute, "PDRThemeClassBase", "SuccessColor", "TextKind", "HtmlColor"),
            new MetaInfoValue(Target.Attribute, "SPSAlertingConfiguration", "SuiteURL", "TextKind", "Url"),
            new MetaInfoValue(Target.Attribute, "RVVWorkflowContractRequestClassBase", "SupplierContactEmail", "TextKind", "Mail"),
            new MetaInfoValue(Target.Attribute, "RVVWorkflowContractRequestClassBase", "SupplierContactPhone", "TextKind", "Phone"),
            new MetaInfoValue(Target.Attribute, "RUVChecklistClassBase", "SupplierContactPhone", "TextKind", "Phone"),
            new MetaInfoValue(Target.Attribute, "SPSArticleClassBase", "TargetAsqlFilter", "TextKind", "Asql"),
            new MetaInfoValue(Target.Attribute, "PLBAProductVersionClassHistory", "TargetVersion", "TextKind", "Version"),
            new MetaInfoValue(Target.Attribute, "SPSPackageVersion", "TargetVersion", "TextKind", "Version"),
            new MetaInfoValue(Target.Attribute, "PDRContentWidgetTemplateClassView", "Template", "TextKind", "Json"),
            new MetaInfoValue(Target.Attribute, "PDRContentWidgetTemplateClassViewCustom", "TemplateDiff", "TextKind", "Json"),
            new MetaInfoValue(Target.Attribute, "GDIEImportClassDatabase", "TemplateFile", "TextKind", "File"),
            new MetaInfoValue(Target.Attribute, "SVMActivityClassChange", "TimelineHTML", "TextKind", "HtmlSnippet"),
            new MetaInfoValue(Target.Attribute, "SVMChangeTemplateClassBase", "TimelineHTML", "TextKind", "HtmlSnippet"),
            new MetaInfoValue(Target.Attribute, "SPSAccountClassAD", "TSProfilePath", "TextKind", "File"),
            new MetaInfoValue(Target.Attribute, "SVCServiceProvisioningClassBaseCreateChange", "UninstallationDescriptionHTML", "TextKind", "HtmlSnippet"),
            new MetaInfoValue(Target.Attribute, "SVCServiceProvisioningClassBaseCreateTask", "UninstallationDescriptionHTML", "TextKind", "HtmlSnippet"),
            new MetaInfoValue(Target.Attribute, "SVCServiceProvisioningSendEmailClassBase", "UninstallationEmailAddresses", "TextKind", "Mail"),
            new MetaInfoValue(Target.Attribute, "SPSAlertDescriptorClassBase", "UnsubscribeUrl", "TextKind", "Url"),
            new MetaInfoValue(Target.Attribute, "SPSRESTDataSourceClassBase", "Url", "TextKind", "Url"),
            new MetaInfoValue(Target.Attribute, "SPSContentClassWorkspace", "Url", "TextKind", "Url"),
            new MetaInfoValue(Target.Attribute, "PDRNavigationItemClassBase", "Url", "TextKind", "Url"),
            new MetaInfoValue(Target.Attribute, "SPSWizardClassWizardPage", "Url", "TextKind", "Url"),
            new MetaInfoValue(Target.Attribute, "SPSContentClassTabulator", "Url", "TextKind", "Url"),
            new MetaInfoValue(Target.Attribute, "SPSActionTaskClassBase", "UrlArgs", "TextKind", "Url"),
            new MetaInfoValue(Target.Attribute, "SPSContentClassQuickStartTabBase", "UrlParameter", "TextKind", "Url"),
            new MetaInfoValue(Target.Attribute, "SPSArticleClassBase", "UsageDetectionSQL", "TextKind", "Sql"),
            new MetaInfoValue(Target.Attribute, "SVCServiceProvisioningSCCMClassBase", "Version", "TextKind", "Version"),
            new MetaInfoValue(Target.Attribute, "ASMOracleFeatureClassBase", "Version", "TextKind", "Version"),
            new MetaInfoValue(Target.Attribute, "SPSSoftwareClassBase", "Version", "TextKind", "Version"),
            new MetaInfoValue(Target.Attribute, "ASMOracleInstanceClassBase", "Version", "TextKind", "Version"),
            new MetaInfoValue(Target.Attribute, "LISApplicationMatchEntryClassBase", "Version", "TextKind", "Version"),
            new MetaInfoValue(Target.Attribute, "LISSoftwareProductClassBase", "Version", "TextKind", "Version"),
            new MetaInfoValue(Target.Attribute, "SPSPackageVersion", "Version", "TextKind", "Version"),
            new MetaInfoValue(Target.Attribute, "PLBEServiceInterfaceClassVersion", "Version", "TextKind", "Version"),
            new MetaInfoValue(Target.Attribute, "SPSMobileConfigurationProfileClassBase", "Version", "TextKind", "Version"),
            new MetaInfoValue(Target.Attribute, "SPSComputerClassOS", "Version", "TextKind", "Version"),
            new MetaInfoValue(Target.Attribute, "SPSApplicationClassBase", "Version", "TextKind", "Version"),
            new MetaInfoValue(Target.Attribute, "SPSApplicationUsageClassExecutable", "Version", "TextKind", "Version"),
            new MetaInfoValue(Target.Attribute, "PLBAProductVersionClassBase", "VersionName", "TextKind", "Version"),
            new MetaInfoValue(Target.Attribute, "PLBAProductVersionClassBase", "VersionNumber", "TextKind", "Version"),
            new MetaInfoValue(Target.Attribute, "PDRThemeClassBase", "WarningColor", "TextKind", "HtmlColor"),
            new MetaInfoValue(Target.Attribute, "PLSLWebServerClassBase", "WebServicesUrl", "TextKind", "Url"),
            new MetaInfoValue(Target.Attribute, "SPSAddressClassBase", "WebSite", "TextKind", "Url"),
            new MetaInfoValue(Target.Attribute, "SPSContentClassStructureNodeStatic", "WhereClause", "TextKind", "Asql"),
            new MetaInfoValue(Target.Attribute, "CUSTM42DeletionClassBase", "WhereClause", "TextKind", "Asql"),
            new MetaInfoValue(Target.Attribute, "SPSContentClassSearchTab", "WhereClause", "TextKind", "Asql"),
            new MetaInfoValue(Target.Attribute, "SPSAccountClassADUSer", "WWWAddress", "TextKind", "Url"),
            new MetaInfoValue(Target.Attribute, "PDRControlDescriptorClassProperty", "Xslt", "TextKind", "Xslt"),
            new MetaInfoValue(Target.Attribute, "PDRThemeClassBase", "PaletteColor1", "TextKind", "HtmlColor"),
            new MetaInfoValue(Target.Attribute, "PDRThemeClassBase", "PaletteColor2", "TextKind", "HtmlColor"),
            new MetaInfoValue(Target.Attribute, "PDRThemeClassBase", "PaletteColor3", "TextKind", "HtmlColor"),
            new MetaInfoValue(Target.Attribute, "PDRThemeClassBase", "PaletteColor4", "TextKind", "HtmlColor"),
            new MetaInfoValue(Target.Attribute, "PDRThemeClassBase", "PaletteColor5", "TextKind", "HtmlColor"),
            new MetaInfoValue(Target.Attribute, "PDRThemeClassBase", "PaletteColor6", "TextKind", "HtmlColor"),
            new MetaInfoValue(Target.Attribute, "PDRThemeClassBase", "PaletteColor7", "TextKind", "HtmlColor"),
            new MetaInfoValue(Target.Attribute, "PDRThemeClassBase", "PaletteColor8", "TextKind", "HtmlColor"),
            new MetaInfoValue(Target.Attribute, "PDRThemeClassBase", "PaletteColor9", "TextKind", "HtmlColor"),
            new MetaInfoValue(Target.Attribute, "PDRThemeClassBase", "PaletteColor10", "TextKind", "HtmlColor"),
            new MetaInfoValue(Target.Attribute, "PDRThemeClassBase", "PaletteColor11", "TextKind", "HtmlColor"),
            new MetaInfoValue(Target.Attribute, "PDRThemeClassBase", "PaletteColor12", "TextKind", "HtmlColor"),
            new MetaInfoValue(Target.Attribute, "PDRConfigurationProjectClassChange", "Descriptor", "TextKind", "Json"),
            new MetaInfoValue(Target.Attribute, "JsonContainer", "Value", "TextKind", "Json"),

            new MetaInfoValue(Target.Class, "SPSComputerClassLogon", "DisplayExpression", "LogonAccountName"),
            new MetaInfoValue(Target.Class, "SPSComputerClassLogon", "SvDisplayExpression", "COALESCE(LogonAccountName, LoggedAccount.T(SPSAccountClassAD)[ ISNULL( ISNULL(NBDomainName, Domain.NT4Name) + '', '') + NBAccountName ], 'unbekannt' ) + ' : ' + CAST(LogonDate, string, 'g')"),
            new MetaInfoValue(Target.Class, "PLDashboardContainerClassBase", "DisplayExpression", "Name"),

            new MetaInfoValue(Target.Type, "PLBAProductVersionType", "SvDisplayExpression", "RelatedPLBAProductVersionClassBase[VersionNumber + ISNULL(' '+VersionName,'')]"),
            new MetaInfoValue(Target.Class, "PLBAProductVersionClassBase", "SvDisplayExpression", "VersionNumber + ISNULL(' '+VersionName,'')"),
            new MetaInfoValue(Target.Class, "PLBAProductVersionClassHistory", "SvDisplayExpression", "ISNULL(SourceVersion,'?') + ' -> ' + ISNULL(TargetVersion, '?') + ISNULL(' ' + InstallationStatus.DisplayString, '')"),

            new MetaInfoValue(Target.Attribute, "SPSActivityClassTimeTracking", "Minutes", "NumericKind", "PeriodMinutes"),

            new MetaInfoValue(Target.Class, "PLCVImplicitRelation", "DisplayExpression", "SourceClass + ISNULL('.'+SourceAttribute,'') + ' (' + Kind.DisplayString + ISNULL(' > ' + TargetClass,'') + ')' "),

            // localization
            new MetaInfoValue(Target.Attribute, "PDRContentWidgetTemplateView", "Content", "PLTOLocalizationParsing", "True"),
            new MetaInfoValue(Target.Attribute, "PDRContentWidgetTemplateClassBase", "NonVisualControls", "PLTOLocalizationParsing", "True"),
            new MetaInfoValue(Target.Attribute, "PDRContentWidgetTemplateClassBase", "DataModelExtention", "PLTOLocalizationParsing", "True"),
            new MetaInfoValue(Target.Attribute, "PDRContentWidgetTemplateCustom", "DataModelExtentionDiff", "PLTOLocalizationParsing", "True"),
            new MetaInfoValue(Target.Attribute, "PDRContentWidgetTemplateCustom", "NonVisualControlsDiff", "PLTOLocalizationParsing", "True"),
            new MetaInfoValue(Target.Attribute, "PDRContentWidgetTemplateClassViewCustom", "DataModelExtentionDiff", "PLTOLocalizationParsing", "True"),
            new MetaInfoValue(Target.Attribute, "PDRContentWidgetTemplateClassViewCustom", "TemplateDiff", "PLTOLocalizationParsing", "True"),


            new MetaInfoValue(Target.Attribute, "PDRApplicationClassBase", "Actions", "PLTOTrailingColumnImport", "True"),
            new MetaInfoValue(Target.Attribute, "PDRApplicationClassBase", "NavigationItem", "PLTOTrailingColumnImport", "True"),
            new MetaInfoValue(Target.Attribute, "PDRApplicationClassBase", "Widgets", "PLTOTrailingColumnImport", "True"),
            new MetaInfoValue(Target.Attribute, "PDRContentWidgetClassBase", "Template", "PLTOTrailingColumnImport", "True"),
            new MetaInfoValue(Target.Attribute, "PDRContentWidgetClassList", "DataQuery", "PLTOTrailingColumnImport", "True"),
            new MetaInfoValue(Target.Attribute, "PDRContentWidgetTemplateClassViewCustom", "OriginalBase", "PLTOTrailingColumnImport", "True"),
            new MetaInfoValue(Target.Attribute, "PDRContentWidgetTemplateView", "Content", "PLTOTrailingColumnImport", "True"),
            new MetaInfoValue(Target.Attribute, "PDRContentWidgetTemplateView", "Template", "PLTOTrailingColumnImport", "True"),
            new MetaInfoValue(Target.Attribute, "PDRDataQueryClassFilter", "Parent", "PLTOTrailingColumnImport", "True"),
            new MetaInfoValue(Target.Attribute, "PDRNavigationItemClassBase", "Parent", "PLTOTrailingColumnImport", "True"),
            new MetaInfoValue(Target.Attribute, "PLBEEngineClassBase", "Host", "PLTOTrailingColumnImport", "True"),
            new MetaInfoValue(Target.Attribute, "PLBEEngineClassBase", "Widget", "PLTOTrailingColumnImport", "True"),
            new MetaInfoValue(Target.Attribute, "PLSLComponentCategoryClassBase", "Parent", "PLTOTrailingColumnImport", "True"),
            new MetaInfoValue(Target.Attribute, "PLSLComponentClassBase", "Category", "PLTOTrailingColumnImport", "False"),
            new MetaInfoValue(Target.Attribute, "PLSLProcessInstanceClassBase", "ParentProcess", "PLTOTrailingColumnImport", "True"),
            new MetaInfoValue(Target.Attribute, "PLSLXamlComponentClassBase", "CurrentVersion", "PLTOTrailingColumnImport", "True"),
            new MetaInfoValue(Target.Attribute, "PLSLXamlComponentClassBase", "ReleasedVersion", "PLTOTrailingColumnImport", "True"),
            new MetaInfoValue(Target.Attribute, "PLTOSelectionDescriptorInclusion", "Reference", "PLTOTrailingColumnImport", "True"),
            new MetaInfoValue(Target.Attribute, "SPSActivityClassBase", "ParentMergedProblem", "PLTOTrailingColumnImport", "True"),
            new MetaInfoValue(Target.Attribute, "SPSActivityClassIncident", "ParentMergedIncident", "PLTOTrailingColumnImport", "True"),
            new MetaInfoValue(Target.Attribute, "SPSArticleCategoryClassBase", "Parent", "PLTOTrailingColumnImport", "True"),
            new MetaInfoValue(Target.Attribute, "SPSAssetClassLicense", "Parent", "PLTOTrailingColumnImport", "True"),
            new MetaInfoValue(Target.Attribute, "SPSCommonClassBase", "CostCenter", "PLTOTrailingColumnImport", "True"),
            new MetaInfoValue(Target.Attribute, "SPSCommonClassBase", "Location", "PLTOTrailingColumnImport", "True"),
            new MetaInfoValue(Target.Attribute, "SPSCommonClassBase", "OU", "PLTOTrailingColumnImport", "True"),
            new MetaInfoValue(Target.Attribute, "SPSContentClassStructureNodeStatic", "ParentNode", "PLTOTrailingColumnImport", "True"),
            new MetaInfoValue(Target.Attribute, "SPSContentClassStructureStatic", "DefaultFolder", "PLTOTrailingColumnImport", "True"),
            new MetaInfoValue(Target.Attribute, "SPSContentClassTabulator", "Parent", "PLTOTrailingColumnImport", "True"),
            new MetaInfoValue(Target.Attribute, "SPSDeviceConfigurationGroupClassBase", "Parent", "PLTOTrailingColumnImport", "True"),
            new MetaInfoValue(Target.Attribute, "SPSGenericStructureClassBase", "Parent", "PLTOTrailingColumnImport", "True"),
            new MetaInfoValue(Target.Attribute, "SPSOrgUnitClassBase", "Parent", "PLTOTrailingColumnImport", "True"),
            new MetaInfoValue(Target.Attribute, "SPSScCategoryClassBase", "Parent", "PLTOTrailingColumnImport", "True"),
            new MetaInfoValue(Target.Attribute, "SVCPortfolioClassServiceItem", "Parent", "PLTOTrailingColumnImport", "True"),
            new MetaInfoValue(Target.Attribute, "SVCServiceBookingClassBase", "ParentBooking", "PLTOTrailingColumnImport", "True"),
            new MetaInfoValue(Target.Attribute, "SVCShoppingCartClassItem", "ParentItem", "PLTOTrailingColumnImport", "True"),
            new MetaInfoValue(Target.Attribute, "SVMKBArticleClassBase", "Parent", "PLTOTrailingColumnImport", "True"),


            new MetaInfoValue(Target.Class, "PDRConfigurationProjectPickupOperation", "DisplayExpression", "DisplayString"),
            new MetaInfoValue(Target.Class, "PDRConfigurationProjectClassBase", "DisplayExpression", "Name"),
            new MetaInfoValue(Target.Class, "PDRConfigurationProjectPickupFilesFolders", "DisplayExpression", "DisplayString"),
            new MetaInfoValue(Target.Class, "PDRConfigurationProjectClassAssembly", "DisplayExpression", "Name"),
            new MetaInfoValue(Target.Class, "PDRConfigurationProjectClassChange", "DisplayExpression", "Operation.DisplayString + ISNULL(' '+SchemaName,'')"),
            new MetaInfoValue(Target.Class, "PDRConfigurationProjectClassFile", "DisplayExpression", "FileFolder.DisplayString + ' \\ ' + ISNULL(FilePath,'?')"),
            new MetaInfoValue(Target.Class, "PDRDwpConfigurationClass", "DisplayExpression", "Key"),
            new MetaInfoValue(Target.Class, "PDRDwpFrontendConfigurationClass", "DisplayExpression", "Key"),
            new MetaInfoValue(Target.Class, "SPSUserStorage", "DisplayExpression", "Key"),

            // #Custom
            new MetaInfoValue(Target.Attribute, "ASMVirtualMachineTypePickup", "Color", "TextKind", "HtmlColor"),
            new MetaInfoValue(Target.Attribute, "DWPLoginPageConfigurationClass", "AccentuationColor", "TextKind", "HtmlColor"),
            new MetaInfoValue(Target.Attribute, "DWPLoginPageConfigurationClass", "BackgroundColor", "TextKind", "HtmlColor"),
            new MetaInfoValue(Target.Attribute, "DWPLoginPageConfigurationClass", "ButtonColor", "TextKind", "HtmlColor"),
            new MetaInfoValue(Target.Attribute, "DWPLoginPageConfigurationClass", "ButtonTextColor", "TextKind", "HtmlColor"),
            new MetaInfoValue(Target.Attribute, "DWPLoginPageConfigurationClass", "LeftForegroundColor", "TextKind", "HtmlColor"),
            new MetaInfoValue(Target.Attribute, "DWPLoginPageConfigurationClass", "RightForegroundColor", "TextKind", "HtmlColor"),
            new MetaInfoValue(Target.Attribute, "DWPLoginPageConfigurationClass", "TextColor", "TextKind", "HtmlColor"),
            new MetaInfoValue(Target.Attribute, "DWPLoginPageConfigurationClass", "WelcomeTitleColor", "TextKind", "HtmlColor"),
            new MetaInfoValue(Target.Attribute, "ESMActivityPickupCommunicationStatus", "Color", "TextKind", "HtmlColor"),
            new MetaInfoValue(Target.Attribute, "ITSMEQMClassBase", "Color", "TextKind", "HtmlColor"),
            new MetaInfoValue(Target.Attribute, "PDRApplicationClassBase", "UnifiedSearchHeadlineColorOverride", "TextKind", "HtmlColor"),
            new MetaInfoValue(Target.Attribute, "PDRContentWidgetClassList", "CalendarItemColorColumn", "TextKind", "HtmlColor"),
            new MetaInfoValue(Target.Attribute, "PDRDataQueryColumnPickupColorType", "Pickup_PDRDataQueryClassColumn_ColorType", "TextKind", "HtmlColor"),
            new MetaInfoValue(Target.Attribute, "PDRThemeClassBase", "BaseLayoutColor", "TextKind", "HtmlColor"),
            new MetaInfoValue(Target.Attribute, "PDRThemeClassBase", "UnifiedSearchBgColor", "TextKind", "HtmlColor"),
            new MetaInfoValue(Target.Attribute, "PLWEWorkflowInstancePickupState", "Color", "TextKind", "HtmlColor"),
            new MetaInfoValue(Target.Attribute, "SPSActivityPickupPriority", "Color", "TextKind", "HtmlColor"),
            new MetaInfoValue(Target.Attribute, "SPSCommonPickupObjectStatus", "Color", "TextKind", "HtmlColor"),
            new MetaInfoValue(Target.Attribute, "SPSComplianceRulePickupContext", "Color", "TextKind", "HtmlColor"),
            new MetaInfoValue(Target.Attribute, "SVCServicePickupServiceFormMode", "Color", "TextKind", "HtmlColor"),
            new MetaInfoValue(Target.Attribute, "ASMStorageDeviceClassBase", "IPAddress", "TextKind", "IP"),
            new MetaInfoValue(Target.Attribute, "CTMDocumentClassBase", "Link", "TextKind", "Url"),
            new MetaInfoValue(Target.Attribute, "CUSTM42DeletionClassBase", "SourceClass", "TextKind", "ClassName"),
            new MetaInfoValue(Target.Attribute, "CUSTM42DeletionClassBase", "SourceType", "TextKind", "TypeName"),
            new MetaInfoValue(Target.Attribute, "CUSTM42DeletionClassBase", "TargetAttribute", "TextKind", "AttributeName"),
            new MetaInfoValue(Target.Attribute, "CUSTM42DeletionClassBase", "TargetClass", "TextKind", "ClassName"),

            #endregion
        };

        /// <summary>
        /// Returns the first suggestion whose key and type-or-class name match, ignoring case, or
        /// null when none does. The search runs in table order, followed by the appended
        /// auto-number entries. When attribute is null, empty or whitespace it is not used as a
        /// filter, so class-level entries and attribute-level entries of that class both qualify
        /// and whichever comes first in the array wins. Each call rebuilds Suggestions and so reads
        /// the schema again.
        /// </summary>
        public static MetaInfoValue GetSuggestion(string key, string typeOrClass, string attribute = null)
        {
            // Entries with a null or empty Value are skipped before any name test. Example:
            // GetSuggestion("TextKind", "PDRThemeClassBase") passes no attribute, so the first
            // PDRThemeClassBase entry with key TextKind wins, which is ActionBtnColor with
            // HtmlColor. Adding attribute "BodyBgColor" narrows it to that entry.
            // GetSuggestion("DisplayExpression", "SPSResourceAssocType") returns null because its
            // only DisplayExpression entry has an empty value.
            return Array.Find(Suggestions, s => !string.IsNullOrEmpty(s.Value) && string.Equals(s.Key, key, StringComparison.OrdinalIgnoreCase) && string.Equals(s.TypeOrClass, typeOrClass, StringComparison.OrdinalIgnoreCase) && (string.IsNullOrWhiteSpace(attribute) || string.Equals(s.Attribute, attribute, StringComparison.OrdinalIgnoreCase)));
        }

        /// <summary>
        /// Returns every suggestion for one type or class, or for one of its attributes, in the
        /// order of Suggestions, so auto-number entries come last. Unlike GetSuggestion, a null
        /// attribute is not a wildcard here. It is replaced by an empty string, which matches only
        /// entries whose Attribute is empty, that is those built with the constructor that takes no
        /// attribute. When nothing matches, Array.FindAll gives an empty array, not null.
        /// </summary>
        public static MetaInfoValue[] GetSuggestions(string typeOrClass, string attribute = null)
        {
            // Example: GetSuggestions("SPSUserType") returns four entries: DisableUINew,
            // DisplayExpression, UseCustomReports and UseSimpleExpression.
            // GetSuggestions("SPSResourceAssocType") returns only the Deprecated entry because its
            // DisplayExpression value is empty. GetSuggestions("SPSUserClassBase", "MailAddress")
            // includes the TextKind Mail entry and leaves out the class's own class-level entries.
            return Array.FindAll(Suggestions, s => !string.IsNullOrEmpty(s.Value) && string.Equals(s.TypeOrClass, typeOrClass, StringComparison.OrdinalIgnoreCase) && string.Equals(s.Attribute, attribute ?? "", StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Returns a new list of all suggestions ordered by type-or-class name and then by
        /// attribute, both ignoring case. Class-level entries, whose Attribute is empty, therefore
        /// come before the attribute entries of the same name. The list is built again on every
        /// read, so sorting it never reorders the static table.
        /// </summary>
        public static List<MetaInfoValue> SuggestionsSorted { get {
                // Copies the array from Suggestions, which already holds the auto-number entries
                // taken from the schema at this moment.
                var list = Suggestions.ToList();
                // List.Sort is not a stable sort, and SuggComparer ignores Key and Target. Entries
                // that share a name and attribute, such as the four SPSUserType entries, can
                // therefore come back in any order among themselves.
                list.Sort(new SuggComparer());
                // The caller owns this list, but the table entries in it are the same
                // MetaInfoValue instances as in _suggestions, so changing their public fields
                // changes later lookups. The auto-number entries in it are fresh objects for this
                // call.
                return list;
            }
         }

        /// <summary>
        /// Orders suggestions by TypeOrClass and then by Attribute, both compared ordinally
        /// ignoring case. SuggestionsSorted uses it.
        /// </summary>
        internal class SuggComparer : IComparer<MetaInfoValue>
        {
            /// <summary>
            /// Returns a negative, zero or positive value in the usual IComparer way. Zero means
            /// the same name and attribute, even when Key, Value or Target differ.
            /// </summary>
            public int Compare(MetaInfoValue x, MetaInfoValue y)
            {
                // Example: "PDRThemeClassBase" against "pdrthemeclassbase" gives zero, so the
                // attribute decides. "ActionBtnColor" then sorts before "ActiveColor" because
                // after the shared "Acti" the letter o precedes v.
                var r = string.Compare(x.TypeOrClass, y.TypeOrClass, StringComparison.OrdinalIgnoreCase);
                // An empty Attribute compares lower than any non-empty one, which is what puts
                // class-level entries ahead of attribute entries within a name.
                if (r == 0) r = string.Compare(x.Attribute, y.Attribute, StringComparison.OrdinalIgnoreCase);
                return r;
            }
        }

        /// <summary>
        /// Gives a finer ordering than SuggComparer: by Target, then Key, then TypeOrClass, then
        /// Attribute, with the three strings compared ordinally ignoring case. Entries are grouped
        /// by kind first, so all Type entries precede Class entries and those precede Attribute
        /// entries.
        /// </summary>
        public class SuggComparer2 : IComparer<MetaInfoValue>
        {
            /// <summary>
            /// Returns zero only when all four fields match. Entries that differ only in Value,
            /// Custom, Faulty or JoinNeeded still count as equal.
            /// </summary>
            public int Compare(MetaInfoValue x, MetaInfoValue y)
            {
                // Target compares by its underlying number: Type is 1, Class is 2 and Attribute is
                // 3. Renumbering or reordering the enum members changes this ordering.
                int r = x.Target.CompareTo(y.Target);
                // Within one Target, entries sharing a key sit together. For example, all Class
                // entries with key Deprecated come before those with DisplayExpression, since
                // after "D" the letter e precedes i.
                if (r == 0) r = string.Compare(x.Key, y.Key, StringComparison.OrdinalIgnoreCase);
                // The name decides only when Target and Key tie. For example, Class
                // DisplayExpression entries end up in alphabetical order of class name.
                if (r == 0) r = string.Compare(x.TypeOrClass, y.TypeOrClass, StringComparison.OrdinalIgnoreCase);
                // The attribute is the last tie-breaker. It differs only among Attribute entries,
                // since Type and Class entries keep the empty default.
                if (r == 0) r = string.Compare(x.Attribute, y.Attribute, StringComparison.OrdinalIgnoreCase);
                return r;
            }
        }

        /// <summary>
        /// Builds, on each read, a map from a group key to the suggestions for it. The group key is
        /// the bare name for Type and Class entries, and the name plus a dot plus the attribute for
        /// Attribute entries. SortedList orders keys with the default string comparer, which is
        /// case-sensitive and culture-aware, unlike the ignore-case lookups elsewhere in this
        /// class. Two spellings that differ only in case therefore form separate groups.
        /// </summary>
        public static SortedList<string, List<MetaInfoValue>> SuggestionsGrouped
        {
            get
            {
                // A new SortedList on every read; the caller can change it without affecting later
                // reads.
                var res = new SortedList<string, List<MetaInfoValue>>();
                // Iterates Suggestions, so the schema-derived auto-number entries are grouped as
                // well, each under its class and attribute.
                foreach (var sugg in Suggestions) {
                    // Example: the PDRThemeClassBase entry for ActionBtnColor lands under
                    // "PDRThemeClassBase.ActionBtnColor", while the four SPSUserType entries share
                    // the key "SPSUserType". Target is not part of the key, so a Type entry and a
                    // Class entry with the same name would share one group.
                    string key = sugg.TypeOrClass + (sugg.Target == Target.Attribute ? "." + sugg.Attribute : "");
                    // For the first entry with a key, a new list is created and stored at once;
                    // later entries find it through TryGetValue.
                    if (!res.TryGetValue(key, out var list)) {
                        list = new List<MetaInfoValue>();
                        // The list is stored before it is filled. Since it is a reference, the Add
                        // below reaches the stored list for this entry and for every later entry
                        // with the same key.
                        res[key] = list;
                    }
                    // Within a group, entries keep the order of Suggestions, so static-table
                    // entries come before auto-number ones.
                    list.Add(sugg);
                }
                return res;
            }
        }

        /// <summary>
        /// Returns the full suggestion set: a copy of the static table followed by one TextKind
        /// AutoNumber entry for each distinct class and attribute that some object type in
        /// SPSDataEngineSchemaReader.ObjectTypes reports as its auto-number attribute. The array is
        /// rebuilt on every read, and every public reader here except the display-expression
        /// helpers calls it, so each of those calls repeats the schema walk.
        /// </summary>
        public static MetaInfoValue[] Suggestions
        {
            get
            {
                // ToList copies the references. A caller changing the returned array does not
                // alter _suggestions, but the entries themselves are shared with it.
                var list = _suggestions.ToList();
                // Tracks the class-dot-attribute pairs already appended in this call, ignoring
                // case under the invariant culture. It is not seeded from the static table, so it
                // only prevents duplicates among the appended entries.
                var existing = new HashSet<string>(StringComparer.InvariantCultureIgnoreCase);
                // Types with no auto-number attribute are filtered out here, so the dereferences
                // of AutoNumberAttribute below never see null.
                foreach (var type in SPSDataEngineSchemaReader.ObjectTypes.Where(t => t.AutoNumberAttribute != null)){
                    // The entry is attached to the class that owns the attribute, not to the type.
                    // Types that report the same attribute of the same class therefore yield the
                    // same pair.
                    var c = type.AutoNumberAttribute.BelongsToSchemaObjectClass.Name;
                    var a = type.AutoNumberAttribute.Name;
                    // Example: class C with attribute N gives "C.N". A later type reporting "c.n"
                    // counts as the same pair because the set ignores case.
                    var ca = c + "." + a;
                    if(!existing.Contains(ca)){
                        // Uses the constructor that takes an attribute, so the entry has Target
                        // Attribute, key TextKind and value AutoNumber, with Custom false and no
                        // Faulty values.
                        list.Add(new MetaInfoValue(Target.Attribute, c, a, "TextKind", "AutoNumber"));
                        // The pair is recorded right after adding, so later types with the same
                        // pair are skipped.
                        existing.Add(ca);
                    }
                }
                // A new array on each call. The appended entries are new objects too, so they are
                // different instances between calls even when the schema has not changed.
                return list.ToArray();
            }
        }

        // some suggestions are used for generation:

        public static string DisplayExpressionSuggestion(string typeOrClassName)
        {
            // Returns the value of the first static-table entry whose name matches
            // typeOrClassName, ignoring case, and whose key is DisplayExpression, or null when
            // there is none. It reads _suggestions directly, so it never touches the schema or
            // sees auto-number entries, and unlike GetSuggestion it keeps empty values. Example:
            // "spsusertype" yields the RelatedSPSUserClassBase expression, "SPSResourceAssocType"
            // yields an empty string, and a name with no entry yields null.
            var res = _suggestions.FirstOrDefault(a => string.Equals(a.TypeOrClass, typeOrClassName, StringComparison.OrdinalIgnoreCase) && string.Equals(a.Key, "DisplayExpression", StringComparison.OrdinalIgnoreCase));
            // The null-conditional turns a miss into null rather than throwing. Callers therefore
            // have to tell null, meaning no entry, apart from an empty string, which is a matched
            // entry with an empty value.
            return res?.Value;
        }

        /// <summary>
        /// Performs the same lookup for the SvDisplayExpression key and falls back to the
        /// DisplayExpression entry when the name has no SvDisplayExpression entry. Like
        /// DisplayExpressionSuggestion, it reads only the static table.
        /// </summary>
        public static string DisplayExpressionSvSuggestion(string typeOrClassName)
        {
            // The fallback uses ??, so it triggers only when no entry was found, not when a found
            // entry has an empty value. Example: "PLSLXamlComponentClassVersion" has both keys and
            // returns its SvDisplayExpression value. "SPSUserType" has only DisplayExpression and
            // returns that. "PLBAProductVersionClassBase" has only SvDisplayExpression and returns
            // it.
            var res = _suggestions.FirstOrDefault(a => string.Equals(a.TypeOrClass, typeOrClassName, StringComparison.OrdinalIgnoreCase) && string.Equals(a.Key, "SvDisplayExpression", StringComparison.OrdinalIgnoreCase))
                    ?? _suggestions.FirstOrDefault(a => string.Equals(a.TypeOrClass, typeOrClassName, StringComparison.OrdinalIgnoreCase) && string.Equals(a.Key, "DisplayExpression", StringComparison.OrdinalIgnoreCase));
            // Null when neither key has an entry for the name; an empty string when the chosen
            // entry's value is empty.
            return res?.Value;
        }

        /// <summary>
        /// One suggestion: a name, an optional attribute, a MetaInfo key and its suggested value,
        /// plus flags. Both constructors are internal, so instances are created only inside this
        /// assembly. All fields except Target are public and writable, and the table's instances
        /// are shared with every array and list handed out by the readers above.
        /// </summary>
        public class MetaInfoValue
        {
            /// <summary>
            /// The type or class name; Target tells which of the two it is. For Attribute entries
            /// it is the class that owns the attribute.
            /// </summary>
            public string TypeOrClass;
            /// <summary>
            /// Defaults to an empty string, so entries from the constructor without an attribute
            /// never hold null. GetSuggestions relies on this when it maps a null attribute
            /// argument to "" and compares.
            /// </summary>
            public string Attribute = "";
            /// <summary>
            /// The MetaInfo key, such as DisplayExpression, SvDisplayExpression, Deprecated,
            /// TextKind, BlobKind or PickupClass in the table. Every lookup here compares it
            /// ignoring case.
            /// </summary>
            public string Key;
            /// <summary>
            /// The suggested value. An empty string is a real entry: GetSuggestion and
            /// GetSuggestions filter it out, while the display-expression helpers return it.
            /// </summary>
            public string Value;
            /// <summary>
            /// Whether the name addresses a type, a class or an attribute of a class. The setter is
            /// private and used only by the constructors, so Target stays fixed after construction.
            /// </summary>
            public Target Target { get; private set; }
            /// <summary>
            /// Copied from the custom argument of either constructor. In the table it is true only
            /// for entries that pass custom: true.
            /// </summary>
            public bool Custom;
            /// <summary>
            /// Filled by the table through object initializers for entries such as SPSUserType's
            /// DisplayExpression or the ColorDefinitionClassBase colours. It stays null for entries
            /// that do not set it and is the list IsFaulty checks against.
            /// </summary>
            public string[] Faulty;
            /// <summary>
            /// True only when Faulty exists and has at least one element, so a null array and an
            /// empty array are treated alike.
            /// </summary>
            public bool HasFaulty { get { return Faulty != null && Faulty.Length > 0; } }
            /// <summary>
            /// Returns false when Faulty is null; otherwise it hands the value, an ordinal
            /// ignore-case comparison and the Faulty array to the In extension. Example: for the
            /// SPSGlobalConfigurationClassServices entry, IsFaulty("transform") passes "transform"
            /// together with the array holding "Transform".
            /// </summary>
            public bool IsFaulty(string value){
                return Faulty != null && value.In(StringComparison.OrdinalIgnoreCase, Faulty);
            }
            /// <summary>
            /// Filled through object initializers in the table and false otherwise. The two entries
            /// that set it, for PLSLProcessInstanceClassRelatedObject and
            /// PLSLXamlComponentClassStep, have values built with JOIN(...).
            /// </summary>
            public bool JoinNeeded;

            /// <summary>
            /// Constructor for Type and Class entries; it leaves Attribute as the empty default.
            /// With four positional arguments, with or without custom:, the compiler picks this
            /// overload, because the other one needs five arguments before its optional flag.
            /// </summary>
            internal MetaInfoValue(Target target, string typeOrClass, string key, string value, bool custom = false)
            {
                // Target is assigned here because its setter is private. The other assignments
                // copy the arguments as given, with no trimming or null checks.
                Target = target;
                TypeOrClass = typeOrClass;
                Key = key;
                Value = value;
                // Faulty and JoinNeeded are not set here. The table fills them through object
                // initializers that run after this constructor.
                Custom = custom;
            }

            /// <summary>
            /// Constructor for Attribute entries, with the attribute name placed between the
            /// type-or-class name and the key. Five positional arguments select it, as in the
            /// table's TextKind, BlobKind, PickupClass, NumericKind and PLTO rows and in the
            /// auto-number entries built by Suggestions.
            /// </summary>
            internal MetaInfoValue(Target target, string typeOrClass, string attribute, string key, string value, bool custom = false)
            {
                Target = target;
                TypeOrClass = typeOrClass;
                // Overwrites the empty default. A null attribute argument would be stored as null,
                // which GetSuggestions, comparing against "", would then never match.
                Attribute = attribute;
                Key = key;
                Value = value;
                Custom = custom;
            }

            /// <summary>
            /// Returns only Value, so a list or debugger showing these objects displays the
            /// suggested value and not the name or key. A null Value gives a null string.
            /// </summary>
            public override string ToString()
            {
                return Value;
            }
        }

        /// <summary>
        /// Says what the TypeOrClass name, together with Attribute, addresses. The explicit numbers
        /// set the order that SuggComparer2 uses. No member has the value 0, so default(Target) is
        /// not a named member; entries always receive one from their constructor.
        /// </summary>
        public enum Target
        {
            /// <summary>
            /// Used by the table for names such as SPSUserType; sorts first in SuggComparer2, and
            /// the entry's group key in SuggestionsGrouped is the bare name.
            /// </summary>
            Type = 1,
            /// <summary>
            /// Used for class names such as SPSAccountClassAD; sorts between Type and Attribute in
            /// SuggComparer2 and also groups under the bare name.
            /// </summary>
            Class = 2,
            /// <summary>
            /// Used for entries that name an attribute of a class. Only these get a dotted key in
            /// SuggestionsGrouped, and every auto-number entry appended by Suggestions uses it.
            /// </summary>
            Attribute = 3
        }
    }
}
