/*
 * Keeps one shared list of definitions that map a source class and attribute to a target. A target
 * can be a table, a schema type, a class, an attribute, a pickup list, a code enumeration or a
 * local file. The list is built lazily on first use through _fakeJoinsList. LoadEntries reads the
 * relation rows and their alternatives from the database, and a built-in list is used only when
 * that load fails. Either way, TypeID entries for type-bearing classes and an optional
 * SchemaScripts entry are then appended, and each type dependency is linked to the entry it names.
 * Find and Exists look entries up by class and attribute name ignoring case, while Joins and
 * AllJoins return keyed or sorted copies of the same list.
 */
using talnerex.SPS.DataLayer;
using talnerex.SPS.DataLayer.Schema;
using talnerex.SPS.DataLayer.Schema.Internal;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;

namespace Valnonex.CUSTUtility.Core
{
    /// <summary>
    /// All members are static, so every caller in the process shares one cached definition list
    /// once it has been built.
    /// </summary>
    public class FakeJoins
    {

        /// <summary>
        /// Set to true only after LoadEntries has read both relation tables and built their
        /// definitions without an exception.
        /// </summary>
        static bool _customTableLoaded = false;

        /// <summary>
        /// Backing store for _fakeJoinsList. It is null until the first access builds it, is reused
        /// afterwards, and can still grow when Find appends a TypeID definition.
        /// </summary>
        private static Definition.List _fakeJoinsData;

        /// <summary>
        /// Replaced by a new list on every read of Joins, so it only reflects the most recent read.
        /// </summary>
        private static SortedList<string, Definition> _joins;


        /// <summary>
        /// Formats the target of a definition as "TargetClass.TargetAttribute" for display. Type,
        /// Class and Object targets pass a fallback class name to Strings.CoalesceW. Fragment
        /// targets are printed as they stand, and every other kind keeps the text "Unknown".
        /// </summary>
        public static string Target(Definition fakeJoin)
        {
            string text = "Unknown";
            switch (fakeJoin.TargetKind)
            {
                case Kind.Type:
                    // Example: a Type entry with target class "BasicSchemaObjectType" and
                    // attribute "ID" yields "BasicSchemaObjectType.ID".
                    text = $"{Strings.CoalesceW(fakeJoin.TargetClass, "AnyType")}.{fakeJoin.TargetAttribute}";
                    break;

                case Kind.Class:
                    text = $"{Strings.CoalesceW(fakeJoin.TargetClass, "AnyClass")}.{fakeJoin.TargetAttribute}";

                    break;

                case Kind.Fragment:
                    // No fallback name here, so a Fragment entry with empty target class and
                    // attribute, such as SPSResourceAssocClassBase.OriginalAssocID, yields just
                    // ".".
                    text = $"{fakeJoin.TargetClass}.{fakeJoin.TargetAttribute}";

                    break;

                case Kind.Object:
                    text = $"{Strings.CoalesceW(fakeJoin.TargetClass, "AnyObject")}.{fakeJoin.TargetAttribute}";
                    break;

                // Pickup is listed but sets nothing, so it returns "Unknown" just like Attribute,
                // PickupList, CodeEnum, LocalFile and the other unlisted kinds.
                case Kind.Pickup:
                    break;


            }
            return text;
        }

        /// <summary>
        /// Goes through the name-based Find, so it shares that method's TypeID fallback, and a call
        /// to Exists can therefore append a definition to the shared list.
        /// </summary>
        public static bool Exists(string classname, string attrname)
        {
            Definition unused;
            return (Find(classname, attrname, out unused));
        }

        /// <summary>
        /// Returns true and the matching definition when a usable entry exists for the class and
        /// attribute names. Entries of kind None are never returned, but NoReference, Special and
        /// all other kinds are.
        /// </summary>
        public static bool Find(string classname, string attrname, out Definition fakeJoin)
        {
            // The first matching entry in list order wins. This matters because the list can hold
            // the same class and attribute twice, for example when an explicit TypeID entry is
            // followed by the generated one.
            fakeJoin = _fakeJoinsList.FirstOrDefault(f => f.TargetKind != Kind.None && string.Equals(f.Class, classname, StringComparison.InvariantCultureIgnoreCase) && string.Equals(f.Attribute, attrname, StringComparison.InvariantCultureIgnoreCase));
            // Fallback for TypeID attributes that have no entry: classes known to the schema
            // reader as Root or InstantiableTypeInformation get a Type reference to
            // BasicSchemaObjectType.ID made on demand. Any other class, or an unknown class name,
            // leaves the result false.
            if ((fakeJoin == null) && (string.Equals(attrname, "TypeID", StringComparison.OrdinalIgnoreCase)))
            {
                ObjectClass objectclass;
                if ((SPSDataEngineSchemaReader.ObjectClasses.TryGetValue(classname, out objectclass)))
                {
                    if (objectclass.ClassType.In(ClassType.Root, ClassType.InstantiableTypeInformation))
                    {
                        fakeJoin = new Definition(classname, "TypeID", Kind.Type, "BasicSchemaObjectType", "ID");
                        // Stored in the shared list so that later lookups for the same pair are
                        // answered by the first search and no second entry is made.
                        _fakeJoinsList.Add(fakeJoin);
                    }
                }
            }
            return fakeJoin != null;
        }

        /// <summary>
        /// Same lookup as the name-based overload, using the attribute's owning class name and its
        /// own name. This overload has no TypeID fallback, so it can return false for a TypeID
        /// attribute that the other overload would still resolve.
        /// </summary>
        public static bool Find(ObjectAttribute attribute, out Definition fakeJoin)
        {
            fakeJoin = _fakeJoinsList.FirstOrDefault(f => f.TargetKind != Kind.None && string.Equals(f.Class, attribute.BelongsToSchemaObjectClass.Name, StringComparison.InvariantCultureIgnoreCase) && string.Equals(f.Attribute, attribute.Name, StringComparison.InvariantCultureIgnoreCase));
            return (fakeJoin != null);
        }

        /// <summary>
        /// Builds the definition list on first access and caches it. A successful LoadEntries
        /// result replaces the built-in list entirely. A failed result, such as a missing
        /// PLCVImplicitRelation class or a query exception, selects the hard-coded entries below.
        /// </summary>
        private static Definition.List _fakeJoinsList
        {
            get
            {
                if (_fakeJoinsData == null)
                {
                    var result = LoadEntries();
                    if (result.Ok)
                    {
                        _fakeJoinsData = new Definition.List(result.Data);
                    }
                    else
                    {
                        // Built-in entries used only when the relation tables could not be loaded.
                        // Each Add call takes the source class, source attribute, target kind,
                        // target class, target attribute and, optionally, a reverse name and the
                        // custom flag.
                        _fakeJoinsData = new Definition.List();
                        _fakeJoinsData.Add("BasicSchemaObjectType", "DefiningSchemaObjectClass", Kind.Class, "BasicSchemaObjectClass", "ID", "Type Derivation");
                        _fakeJoinsData.Add("SchemaObjectType", "DefiningSchemaObjectClass", Kind.Class, "SchemaObjectClass", "ID", "Type Derivation");

                        _fakeJoinsData.Add("CREventQueueClassBase", "CIID", Kind.Type, "BasicSchemaObjectType", "ID", "Event Queue");
                        _fakeJoinsData.Add("CREventQueueClassBase", "CRID", Kind.Object, "SPSComplianceRuleClassBase", "Expression-ObjectID", "Event Queue");
                        // A TypeDependency names the entry holding the type of the referenced
                        // object, here CREventQueueClassBase.CIID. The loop after the list links
                        // it to that entry's definition.
                        _fakeJoinsData.Add(new Definition("CREventQueueClassBase", "ObjectId", Kind.Object, "SPSCommonClassBase", "UsedInType", "Event Queue") { TypeDependency = new Dependency("CREventQueueClassBase", "CIID") });
                        // A Transaction target carries empty class and attribute names, so
                        // GetTargetTableName returns null for it.
                        _fakeJoinsData.Add("CREventQueueClassBase", "TransactionId", Kind.Transaction, "", "");
                        _fakeJoinsData.Add("CREventQueueClassBase", "UserId", Kind.Fragment, "SPSUserClassBase", "ID", "Event Queue");

                        // Entries of kind None stay in the list and appear in AllJoins, but Find
                        // and Joins skip them. Exists is false for such a pair unless another
                        // entry for the same pair has a kind, or the TypeID fallback applies.
                        _fakeJoinsData.Add("EMPAutomationFormClassBase", "GroupID", FakeJoins.Kind.None, "", "");
                        _fakeJoinsData.Add("EMPAutomationFormClassBase", "LocationID", Kind.Fragment, "SPSLocationClassBase", "ID", "Automation Form");
                        _fakeJoinsData.Add("EMPAutomationFormClassBase", "ParentID", FakeJoins.Kind.None, "", "");
                        _fakeJoinsData.Add("EMPAutomationFormClassBase", "ServiceTaskID", FakeJoins.Kind.None, "", "");
                        _fakeJoinsData.Add("EMPAutomationFormClassBase", "SoftwareID", FakeJoins.Kind.None, "", "");

                        _fakeJoinsData.Add("GDIEImportClassAction", "DestClass", Kind.Class, "BasicSchemaObjectClass", "ID");
                        _fakeJoinsData.Add("GDIEImportClassBase", "DestTypeID", Kind.Type, "BasicSchemaObjectType", "ID");
                        _fakeJoinsData.Add("GDIEImportClassMapRule", "DestClass", Kind.Class, "BasicSchemaObjectClass", "ID");
                        _fakeJoinsData.Add("GDIEImportClassMapRule", "SourceObject", Kind.Object, "SPSCommonClassBase", "UsedInType");
                        _fakeJoinsData.Add("GDIEImportLogClassBase", "DestType", Kind.Type, "BasicSchemaObjectType", "ID");

                        // NoReference entries are not filtered by Find, so Exists returns true for
                        // these pairs even though they carry no target.
                        _fakeJoinsData.Add("LCMLicenseModelClassBase", "SourceID", Kind.NoReference, "", "");
                        _fakeJoinsData.Add("LISApplicationMatchEntryClassBase", "SourceID", Kind.NoReference, "", "");
                        _fakeJoinsData.Add("LISLicenseCatalogItemClassBase", "SourceID", Kind.NoReference, "", "");
                        _fakeJoinsData.Add("LISSoftwareProductClassBase", "SourceID", Kind.NoReference, "", "");

                        _fakeJoinsData.Add("PLSCAccessRule", "Scalar", FakeJoins.Kind.None, "", "");
                        _fakeJoinsData.Add("PLSCTypeRule", "Scalar", FakeJoins.Kind.None, "", "");

                        _fakeJoinsData.Add("PLWEWorkflowDescriptorClassBase", "ConfigurationFormTypeID", Kind.Type, "BasicSchemaObjectType", "ID");
                        _fakeJoinsData.Add("PLWEWorkflowDescriptorClassBase", "SSPFormTypeID", Kind.Type, "BasicSchemaObjectType", "ID");
                        _fakeJoinsData.Add("PLWEWorkflowInstanceClassBase", "InstanceID", Kind.WorkflowInstance, "", "");
                        _fakeJoinsData.Add("PLWEWorkflowInstanceClassBase", "RootObjectCIId", Kind.Type, "BasicSchemaObjectType", "ID");
                        _fakeJoinsData.Add(new Definition("PLWEWorkflowInstanceClassBase", "RootObjectId", Kind.Object, "SPSCommonClassBase", "UsedInType") { TypeDependency = new Dependency("PLWEWorkflowInstanceClassBase", "RootObjectCIId") });
                        _fakeJoinsData.Add("SCCMPackage", "InstallProgram", FakeJoins.Kind.None, "", "");
                        _fakeJoinsData.Add("SPSAccountClassAD", "ADOID", FakeJoins.Kind.Object, "SPSCommonClassBase", "UsedInType");
                        _fakeJoinsData.Add("SPSActionTaskClassObjectType", "TypeID", Kind.Type, "BasicSchemaObjectType", "ID");
                        _fakeJoinsData.Add("SPSActivityClassAlert", "TypeId", Kind.Type, "BasicSchemaObjectType", "ID");
                        // The Alternatives array adds a second possible target for the same
                        // attribute. AllAlternatives lists the primary
                        // PLSLWorkflowProcessInstanceClassBase.InstanceID first and this
                        // alternative after it.
                        _fakeJoinsData.Add(new Definition("SPSActivityClassBase", "WorkflowID", Kind.Fragment, "PLSLWorkflowProcessInstanceClassBase", "InstanceID") { Alternatives = new Alternative[] { new Alternative() { TargetClass = "PLWEWorkflowInstanceClassBase", TargetAttribute = "InstanceID" } } });
                        _fakeJoinsData.Add("SPSActivityTemplateClassBase", "AttachedObjectType", Kind.Type, "BasicSchemaObjectType", "ID");

                        _fakeJoinsData.Add("SPSAffectedObjectsClassDataObjects", "ObjectID", Kind.Object, "SPSCommonClassBase", "UsedInType");
                        _fakeJoinsData.Add("SPSAffectedObjectsClassDescriptor", "ObjectClassID", Kind.Class, "BasicSchemaObjectClass", "ID");
                        _fakeJoinsData.Add(new Definition("SPSAffectedObjectsClassDescriptor", "ObjectID", Kind.Object, "SPSCommonClassBase", "UsedInType") { TypeDependency = new Dependency("SPSAffectedObjectsClassDescriptor", "ObjectTypeID") });
                        _fakeJoinsData.Add("SPSAffectedObjectsClassDescriptor", "ObjectTypeID", Kind.Type, "BasicSchemaObjectType", "ID");
                        _fakeJoinsData.Add("SPSAlertingConfiguration", "InstallationID", FakeJoins.Kind.None, "", "");
                        _fakeJoinsData.Add("SPSArticleClassBase", "ProvisioningLocation", Kind.Fragment, "SPSLocationClassBase", "ID");
                        _fakeJoinsData.Add("SPSArticleClassBase", "SSPFormTypeID", Kind.Type, "BasicSchemaObjectType", "ID");
                        _fakeJoinsData.Add("SPSAssetClassBase", "Location", Kind.Fragment, "SPSLocationClassBase", "ID");
                        _fakeJoinsData.Add("SPSCommonClassBase", "Security-CostCenter", Kind.Fragment, "SPSCostCenterClassBase", "ID");
                        _fakeJoinsData.Add("SPSCommonClassBase", "Security-Location", Kind.Fragment, "SPSLocationClassBase", "ID");
                        _fakeJoinsData.Add("SPSCommonClassBase", "Security-OU", Kind.Fragment, "SPSOrgUnitClassBase", "ID");

                        _fakeJoinsData.Add("SPSCommonClassBase", "SourceProcess", Kind.None, "", "");
                        _fakeJoinsData.Add("SPSCommonClassBase", "TypeID", Kind.Type, "BasicSchemaObjectType", "ID");
                        // A Pickup target names the pickup table and its value column.
                        // GetTargetTableName returns the target class for it.
                        _fakeJoinsData.Add("SPSCommonPickupObjectStatus", "StateGroup", Kind.Pickup, "SPSCommonPickupStateGroup", "Value");

                        _fakeJoinsData.Add("SPSComplianceRuleActions", "ActionId", Kind.Fragment, "SPSActionTaskClassBase", "ID");
                        _fakeJoinsData.Add("SPSComplianceRuleAdditionalAttributes", "AttributeId", Kind.Attribute, "BasicSchemaAttributeClass", "ID");
                        _fakeJoinsData.Add("SPSComplianceRuleAdditionalAttributes", "ClassId", Kind.Class, "BasicSchemaObjectClass", "ID");
                        _fakeJoinsData.Add("SPSComplianceRuleClassBase", "AttributeToReset", Kind.Attribute, "BasicSchemaAttributeClass", "ID");
                        _fakeJoinsData.Add("SPSComplianceRuleClassBase", "CIId", Kind.Type, "BasicSchemaObjectType", "ID");
                        _fakeJoinsData.Add("SPSComplianceRuleClassBase", "DataDefinitionId", Kind.Class, "BasicSchemaObjectClass", "ID");
                        _fakeJoinsData.Add("SPSComplianceRuleClassBase", "TriggerActionId", Kind.Fragment, "SPSActionTaskClassBase", "ID");
                        _fakeJoinsData.Add("SPSComplianceRuleClassRestrictedTypes", "CIID", Kind.Type, "BasicSchemaObjectType", "ID");
                        _fakeJoinsData.Add("SPSComplianceRuleConditionClause", "AttributeId", Kind.Attribute, "BasicSchemaAttributeClass", "ID");
                        // Special is the only kind with its number set apart at 199. Target
                        // formats it as "Unknown", and GetTargetTableName returns null for it.
                        _fakeJoinsData.Add("SPSComplianceRuleConditionClause", "Value", FakeJoins.Kind.Special, "SPSCommonClassBase", "ID");
                        _fakeJoinsData.Add("SPSComputerClassAD", "ADOID", Kind.Class, "BasicSchemaObjectClass", "ID");
                        _fakeJoinsData.Add("SPSComputerClassBase", "ProvisioningLocation", FakeJoins.Kind.None, "", "");
                        _fakeJoinsData.Add("SPSConnectorProvisioningFormClassBase", "ConnectorID", Kind.Object, "SPSConnectorClassBase", "Expression-ObjectID");
                        _fakeJoinsData.Add("SPSConnectorProvisioningFormClassBase", "SoftwareID", Kind.Object, "SPSCommonClassBase", "UsedInType");
                        _fakeJoinsData.Add(new Definition("SPSConnectorProvisioningFormClassBase", "WorkflowInstanceID", Kind.Fragment, "PLSLWorkflowProcessInstanceClassBase", "InstanceID") { Alternatives = new Alternative[] { new Alternative() { TargetClass = "PLWEWorkflowInstanceClassBase", TargetAttribute = "InstanceID" } } });
                        _fakeJoinsData.Add("SPSContentClassGridLayoutBase", "ClassSchemaID", Kind.Class, "BasicSchemaObjectClass", "ID");
                        _fakeJoinsData.Add("SPSContentClassGridLayoutBase", "TypeSchemaID", Kind.Type, "BasicSchemaObjectType", "ID");
                        _fakeJoinsData.Add("SPSContentClassObjectDialogTab", "ObjectType", Kind.Type, "BasicSchemaObjectType", "ID");
                        _fakeJoinsData.Add(new Definition("SPSContentClassQuickStartTabBase", "ReferencedObjectId", Kind.Object, "SPSCommonClassBase", "UsedInType") { TypeDependency = new Dependency("SPSContentClassQuickStartTabBase", "ReferencedObjectTypeId") });
                        _fakeJoinsData.Add("SPSContentClassQuickStartTabBase", "ReferencedObjectTypeId", Kind.Type, "BasicSchemaObjectType", "ID");
                        _fakeJoinsData.Add("SPSContentClassSearchTab", "DefaultObjectTypeID", Kind.Type, "BasicSchemaObjectType", "ID");
                        _fakeJoinsData.Add("SPSContentClassSearchTab", "GridLayoutBaseID", FakeJoins.Kind.None, "", "");
                        _fakeJoinsData.Add("SPSContentClassSearchTab", "ObjectClassID", Kind.Class, "BasicSchemaObjectClass", "ID");
                        _fakeJoinsData.Add("SPSContentClassSearchTabType", "NewObjectType", Kind.Type, "BasicSchemaObjectType", "ID");
                        _fakeJoinsData.Add("SPSContentClassStructureNodeStatic", "Structure", Kind.Fragment, "SPSContentClassStructureStatic", "ID");
                        _fakeJoinsData.Add("SPSGlobalConfigurationClassServiceCatalog", "OrderSpecificObjectTypeID", Kind.Type, "BasicSchemaObjectType", "ID");
                        // Unlike most Type entries, this one and the PDR entries further down
                        // target the Name column of BasicSchemaObjectType, not ID.
                        _fakeJoinsData.Add("SPSGenericConnectorClassBase", "ConfigurationCI", Kind.Type, "BasicSchemaObjectType", "Name");
                        _fakeJoinsData.Add("SPSInventoryClassApplication", "SyncLock", FakeJoins.Kind.None, "", "");
                        _fakeJoinsData.Add("SPSInventoryClassBase", "AltirisID", FakeJoins.Kind.None, "", "");
                        _fakeJoinsData.Add("SPSInventoryClassNetSupport", "WorkstationOID", FakeJoins.Kind.None, "", "");
                        _fakeJoinsData.Add("SPSLocationClassBase", "OriginalParent", FakeJoins.Kind.None, "", "");
                        _fakeJoinsData.Add("SPSOrgUnitClassBase", "OriginalParent", FakeJoins.Kind.None, "", "");
                        _fakeJoinsData.Add("SPSProcessQueueClassItem", "RootObjectCIId", Kind.Type, "BasicSchemaObjectType", "ID");
                        _fakeJoinsData.Add(new Definition("SPSProcessQueueClassItem", "RootObjectId", Kind.Object, "SPSCommonClassBase", "UsedInType") { TypeDependency = new Dependency("SPSProcessQueueClassItem", "RootObjectCIId") });
                        _fakeJoinsData.Add("SPSResourceAssocClassBase", "OriginalAssocID", Kind.Fragment, "", "");
                        _fakeJoinsData.Add("SPSScriptDefinitionClassBase", "CIId", Kind.Type, "BasicSchemaObjectType", "ID");
                        _fakeJoinsData.Add("SPSScriptDefinitionClassBase", "DataDefinitionId", Kind.Class, "BasicSchemaObjectClass", "ID");
                        _fakeJoinsData.Add("SPSSecurityGroupClassAD", "ADOID", Kind.Object, "SPSCommonClassBase", "UsedInType");
                        _fakeJoinsData.Add("SPSSelfServiceOrderItemClassActivityTemplate", "ActivityTemplateID", FakeJoins.Kind.None, "", "");
                        _fakeJoinsData.Add("SPSSelfServiceOrderItemClassActivityTemplate", "AttachedObjectTypeID", Kind.Type, "BasicSchemaObjectType", "ID");
                        _fakeJoinsData.Add("SPSSelfServiceOrderItemClassActivityTemplate", "CreatedObjectID", Kind.Object, "SPSCommonClassBase", "UsedInType");
                        _fakeJoinsData.Add(new Definition("SPSSelfServiceOrderItemClassBase", "WorkflowID", Kind.Fragment, "PLSLWorkflowProcessInstanceClassBase", "InstanceID") { Alternatives = new Alternative[] { new Alternative() { TargetClass = "PLWEWorkflowInstanceClassBase", TargetAttribute = "InstanceID" } } });
                        _fakeJoinsData.Add("SPSSQLAgentJobClassBase", "JobID", FakeJoins.Kind.None, "", "");
                        _fakeJoinsData.Add("SPSSupplierClassBase", "SourceID", FakeJoins.Kind.None, "", "");
                        _fakeJoinsData.Add("SPSWorkflowSelfServiceClassArticleOrderRequest", "ShoppingCartID", FakeJoins.Kind.None, "", "");
                        _fakeJoinsData.Add("SVCServiceBookingClassBase", "OldArticleID", FakeJoins.Kind.None, "", "");
                        _fakeJoinsData.Add(new Definition("SVCServiceBookingClassBase", "ProvisioningWorkflowID", Kind.Fragment, "PLSLWorkflowProcessInstanceClassBase", "InstanceID") { Alternatives = new Alternative[] { new Alternative() { TargetClass = "PLWEWorkflowInstanceClassBase", TargetAttribute = "InstanceID" } } });
                        _fakeJoinsData.Add(new Definition("SVCServiceBookingClassBase", "WorkflowID", Kind.Fragment, "PLSLWorkflowProcessInstanceClassBase", "Expression-ObjectID") { Alternatives = new Alternative[] { new Alternative() { TargetClass = "PLWEWorkflowInstanceClassBase", TargetAttribute = "InstanceID" } } });
                        _fakeJoinsData.Add("SVCServicePickupEasyRecoveryTemplate", "LocationId", Kind.Fragment, "SPSLocationClassBase", "ID");
                        _fakeJoinsData.Add("SVCServiceProvisioningAltirisClassBase", "AltirisConnectorSiteID", FakeJoins.Kind.None, "", "");
                        _fakeJoinsData.Add("SVCServiceProvisioningAltirisClassBase", "ProgramID", FakeJoins.Kind.None, "", "");
                        _fakeJoinsData.Add("SVCServiceProvisioningAltirisClassBase", "UninstallProgramID", FakeJoins.Kind.None, "", "");
                        _fakeJoinsData.Add("SVCServiceProvisioningSCCMClassBase", "ProgramID", FakeJoins.Kind.None, "", "");
                        _fakeJoinsData.Add("SVCServiceProvisioningSCCMClassBase", "RepairProgramID", FakeJoins.Kind.None, "", "");
                        _fakeJoinsData.Add("SVCServiceProvisioningSCCMClassBase", "SCCMConnectorSiteID", FakeJoins.Kind.None, "", "");
                        _fakeJoinsData.Add("SVCServiceProvisioningSCCMClassBase", "UninstallProgramID", FakeJoins.Kind.None, "", "");
                        _fakeJoinsData.Add("VirtualComputerAssignedUserProposal", "AssignedUserIDProposal", FakeJoins.Kind.None, "", "");
                        _fakeJoinsData.Add("VirtualComputerAssignedUserProposal", "AssignedUserProposalCostCenterID", FakeJoins.Kind.None, "", "");
                        _fakeJoinsData.Add("VirtualComputerAssignedUserProposal", "AssignedUserProposalOUID", FakeJoins.Kind.None, "", "");
                        _fakeJoinsData.Add("VirtualComputerAssignedUserProposal", "UsedInTypeSPSComputerType", Kind.Object, "SPSCommonClassBase", "UsedInType");
                        _fakeJoinsData.Add(new Definition("PLSLIntermediateStorageClass", "ObjectID", Kind.Object, "SPSCommonClassBase", "UsedInType") { TypeDependency = new Dependency("PLSLIntermediateStorageClass", "TypeID") });
                        _fakeJoinsData.Add("PLSLIntermediateStorageClass", "TypeID", Kind.Type, "BasicSchemaObjectType", "ID");
                        _fakeJoinsData.Add("PLSLProcessInstanceClassRelatedObject", "TypeID", Kind.Type, "BasicSchemaObjectType", "ID");
                        _fakeJoinsData.Add(new Definition("PLSLProcessInstanceClassRelatedObject", "ObjectID", Kind.Object, "SPSCommonClassBase", "UsedInType") { TypeDependency = new Dependency("PLSLProcessInstanceClassRelatedObject", "TypeID") });
                        _fakeJoinsData.Add(new Definition("PLSLWorkflowBookmarkClassBase", "ExternalObjectId", Kind.Object, "SPSCommonClassBase", "UsedInType") { TypeDependency = new Dependency("PLSLWorkflowBookmarkClassBase", "ExternalObjectTypeId") });
                        _fakeJoinsData.Add("PLSLWorkflowBookmarkClassBase", "ExternalObjectTypeId", Kind.Type, "BasicSchemaObjectType", "ID");
                        _fakeJoinsData.Add("PLSLWorkflowConfigurationClassBase", "ConfigurationFormTypeID", Kind.Type, "BasicSchemaObjectType", "ID");
                        _fakeJoinsData.Add("PLSLWorkflowConfigurationClassBase", "SSPFormTypeID", Kind.Type, "BasicSchemaObjectType", "ID");
                        _fakeJoinsData.Add("PLSLWorkflowProcessInstanceClassBase", "InstanceID", Kind.WorkflowInstance, "", "");
                        _fakeJoinsData.Add("PLSLXamlComponentClassStep", "Version", Kind.Fragment, "PLSLXamlComponentClassVersion", "ID");
                        _fakeJoinsData.Add("SVMActivityPickupPriorityMapping", "ImpactValue", Kind.Fragment, "SVMActivityPickupImpact", "Value");
                        _fakeJoinsData.Add("SVMActivityPickupPriorityMapping", "UrgencyValue", Kind.Fragment, "SVMActivityPickupUrgency", "Value");
                        _fakeJoinsData.Add("SVMActivityPickupPriorityMapping", "PriorityValue", Kind.Fragment, "SPSActivityPickupPriority", "Priority");
                        _fakeJoinsData.Add("CUSTM42HolidayPickupDay", "Kind", FakeJoins.Kind.Pickup, "CUSTM42HolidayPickupKind", "Value");
                        _fakeJoinsData.Add("SALLanguagePickupIsoCode", "SoftwareLanguage", FakeJoins.Kind.Pickup, "SPSSoftwarePickupLanguage", "LCID");
                        _fakeJoinsData.Add("SALLanguagePickupIsoCode", "SystemLanguage", FakeJoins.Kind.Pickup, "SPSSystemPickupLanguage", "Value");
                        _fakeJoinsData.Add("SPSActivityPickupPriority", "CUSTMPTValue", FakeJoins.Kind.Pickup, "CUSTMPTSolmanPriority", "Value");
                        _fakeJoinsData.Add("SPSActivityPickupPriority", "CUSTMPTMappedImpact", FakeJoins.Kind.Pickup, "SVMActivityPickupImpact", "Value");
                        _fakeJoinsData.Add("SPSActivityPickupPriority", "CUSTMPTMappedUrgency", FakeJoins.Kind.Pickup, "SVMActivityPickupUrgency", "Value");
                        _fakeJoinsData.Add("SchemaViewer_ImplicitRelation", "SourceClass", Kind.Class, "BasicSchemaObjectClass", "Name");
                        _fakeJoinsData.Add("SchemaViewer_ImplicitRelation", "TargetClass", Kind.Class, "BasicSchemaObjectClass", "Name");
                        _fakeJoinsData.Add("SchemaViewer_ImplicitRelation", "Kind", Kind.Fragment, "SchemaViewer_ImplicitRelationKind", "Value");
                        _fakeJoinsData.Add("LISSoftwareProductClassBase", "SuccessorSourceID", FakeJoins.Kind.None, "", "");
                        _fakeJoinsData.Add("PLBEActivationClassSchedule", "RecurrenceID", FakeJoins.Kind.None, "", "");
                        _fakeJoinsData.Add("PLSLMessageCommandClassBase", "ObjectId", FakeJoins.Kind.None, "", "");
                        _fakeJoinsData.Add("SPSArticleClassBase", "InstanceTypeID", FakeJoins.Kind.None, "", "");
                        _fakeJoinsData.Add("SPSComplianceRulePickupContext", "ContextID", FakeJoins.Kind.None, "", "");
                        _fakeJoinsData.Add("SPSDeviceConfigurationGroupClassBase", "Location", FakeJoins.Kind.None, "", "");
                        _fakeJoinsData.Add("SPSSecurityGroupClassMember", "ObjectID", FakeJoins.Kind.None, "", "");
                        _fakeJoinsData.Add("SVCEMSoftwareOrderFormClassBase", "ServiceID", Kind.Fragment, "SPSArticleClassBase", "ID");
                        _fakeJoinsData.Add("SVCServiceBookingClassBase", "TargetBookingID", FakeJoins.Kind.None, "", "");

                        _fakeJoinsData.Add("MplClassificationClassReference", "TypeReference", Kind.Type, "BasicSchemaObjectType", "ID");
                        _fakeJoinsData.Add("MplClassificationClassReference", "ObjectReference", Kind.Object, "SPSCommonClassBase", "UsedInType");

                        // PickupList entries point at the Value column of
                        // SPSCommonPickupObjectStatus for attributes whose names suggest a list of
                        // statuses. Target and GetTargetTableName do not handle this kind,
                        // returning "Unknown" and null.
                        _fakeJoinsData.Add("SPSGlobalConfigurationClassServiceCatalog", "ExcludeAccountsWhereStatusIn", Kind.PickupList, "SPSCommonPickupObjectStatus", "Value");
                        _fakeJoinsData.Add("SPSGlobalConfigurationClassServiceCatalog", "ExcludeComputersWhereStatusIn", Kind.PickupList, "SPSCommonPickupObjectStatus", "Value");
                        _fakeJoinsData.Add("SPSGlobalConfigurationClassServiceCatalog", "ExcludeUsersWhereStatusIn", Kind.PickupList, "SPSCommonPickupObjectStatus", "Value");
                        _fakeJoinsData.Add("SPSGlobalConfigurationClassServiceDesk", "ExcludeComputersWhereStatusIn", Kind.PickupList, "SPSCommonPickupObjectStatus", "Value");
                        _fakeJoinsData.Add("SPSGlobalConfigurationClassAssetManagement", "EligibleEndOfLifeStatuses", Kind.PickupList, "SPSCommonPickupObjectStatus", "Value");
                        _fakeJoinsData.Add("SPSGlobalConfigurationClassAssetManagement", "RelevantForLicenseComplianceStatuses", Kind.PickupList, "SPSCommonPickupObjectStatus", "Value");
                        _fakeJoinsData.Add("SPSGlobalConfigurationClassContractManagement", "AvailableContractItemStatuses", Kind.PickupList, "SPSCommonPickupObjectStatus", "Value");
                        _fakeJoinsData.Add("SPSGlobalConfigurationClassContractManagement", "AvailableContractStatuses", Kind.PickupList, "SPSCommonPickupObjectStatus", "Value");
                        _fakeJoinsData.Add("SPSGlobalConfigurationClassContractManagement", "StandartStatusFilterForCostReports", Kind.PickupList, "SPSCommonPickupObjectStatus", "Value");
                        _fakeJoinsData.Add("SPSGlobalConfigurationClassServiceDesk", "ExcludeUsersWhereStatusIn", Kind.PickupList, "SPSCommonPickupObjectStatus", "Value");

                        // TypesList is only used here, with the Name column of
                        // BasicSchemaObjectType as its target.
                        _fakeJoinsData.Add("PDRActionClassBase", "SchemaTypes", FakeJoins.Kind.TypesList, "BasicSchemaObjectType", "Name");
                        _fakeJoinsData.Add("PDRContentWidgetClassDialog", "Entity", Kind.Type, "BasicSchemaObjectType", "Name");
                        _fakeJoinsData.Add("PDRContentWidgetClassList", "EntityType", Kind.Type, "BasicSchemaObjectType", "Name");
                        _fakeJoinsData.Add("PDRContentWidgetClassList", "EntityClass", Kind.Class, "BasicSchemaObjectClass", "Name");
                        _fakeJoinsData.Add("PDRDataQueryClassBase", "SchemaClassName", Kind.Class, "BasicSchemaObjectClass", "Name");
                        _fakeJoinsData.Add("PDRContentStructureClassBase", "DataDefinition", Kind.Class, "BasicSchemaObjectClass", "Name");

                        // CodeEnum entries carry no target table. Their values are described by
                        // the attached FakeEnums definition, and only SPSCommonClassBase.Category
                        // sets EnumAllowNull.
                        _fakeJoinsData.Add(new Definition("SPSCommonClassBase", "Category", Kind.CodeEnum, "", "") { EnumType = FakeEnums.CommonClassCategory, EnumAllowNull = true });
                        _fakeJoinsData.Add(new Definition("PDRNavigationItemClassBase", "ImplementationType", Kind.CodeEnum, "", "") { EnumType = FakeEnums.NavItemImplementationType });
                        _fakeJoinsData.Add(new Definition("PDRDataQueryClassBase", "ImplementationType", Kind.CodeEnum, "", "") { EnumType = FakeEnums.QueryImplementationType });
                        _fakeJoinsData.Add(new Definition("PDRContentStructureClassBase", "ImplementationType", Kind.CodeEnum, "", "") { EnumType = FakeEnums.StructureImplementationType });
                        _fakeJoinsData.Add(new Definition("PDRContentWidgetClassBase", "HelpSourceType", Kind.CodeEnum, "", "") { EnumType = FakeEnums.HelpConfigurationType });

                        _fakeJoinsData.Add("PLTOCollectionItem", "TypeReferenceId", Kind.Type, "BasicSchemaObjectType", "ID");
                        _fakeJoinsData.Add("PLTOCollectionItem", "ClassReferenceId", Kind.Class, "BasicSchemaObjectClass", "ID");
                        // This Attribute target names BasicSchemaObjectAttribute, while the
                        // compliance-rule Attribute entries above name BasicSchemaAttributeClass.
                        // GetTargetTableName returns SchemaObjectAttribute for both.
                        _fakeJoinsData.Add("PLTOCollectionItem", "AttributeReferenceId", Kind.Attribute, "BasicSchemaObjectAttribute", "ID");
                        _fakeJoinsData.Add("PLTOCollectionItem", "ObjectReferenceId", Kind.Object, "SPSCommonClassBase", "UsedInType");
                        _fakeJoinsData.Add("PLTOCollectionItem", "FragmentReferenceId", Kind.Fragment, "", "");

                        _fakeJoinsData.Add("PLTOItemKind", "ClassName", Kind.Class, "BasicSchemaObjectClass", "Name");

                        _fakeJoinsData.Add("PLTOSelectionDescriptor", "ClassName", Kind.Class, "BasicSchemaObjectClass", "Name");

                        _fakeJoinsData.Add("PLTOSelectionDescriptorInclusion", "ForwardClass", Kind.Class, "BasicSchemaObjectClass", "Name");

                        _fakeJoinsData.Add("PLCVImplicitRelation", "SourceClass", Kind.Class, "BasicSchemaObjectClass", "Name");
                        _fakeJoinsData.Add("PLCVImplicitRelation", "TargetClass", Kind.Class, "BasicSchemaObjectClass", "Name");
                        _fakeJoinsData.Add("PLCVImplicitRelation", "TypeDependencyClassName", Kind.Class, "BasicSchemaObjectClass", "Name");

                        _fakeJoinsData.Add("PLCVImplicitRelationAlternative", "TargetClass", Kind.Class, "BasicSchemaObjectClass", "Name");

                        // A LocalFile entry with null targets and the custom flag set. The
                        // PathTemplate's {0} placeholder is filled elsewhere, and MimeType states
                        // the content type of the file.
                        _fakeJoinsData.Add(new Definition("PLSLXamlComponentClassVersion", "Diagram", Kind.LocalFile, null, null, null, true) { LocalFile = new FileReference() { PathTemplate = @"%LOCALAPPDATA%\WFDesignerStorage\Images\{0}", MimeType = "image/png" } });
                    }
                    // This check runs whether the list came from the database or from the built-in
                    // fallback. It asks SQL Server whether a user table named SchemaScriptUpdates
                    // exists and returns 1 or 0 as a single value.
                    var res = DataLayerUtils.LoadSqlTable("SELECT CASE WHEN EXISTS(SELECT * FROM sys.objects WHERE object_id = OBJECT_ID(N'[SchemaScriptUpdates]') AND type in (N'U')) THEN 1 ELSE 0 END AS SchemaScriptUpdatesExists ");
                    // The entry is added only when the query succeeded and returned exactly the
                    // integer 1. A failed query or any other value leaves it out.
                    if ((res.Ok) && ((res.SingleResult is int) && ((int)res.SingleResult == 1)))
                            _fakeJoinsData.Add("SchemaScripts", "RowID", FakeJoins.Kind.Fragment, "SchemaScriptUpdates", "SchemaScriptsRowID", null, true);
                    // Appends a TypeID Type entry for each schema class of kind Root,
                    // InstantiableTypeInformation or AbstractTypeInformation. It does not check
                    // for existing entries, so an earlier explicit TypeID entry for the same class
                    // stays first and is the one Find returns.
                    foreach (var cls in SPSDataEngineSchemaReader.ObjectClasses.Where(a => a.ClassType.In(ClassType.Root, ClassType.InstantiableTypeInformation, ClassType.AbstractTypeInformation)))
                        _fakeJoinsData.Add(cls.Name, "TypeID", FakeJoins.Kind.Type, "BasicSchemaObjectType", "ID");

                    // Links every TypeDependency to its owning entry after all entries are in
                    // place. It runs last so that the appended TypeID entries can also serve as
                    // owners.
                    foreach (var def in _fakeJoinsData.Where(a => a.TypeDependency != null))
                    {
                        // Matched with OrdinalIgnoreCase on class and attribute. If no entry
                        // matches, Definition stays null. Example:
                        // SPSProcessQueueClassItem.RootObjectId resolves to the
                        // SPSProcessQueueClassItem.RootObjectCIId Type entry.
                        var owner = _fakeJoinsData.FirstOrDefault(a => string.Equals(a.Class, def.TypeDependency.ClassName, StringComparison.OrdinalIgnoreCase) && string.Equals(a.Attribute, def.TypeDependency.AttributeName, StringComparison.OrdinalIgnoreCase));
                        def.TypeDependency.Definition = owner;
                    }
                }
                return _fakeJoinsData;
            }
        }

        /// <summary>
        /// Returns a new sorted map from "Class.Attribute" to definition, built from the shared
        /// list on every read. Entries of kind None are left out.
        /// </summary>
        public static SortedList<string, Definition> Joins
        {
            get
            {
                _joins = new SortedList<string, Definition>();
                // When two entries share a key, the later one in list order overwrites the
                // earlier. Find does the opposite and returns the first. Keys use the default
                // string comparer, so keys that differ only in case stay separate.
                foreach (var itm in _fakeJoinsList)
                    if (itm.TargetKind != Kind.None)
                        _joins[$"{itm.Class}.{itm.Attribute}"] = itm;
                return _joins;
            }
        }

        /// <summary>
        /// Returns every definition, including those of kind None, as a new array sorted by class
        /// and then attribute, ignoring case. Sorting works on a copy, so the order of the shared
        /// list, which Find depends on, is not changed.
        /// </summary>
        public static Definition[] AllJoins
        {
            get
            {
                var res = new List<Definition>(_fakeJoinsList);
                res.Sort(new DefinitionComparer());
                return res.ToArray();

            }
        }

        /// <summary>
        /// Reads the implicit relation rows and their alternatives from the database. It returns
        /// them sorted by "Class.Attribute", ignoring case. The result is a failure when the
        /// PLCVImplicitRelation class is missing or anything throws, and _fakeJoinsList then falls
        /// back to its built-in entries.
        /// </summary>
        public static GenericResult<Definition[]> LoadEntries()
        {
            var data = new SortedList<Guid, Definition>();
            if (!SPSDataEngineSchemaReader.ClassExists("PLCVImplicitRelation"))
                return new GenericResult<Definition[]>(false, null, "Data-definition PLCVImplicitRelation does not exist.");
            try
            {
                var ds = new DataSet();
                // One batch with two statements fills two tables: Tables[0] holds the relations
                // and Tables[1] the alternatives. The 30 is passed as FillDataSet's third
                // argument.
                DataLayerUtils.FillDataSet(ds, "SELECT * FROM PLCVImplicitRelation;SELECT * FROM PLCVImplicitRelationAlternative;", 30);
                foreach (DataRow row in ds.Tables[0].Rows)
                {
                    var def = new Definition(row);
                    // Keyed by ID, so a second row with the same ID replaces the first rather than
                    // adding a duplicate.
                    data[def.ID] = def;
                }
                foreach (DataRow row in ds.Tables[1].Rows)
                {
                    Guid defid = row.GetGuid("UsedInTypePLCVImplicitRelationType");
                    // Each alternative row is attached to its parent through
                    // UsedInTypePLCVImplicitRelationType. If that ID is not among the loaded
                    // relations, the SortedList indexer throws KeyNotFoundException. The catch
                    // below then turns the whole load into a failed result.
                    var def = data[defid];
                    var alt = new Alternative()
                    {
                        ID = row.GetGuid("ID"),
                        DisplayExpression = row.GetString("DisplayExpression"),
                        ReverseName = row.GetString("ReverseName"),
                        TargetAttribute = row.GetString("TargetAttribute"),
                        TargetClass = row.GetString("TargetClass"),

                    };
                    // The array is rebuilt with the new alternative appended, so alternatives keep
                    // the order in which their rows were read.
                    var al = new List<Alternative>();
                    if (def.Alternatives != null)
                        al.AddRange(def.Alternatives);
                    al.Add(alt);
                    def.Alternatives = al.ToArray();
                }
                _customTableLoaded = true;
                // The sort key is the combined "Class.Attribute" text compared with
                // OrdinalIgnoreCase. This differs slightly from DefinitionComparer, which compares
                // class and attribute separately.
                var defs = data.Values.Sorted((a, b) => string.Compare($"{a.Class}.{a.Attribute}", $"{b.Class}.{b.Attribute}", StringComparison.OrdinalIgnoreCase)).ToArray();
                #region Known data enumerations
                // Attaches each known FakeEnums definition to the loaded row with the same class
                // and attribute, ignoring case. It is attached only when that row's kind is
                // CodeEnum, and other rows are left as they are.
                foreach (var knownDefinition in FakeEnums.KnownDefinitions)
                {
                    var def = defs.FirstOrDefault(a => string.Equals(a.Class, knownDefinition.Class, StringComparison.OrdinalIgnoreCase) && string.Equals(a.Attribute, knownDefinition.Attribute, StringComparison.OrdinalIgnoreCase));
                    if ((def != null) && (def.TargetKind == Kind.CodeEnum))
                        def.EnumType = knownDefinition;
                }
                #endregion

                return new GenericResult<Definition[]>(defs);
            }
            catch (Exception ex)
            {
                // Any exception during the read or build ends here and becomes a failed result
                // carrying the exception, so nothing is thrown to the caller.
                return new GenericResult<Definition[]>(ex, "Implicit relations could nt be loaded.");
            }
        }

        /// <summary>
        /// Holds the compound reference settings of a relation row: a result format, an ASQL
        /// format, a subquery flag and the argument list.
        /// </summary>
        public class CompoundReference
        {
            public string ResultFormat;
            public string AsqlFormat;
            public bool RequiresSubquery;
            public string[] Args;
            public CompoundReference()
            {
            }

            public CompoundReference(string resultformat, string asqlformat, bool requiresSubquery, params string[] args)
            {
                ResultFormat = resultformat;
                AsqlFormat = asqlformat;
                RequiresSubquery = requiresSubquery;
                Args = args;
            }

            /// <summary>
            /// Splits the argument text on commas and semicolons. The pieces are not trimmed, so
            /// "A, B" gives "A" and " B", while the DataRow constructor trims each piece.
            /// </summary>
            public static CompoundReference SplitArgs(string resultformat, string asqlformat, bool requiresSubquery, string args) =>
                new CompoundReference(resultformat, asqlformat, requiresSubquery, args.Split(',', ';'));

        }

        /// <summary>
        /// One alternative target of a definition. Its ID defaults to a new Guid and is overwritten
        /// when the alternative is read from a row.
        /// </summary>
        public class Alternative
        {
            public Guid ID = Guid.NewGuid();
            public string TargetClass;
            public string TargetAttribute;
            public string ReverseName;
            public string DisplayExpression;

            /// <summary>
            /// Prints the target as "TargetClass.TargetAttribute", the same form Target uses for
            /// Fragment entries.
            /// </summary>
            public override string ToString() => $"{TargetClass}.{TargetAttribute}";
        }

        /// <summary>
        /// Location and content type of a file that a LocalFile definition refers to.
        /// </summary>
        public class FileReference
        {
            public string PathTemplate;
            public string MimeType;
        }

        /// <summary>
        /// One mapping from a source class and attribute to a target. It is made either from
        /// constructor arguments for built-in entries or from a PLCVImplicitRelation row.
        /// </summary>
        public class Definition
        {
            /// <summary>
            /// Built-in entries get a fresh Guid on each build. Entries read from the database take
            /// the ID stored in their row.
            /// </summary>
            public Guid ID = Guid.NewGuid();
            public DateTime? IntroductionDate;

            public string Class;
            public string Attribute;
            /// <summary>
            /// Combined "Class.Attribute" text, used as the key in DefinitionList.
            /// </summary>
            public string Key => $"{Class}.{Attribute}";
            public Kind TargetKind;
            public string TargetClass;
            public string TargetAttribute;
            public string ReverseName;
            public bool BaselessJoin = false;
            /// <summary>
            /// For rows read from the database, this is the inverse of the System column.
            /// </summary>
            public bool Custom;
            public bool Obsolete;
            public string DisplayExpression;
            public CompoundReference CompoundRef;
            public Alternative[] Alternatives;
            public Dependency TypeDependency;
            public FileReference LocalFile;
            public FakeEnums.Definition EnumType;
            public bool EnumAllowNull;

            internal Definition() { }
            /// <summary>
            /// Used for the built-in entries, most of them through Definition.List.Add. The reverse
            /// name defaults to null, and the custom flag defaults to false.
            /// </summary>
            public Definition(string cls, string attribute, Kind targetType, string targetClass, string targetAttribute, string reverseName = null, bool custom = false)
            {
                Class = cls;
                Attribute = attribute;
                TargetKind = targetType;
                TargetClass = targetClass;
                TargetAttribute = targetAttribute;
                ReverseName = reverseName;
                Custom = custom;
            }

            /// <summary>
            /// Builds a definition from one PLCVImplicitRelation row by reading each column by
            /// name.
            /// </summary>
            public Definition(DataRow row)
            {
                ID = row.GetGuid("ID");
                IntroductionDate = row.GetNDateTime("IntroductionDate");
                // The stored integer is cast straight to Kind, so the numbers in the Kind enum
                // must match the stored values. A row without a value reads as 0, which is None,
                // and Find then ignores it.
                TargetKind = (Kind)row.GetInteger("Kind", 0);
                Custom = !row.GetBool("System");
                Obsolete = row.GetBool("Obsolete");
                DisplayExpression = row.GetString("DisplayExpression");
                ReverseName = row.GetString("ReverseName");
                Class = row.GetString("SourceClass");
                Attribute = row.GetString("SourceAttribute");
                TargetClass = row.GetString("TargetClass");
                TargetAttribute = row.GetString("TargetAttribute");
                var requiresSubquery = row.GetBool("CompoundRequiresSubquery");
                var args = row.GetString("CompoundArguments");
                var asqlFormat = row.GetString("CompoundAsqlFormat");
                var resultFormat = row.GetString("CompoundResultFormat");
                // A CompoundReference is made when any of the three text columns is non-blank.
                // Arguments are split on commas and semicolons and trimmed, so "A, B;C" gives "A",
                // "B" and "C". Null arguments give an empty array.
                if ((!string.IsNullOrWhiteSpace(resultFormat) || !string.IsNullOrWhiteSpace(asqlFormat) || !string.IsNullOrWhiteSpace(args)))
                    CompoundRef = new CompoundReference(resultFormat, asqlFormat, requiresSubquery, args?.Split(',', ';').Select(s => s.Trim()).ToArray() ?? new string[0]);
                // A dependency is set only when both the class name and the attribute name columns
                // are filled. The owning definition is linked later by _fakeJoinsList.
                if ((row.IsStringFilled("TypeDependencyClassName", out string tclass) && (row.IsStringFilled("TypeDependencyAttributeName", out string tattr))))
                    TypeDependency = new Dependency(tclass, tattr);
            }

            /// <summary>
            /// Returns a new list with the primary target first, built as a fresh Alternative from
            /// TargetClass, TargetAttribute and ReverseName, followed by any extra Alternatives.
            /// The primary entry gets a new ID on every read.
            /// </summary>
            public List<Alternative> AllAlternatives
            {
                get
                {
                    var al = new List<Alternative>() { new Alternative() { TargetClass = TargetClass, TargetAttribute = TargetAttribute, ReverseName = ReverseName } };
                    al.AddRange(Alternatives ?? new Alternative[0]);
                    return al;
                }
            }

            /// <summary>
            /// Produces text of the form "Class.Attribute --&gt; [kind description] target". Kinds
            /// with a Description attribute show that text, for example "Workflow Instance".
            /// </summary>
            public override string ToString() => $"{Class}.{Attribute} --> [{TargetKind.ToString(EnumStringChoice.Description)}] {Strings.EmptyJoin(TargetClass, ".")}{TargetAttribute}";

            /// <summary>
            /// Definition list type used for the shared cache. It allows duplicate keys and keeps
            /// insertion order, which Find's first-match rule depends on.
            /// </summary>
            public class List : List<Definition>
            {
                public List()
                {
                }

                public List(IEnumerable<Definition> collection) : base(collection)
                {
                }

                public void Add(string cls, string attribute, Kind targetType, string targetClass, string targetAttribute, string reverseName = null, bool custom = false) =>
                    Add(new Definition(cls, attribute, targetType, targetClass, targetAttribute, reverseName, custom));

            }

            /// <summary>
            /// Treats a null, empty or whitespace target class as missing, so GetTargetTableName
            /// can fall back or return null.
            /// </summary>
            private string TargetClassOrNull() => string.IsNullOrWhiteSpace(TargetClass) ? null : TargetClass;

            /// <summary>
            /// Picks the table a target resolves to. Object targets default to SPSCommonClassBase
            /// when no class is given. Fragment and Pickup use their own class or null. Type, Class
            /// and Attribute map to fixed schema tables whatever TargetClass holds. Every other
            /// kind gives null.
            /// </summary>
            public string GetTargetTableName()
            {
                return this.TargetKind switch
                {
                    Kind.Object => TargetClassOrNull() ?? "SPSCommonClassBase",
                    Kind.Fragment or Kind.Pickup => TargetClassOrNull(),
                    Kind.Type => "SchemaObjectType",
                    Kind.Class => "SchemaObjectClass",
                    Kind.Attribute => "SchemaObjectAttribute",
                    _ => null,
                };
            }
        }

        /// <summary>
        /// Names the class and attribute whose entry describes the type of the object this
        /// definition refers to.
        /// </summary>
        public class Dependency
        {
            /// <summary>
            /// Set by the last step of building _fakeJoinsList. It stays null when no entry matches
            /// ClassName and AttributeName.
            /// </summary>
            public Definition Definition;

            public string ClassName;

            public string AttributeName;

            public Dependency(string className, string attributeName)
            {
                ClassName = className;
                AttributeName = attributeName;
            }

            public override string ToString() => $"{ClassName}.{AttributeName}";
        }

        /// <summary>
        /// A keyed definition collection that compares keys with OrdinalIgnoreCase.
        /// </summary>
        public class DefinitionList : SortedList<string, Definition>
        {
            public DefinitionList() : base(StringComparer.OrdinalIgnoreCase)
            {

            }

            /// <summary>
            /// Uses the indexer rather than the base Add, so a definition whose Key matches an
            /// existing one in any case replaces it instead of throwing.
            /// </summary>
            public void Add(Definition definition)
            {
                this[definition.Key] = definition;
            }
        }

        /// <summary>
        /// Orders definitions by class and then attribute, both with OrdinalIgnoreCase. AllJoins
        /// uses it.
        /// </summary>
        private class DefinitionComparer : IComparer<Definition>
        {
            public int Compare(Definition x, Definition y)
            {
                var v = string.Compare(x.Class, y.Class, StringComparison.OrdinalIgnoreCase);
                if (v == 0)
                    v = string.Compare(x.Attribute, y.Attribute, StringComparison.OrdinalIgnoreCase);
                return v;
            }
        }
        /// <summary>
        /// Values that have a Description attribute show that text when described, and the others
        /// use their member name.
        /// </summary>
        [DefaultValue(GridAttributeType.String)]
        public enum GridAttributeType
        {
            String = 0,
            [Description("GUID")]
            Guid = 1,
            [Description("Integer")]
            Int = 2,
            [Description("Date-Time")]
            Date = 3,
            [Description("Long-Integer")]
            Long = 4,
            Float = 5,
            [Description("Boolean")]
            Bool = 9,
            Decimal = 10
        }

        /// <summary>
        /// Category values used by the CodeEnum entry on SPSCommonClassBase.Category in the
        /// built-in list.
        /// </summary>
        [DefaultValue(CommonClassCategory.Custom)]
        public enum CommonClassCategory
        {
            System = 1,
            Customizable = 2,
            Custom = 3
        }

        /// <summary>
        /// Target kinds of a definition. The numbers are stored in the Kind column of relation rows
        /// and cast back when read, so existing values must keep their numbers. None marks entries
        /// that Find and Joins skip.
        /// </summary>
        public enum Kind
        {
            None = 0,
            Fragment = 1,
            Pickup = 2,
            Object = 3,
            Attribute = 4,
            Class = 5,
            Type = 6,
            [Description("Classes List")]
            ClassesList = 8,
            [Description("Types List")]
            TypesList = 9,
            [Description("Workflow Instance")]
            WorkflowInstance = 10,
            Transaction = 11,
            [Description("Pickup List")]
            PickupList = 12,
            [Description("Code Enumeration")]
            CodeEnum = 19,
            [Description("Local File")]
            LocalFile = 20,
            [Description("Not a Reference")]
            NoReference = 99,
            Special = 199
        }
    }
}
