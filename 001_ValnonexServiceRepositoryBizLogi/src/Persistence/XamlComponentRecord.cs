/*
 * Gives a XAML component record typed access to its base table columns and to its versions,
 * version resources and version steps, which live as rows in multi-fragment tables of the same
 * record. Versions are found by row index or by fragment id and wrapped in
 * XamlComponentVersionRecord, with ComponentId filled in from this record's id because that value
 * is not read from the row. The current and released versions are referenced by ids in the base
 * table, and new resources and steps default to the current version.
 */
using System;
using System.Collections.Generic;
using Valnonex.Hosting.Contracts;
using Valnonex.ServiceRepository.Contracts.DataContracts;
using Valnonex.ServiceRepository.Contracts.Queryable;

namespace Valnonex.ServiceRepository.BizLogic.Persistence
{
    public class XamlComponentRecord : ComponentRecord
    {

        private XamlComponentVersionManager VersionManager { get; set; }
        
        public XamlComponentRecord()
        {
            // Resolved from the service locator at construction, so the container must be able to
            // supply a XamlComponentVersionManager before any record is created.
            VersionManager = Valnonex.Hosting.Contracts.DependencyResolver.ServiceLocator.Current.GetInstance<XamlComponentVersionManager>();
        }
        public static readonly string PLSLXamlComponentClassBase = "PLSLXamlComponentClassBase";

        public virtual Guid CurrentVersionId
        {
            get
            {
                Guid value;
                // TryGetValue leaves Guid.Empty when the column is null or not a Guid, and
                // CurrentVersion treats Guid.Empty as having no current version.
                Adapter.TryGetValue(PLSLXamlComponentClassBase, "CurrentVersion", out value);
                return value;
            }
            set { Adapter.SetValue(PLSLXamlComponentClassBase, "CurrentVersion", value); }
        }

        /// <summary>
        /// Counts the rows of the version table; GetVersion(int) accepts indexes 0 to VersionCount
        /// - 1.
        /// </summary>
        public virtual int VersionCount => Adapter.GetMultiFragmentsCount(XamlComponentVersionRecord.PLSLXamlComponentClassVersion);
        
        public XamlComponentVersionRecord CurrentVersion
        {
            get { return CurrentVersionId != Guid.Empty ? GetVersion(CurrentVersionId) : null; }
        }


        public virtual XamlComponentVersionRecord CreateVersion()
        {
            // The version is added as a new row of the version table, and the version manager is
            // notified only after ComponentId has been set, with false as its second argument.
            var versionRecord = new XamlComponentVersionRecord(Adapter.CreateMultiFragmentAdapter(XamlComponentVersionRecord.PLSLXamlComponentClassVersion))
            {
                ComponentId = Id
            };
            VersionManager.OnCreateVersion(versionRecord, false);
            return versionRecord;
        }

        public virtual XamlComponentVersionResourceRecord CreateVersionResource(XamlComponentVersionRecord componentVer = null)
        {
            // Without an explicit version the resource is attached to CurrentVersionId, which is
            // Guid.Empty when no current version is set.
            var versionResourceRecord = new XamlComponentVersionResourceRecord(Adapter.CreateMultiFragmentAdapter(XamlComponentVersionResourceRecord.PLSLXamlComponentClassVersionResource))
            {
                ComponentId = Id,
                VersionId = componentVer != null ? componentVer.Id : CurrentVersionId
            };
            return versionResourceRecord;
        }

        public virtual XamlComponentVersionStepRecord CreateVersionStep(XamlComponentVersionRecord componentVer = null)
        {
            var versionStepRecord = new XamlComponentVersionStepRecord(Adapter.CreateMultiFragmentAdapter(XamlComponentVersionStepRecord.PLSLXamlComponentClassStep))
            {
                ComponentId = Id,
                VersionId = componentVer != null ? componentVer.Id : CurrentVersionId
            };
            return versionStepRecord;
        }

        /// <summary>
        /// Returns null when the adapter finds no version at that index; ComponentId is set here
        /// because the version row does not supply it.
        /// </summary>
        public virtual XamlComponentVersionRecord GetVersion(int index)
        {
            var version = Adapter.GetMultiFragmentAdapter(XamlComponentVersionRecord.PLSLXamlComponentClassVersion, index);
            return version == null ? null : new XamlComponentVersionRecord(version) { ComponentId = Id };
        }

        public virtual XamlComponentVersionRecord GetVersion(Guid id)
        {
            var version = Adapter.GetMultiFragmentAdapter(XamlComponentVersionRecord.PLSLXamlComponentClassVersion, id);
            return version == null ? null : new XamlComponentVersionRecord(version) { ComponentId = Id };
        }

        public virtual Guid ReleasedVersionId
        {
            get
            {
                Guid value;
                Adapter.TryGetValue(PLSLXamlComponentClassBase, "ReleasedVersion", out value);
                return value;
            }
            set { Adapter.SetValue(PLSLXamlComponentClassBase, "ReleasedVersion", value); }
        }

        public virtual int UseWorkflowWorker
        {
            get {
                int value;
                // A null or non-int column reads as 0.
                Adapter.TryGetValue(PLSLXamlComponentClassBase, "UseWorkflowWorker", out value);
                return value;
            }
            set => Adapter.SetValue(PLSLXamlComponentClassBase, "UseWorkflowWorker", value);
        }

        public XamlComponentVersionRecord ReleasedVersion
        {
            get { return ReleasedVersionId != Guid.Empty ? GetVersion(ReleasedVersionId) : null; }
        }

        /// <summary>
        /// Ids of the components this version depends on, taken from the DependsOnComponents
        /// relation of its version row.
        /// </summary>
        public virtual Guid[] GetVersionDependencies(XamlComponentVersionRecord version)
        {
            return Adapter.GetRelationsMultiFragmentN2M(XamlComponentVersionRecord.PLSLXamlComponentClassVersion, "DependsOnComponents", version.Id);
        }

        public virtual void SetVersionDependencies(XamlComponentVersionRecord version, Guid[] dependencies)
        {
            // Only adds relations: ids already related stay, so passing a shorter list removes
            // none and an empty array changes nothing.
            foreach (var dependency in dependencies)
            {
                Adapter.AddRelationMultiFragmentN2M(XamlComponentVersionRecord.PLSLXamlComponentClassVersion, "DependsOnComponents", version.Id, dependency);
            }

        }

        public virtual int IntegrationContext
        {
            get { return Adapter.GetValue<int>(PLSLXamlComponentClassBase, "IntegrationContext"); }
            set
            {
                // Zero is stored as a null column, so 0 and an unset value are not told apart in
                // storage.
                if (value != default(int))
                {
                    Adapter.SetValue(PLSLXamlComponentClassBase, "IntegrationContext", value);
                }
                else
                {
                    Adapter.SetNullValue(PLSLXamlComponentClassBase, "IntegrationContext");
                }
            }
        }

        public static readonly string PLSLWorkflowComponentClassCommon = "PLSLWorkflowComponentClassCommon";

        public virtual Guid WorkflowConfiguration
        {
            get { return Adapter.GetValue<Guid>(PLSLWorkflowComponentClassCommon, "WorkflowConfiguration"); }
            set
            {
                // Guid.Empty is stored as a null column rather than as a value.
                if (value == Guid.Empty)
                {
                    Adapter.SetNullValue(PLSLWorkflowComponentClassCommon, "WorkflowConfiguration");
                }
                else
                {
                    Adapter.SetValue(PLSLWorkflowComponentClassCommon, "WorkflowConfiguration", value);
                }
            }
        }

        public void UpdateVersionLocalization(LocalizedResource<StringResource, StringResourceLocalization> localizedResource, XamlComponentVersionResourceRecord versionResourceRecord)
        {
            // Makes one call per localization, writing each onto the resource table row with the
            // version resource's Id.
            foreach (var localization in localizedResource.ResourceLocalizations)
            {
                Adapter.SetFragmentLocalizations(XamlComponentVersionResourceRecord.PLSLXamlComponentClassVersionResource, versionResourceRecord.Id, localization);
            }
        }

        public void UpdateStepLocalization(LocalizedResource<WorkflowVisualStepInfo, WorkflowVisualStepLocalization> localizedResource, XamlComponentVersionStepRecord versionResourceRecord)
        {
            foreach (var localization in localizedResource.ResourceLocalizations)
            {
                Adapter.SetFragmentLocalizations(XamlComponentVersionStepRecord.PLSLXamlComponentClassStep, versionResourceRecord.Id, localization);
            }
        }

        /// <summary>
        /// Returns one VisualGroup id per version in row order, so the list has as many entries as
        /// there are versions and is not deduplicated.
        /// </summary>
        public List<Guid> GetVisualizationStepIds()
        {
            var versionCount = Adapter.GetMultiFragmentsCount(XamlComponentVersionRecord.PLSLXamlComponentClassVersion);
            var steps = new List<Guid>();
            for (var i = 0; i < versionCount; i++)
            {
                var version = Adapter.GetMultiFragmentAdapter(XamlComponentVersionRecord.PLSLXamlComponentClassVersion, i);
                steps.Add(version.GetValue<Guid>("VisualGroup"));
            }
            return steps;
        }
    }
}
