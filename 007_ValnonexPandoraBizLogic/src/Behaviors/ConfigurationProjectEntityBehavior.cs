/*
 * Adds configuration-project rules to the generic entity pipeline. When a project is read for a
 * tile or tile-card dialog, AfterGetting adds data to the loaded tables: an active-project flag in
 * tile view, plus a display name, a type name and a readable description for each change row. The
 * object display strings for those rows are fetched in one batched call. Before a save, OnSaving
 * stamps timestamps, normalizes the change items, compacts them through the repository, and then
 * validates the changes and files, throwing PandoraException to stop the save. OnAdding also
 * records the creation date and the current user as owner.
 */
using System;
using System.Data;
using System.Linq;
using System.Text;
using Valnonex.Common;
using Valnonex.Common.Extensions;
using Valnonex.Common.Json;
using Valnonex.Contracts.Common;
using Valnonex.Hosting.Contracts;
using Valnonex.Pandora.Contracts;
using Valnonex.Pandora.Contracts.ConfigurationProject;
using Valnonex.Pandora.Contracts.Dialog;
using Valnonex.Pandora.Contracts.Generic;
using Valnonex.Pandora.Persistence.Contracts.ConfigurationProject;
using Valnonex.Pandora.Persistence.Contracts.ConfigurationProject.Entities;
using Valnonex.Persistence;
using Valnonex.Persistence.Contracts;
using talnerex.SPS.DataLayer;
using DataReader = talnerex.SPS.DataLayer.DataReader;

namespace Valnonex.Pandora.BizLogic.Behaviors
{
    using ConfigurationProject.Validation;
    using BizLogic.ConfigurationProject;
    using Valnonex.Resources;

    public class ConfigurationProjectEntityBehavior : GenericEntityBehavior<ConfigurationProjectRecord>
    {
        private readonly IConfigurationProjectValidation _projectValidation;
        private readonly IObjectService _objectService;
        /// <summary>
        /// Resolved on the first Value access, which happens in ValidateProjectFiles, so the
        /// generator is only requested once file validation runs.
        /// </summary>
        private readonly Lazy<IFilePackageGenerator> _filePackageGenerator;

        /// <summary>
        /// Kept so that the user profile, change fabric and repository are resolved on each call
        /// rather than at construction.
        /// </summary>
        private IDependencyResolver DependencyResolver { get; }

        public ConfigurationProjectEntityBehavior(IDependencyResolver dependencyResolver)
        {
            DependencyResolver = dependencyResolver.NullArgument(nameof(dependencyResolver));
            _projectValidation = DependencyResolver.Get<IConfigurationProjectValidation>();
            _objectService = DependencyResolver.Get<IObjectService>();
            _filePackageGenerator = new Lazy<IFilePackageGenerator>(() => DependencyResolver.Get<IFilePackageGenerator>());
        }

        public override void AfterGetting(MinimalEntity minimalEntity, BehaviorActionContext context)
        {
            // The enrichment, and the base call at its end, happen only for dialog contexts with a
            // non-null inner Context that show a tile card view or a tile view; every other read
            // returns without changes.
            if (context is DialogActionContext dac && dac.Context != null &&
                (dac.WidgetType == ContentWidgetType.TileCardView || dac.WidgetType == ContentWidgetType.TileView))
            {
                if (dac.WidgetType == ContentWidgetType.TileView)
                {
                    // Only the first row is flagged. MyActiveProject becomes 1 when the user's
                    // ActiveConfigurationProject value is a Guid equal to that row's ID, and 0
                    // otherwise, including when the user has no active project.
                    var dataTable = minimalEntity.GeDataTable("PDRConfigurationProjectClassBase");
                    dataTable.Columns.Add("MyActiveProject", typeof(int));
                    var activeId = DataReader.ClassReader.GetValue("SPSUserClassBase", GetCurrentUser(), "ActiveConfigurationProject");
                    dataTable.Rows[0]["MyActiveProject"] = (activeId is Guid && (Guid)activeId == (Guid)dataTable.Rows[0]["ID"]) ? 1 : 0;
                }

                // Indexed by Operation minus one, so Operation 1 picks the Updated format, 2 picks
                // Added and 3 picks Deleted; each format receives the item's Data as its only
                // argument.
                var changeTypes = new[]
                {
                    GetString("ItemDescription.Updated"),
                    GetString("ItemDescription.Added"),
                    GetString("ItemDescription.Deleted"),
                };

                var changeTable = minimalEntity.GeDataTable("PDRConfigurationProjectClassChange");
                changeTable.Columns.Add("DisplayName", typeof(string));
                changeTable.Columns.Add("Description", typeof(string));
                changeTable.Columns.Add("TypeDisplayName", typeof(string));

                // One pass turns each change row into a typed view. An unparsable ArtifactType
                // becomes -1 and missing names become empty strings, which makes the row count as
                // a non-object change.
                var items = changeTable.Rows.Cast<DataRow>().Select(dataRow =>
                {
                    var artifactType = ConvertHelper.ParseInt(dataRow["ArtifactType"], -1);
                    var schemaName = ConvertHelper.ParseString(dataRow["SchemaName"], string.Empty);
                    var objectName = ConvertHelper.ParseString(dataRow["ObjectName"], string.Empty);
                    var objectId = ConvertHelper.ParseGuid(dataRow["ObjectID"], Guid.Empty);

                    // Only layout, object and workflow changes that have a schema name go to the
                    // object service, because the schema name is sent as the entity type.
                    var isObjectDataChange = (artifactType == (int)ConfigurationProjectChangeArtifactType.Layout ||
                                              artifactType == (int)ConfigurationProjectChangeArtifactType.Object ||
                                              artifactType == (int)ConfigurationProjectChangeArtifactType.Workflow)
                                             && !string.IsNullOrWhiteSpace(schemaName);

                    return new
                    {
                        ObjectId = objectId,
                        SchemaName = schemaName,
                        ObjectName = objectName,
                        Row = dataRow,
                        IsObjectDataChange = isObjectDataChange
                    };
                }).ToArray();

                // One batched request covers all object changes, and the result is keyed by object
                // id.
                var objectDisplayStrings = _objectService.GetObjectsDisplayStrings(items
                    .Where(change => change.IsObjectDataChange)
                    .Select(change => new ObjectDescriptor {ObjectId = change.ObjectId, EntityType = change.SchemaName})
                    .ToArray());

                foreach (var change in items)
                {
                    var dataRow = change.Row;
                    var objectId = change.ObjectId;
                    // The display name falls back from the service's display string to ObjectName
                    // and then to SchemaName; for example, a row with no service entry and an
                    // empty ObjectName shows its SchemaName.
                    dataRow["DisplayName"] = objectDisplayStrings.ContainsKey(objectId)
                        ? objectDisplayStrings[objectId]
                        : (string.IsNullOrWhiteSpace(change.ObjectName) ? change.SchemaName : change.ObjectName); 

                    if (change.IsObjectDataChange)
                    {
                        dataRow["TypeDisplayName"] = SPSDataEngineSchemaReader.TypeGetCultureInfo(change.SchemaName);
                    }

                    // A full export replaces the per-item text. Otherwise a string Descriptor is
                    // parsed as a JSON array of change items, and a DBNull descriptor leaves
                    // Description unset.
                    bool fullExport = dataRow.GetField("FullExport", false);
                    if (fullExport)
                    {
                        dataRow["Description"] = GetString("UpdateChanges.FullExport");
                    }
                    else if (dataRow["Descriptor"] is string)
                    {
                        var descriptorItems = dataRow["Descriptor"].ToString().FromJson<ConfigurationProjectChangeItem[]>();
                        var builder = new StringBuilder();
                        foreach (var item in descriptorItems)
                        {
                            // Each item is followed by "; ", so two items give "A; B; " with a
                            // trailing separator. An Operation outside 1 to 3 makes the index
                            // throw.
                            builder.AppendFormat(changeTypes[item.Operation - 1], item.Data);
                            builder.Append("; ");
                        }

                        dataRow["Description"] = builder.ToString();
                    }
                }

                base.AfterGetting(minimalEntity, context);
            }
        }

        public override void OnAdding(ConfigurationProjectRecord dbRecord, BehaviorActionContext context)
        {
            // The UTC creation time and the current user as owner are set before the base add
            // logic runs.
            dbRecord.ConfigurationProjectBase.CreatedDate = DateTime.UtcNow;
            dbRecord.ConfigurationProjectBase.Owner = GetCurrentUser();
            base.OnAdding(dbRecord, context);
        }

        private Guid GetCurrentUser()
        {
            return DependencyResolver.Get<IPandoraUserProfile>().UserId;
        }

        public override void OnSaving(ConfigurationProjectRecord dbRecord, BehaviorActionContext context)
        {
            // ExternalReferenceResolution is cleared on every save.
            dbRecord.ConfigurationProjectBase.LastUpdateDate = DateTime.UtcNow;
            dbRecord.ConfigurationProjectBase.ExternalReferenceResolution = string.Empty;
            Guid userId = GetCurrentUser();
            // The order matters. Defaults are filled first so the change fabric sees normalized
            // items, and compaction with the repository sync runs next. Validation then reads
            // projectRecord.Items after that sync, and any failure throws before base.OnSaving.
            SetDefaultProjectData(dbRecord, userId);
            this.CompactProjectChanges(dbRecord, userId);
            this.ValidateProjectChanges(dbRecord);
            this.ValidateProjectFiles(dbRecord);
            base.OnSaving(dbRecord, context);
        }

        /// <summary>
        /// Deleted items are skipped. For the rest, a missing author or date gets the current user
        /// or UTC now, FullExport survives only on updates, and AlwaysFullImport survives only on
        /// creates.
        /// </summary>
        private static void SetDefaultProjectData(ConfigurationProjectRecord projectRecord, Guid userId)
        {
            foreach (var item in projectRecord.Items.Where(it => !it.IsDeleted))
            {
                if (item.ChangedBy == Guid.Empty)
                {
                    item.ChangedBy = userId;
                }

                if (item.Date == DateTime.MinValue)
                {
                    item.Date = DateTime.UtcNow;
                }

                if (item.FullExport && item.Operation != (int)ConfigurationProjectChangeOperation.Update)
                {
                    item.FullExport = false;
                }

                if (item.AlwaysFullImport && item.Operation != (int)ConfigurationProjectChangeOperation.Create)
                {
                    item.AlwaysFullImport = false;
                }

                // Descriptor is kept only for non-full-export updates of non-object artifacts and
                // for creates or updates of objects; for example, an object delete or a workflow
                // create loses it.
                if (item.FullExport || (item.ArtifactType != (int)ConfigurationProjectChangeArtifactType.Object && item.Operation != (int)ConfigurationProjectChangeOperation.Update) ||
                    (item.ArtifactType == (int)ConfigurationProjectChangeArtifactType.Object && item.Operation != (int)ConfigurationProjectChangeOperation.Create && item.Operation != (int)ConfigurationProjectChangeOperation.Update))
                {
                    item.Descriptor = null;
                }

                PrefillAudienceData(item);
            }
        }

        /// <summary>
        /// Runs only for layout updates that still carry a descriptor. An audience entry with blank
        /// Data gets the localized "Audience" text from the validation resources, and the
        /// descriptor is written back as JSON even when nothing was filled.
        /// </summary>
        private static void PrefillAudienceData(ConfigurationProjectChangeFragment item)
        {
            // prefilling data for audience change
            if (item.ArtifactType == (int)ConfigurationProjectChangeArtifactType.Layout &&
                item.Operation == (int)ConfigurationProjectChangeOperation.Update && item.Descriptor != null)
            {
                var audienceItems = item.Descriptor.FromJson<ConfigurationProjectChangeItem[]>();
                foreach (var audienceItem in audienceItems)
                {
                    if (audienceItem.Type == (int)ConfigurationProjectChangeAffectedArtifactType.Audience &&
                        string.IsNullOrWhiteSpace(audienceItem.Data))
                    {
                        audienceItem.Data = GRM.GetString(typeof(ConfigurationProjectValidation), "Audience");
                    }
                }

                item.Descriptor = audienceItems.ToJson();
            }
        }

        private void CompactProjectChanges(ConfigurationProjectRecord projectRecord, Guid userId)
        {
            // Items for which the fabric returns null are dropped; when none remain, neither the
            // compactor nor the repository sync is called.
            var changeFabric = DependencyResolver.Get<IConfigurationProjectChangeFabric>();
            var changes = projectRecord.Items.Where(it => !it.IsDeleted)
                .Select(item => changeFabric.CreateChange(item))
                .Where(configurationChange => configurationChange != null)
                .ToList();
            if (changes.Count > 0)
            {
                var changeCompactor = new ChangeCompactor();
                changeCompactor.CompactChanges(changes);
                var projectRepo = DependencyResolver.Get<IConfigurationProjectRepository>();
                // The compacted list, the record and the user go to the repository sync; nothing
                // else from the compactor is used here.
                projectRepo.SyncProjectChangesWithProjectRecord(changes, projectRecord, userId);
            }
        }

        private void ValidateProjectChanges(ConfigurationProjectRecord projectRecord)
        {
            // Every non-deleted item is validated as a ConfigurationProjectChange. A project with
            // no items skips validation, and an invalid result aborts the save with the
            // validator's error message.
            var changes = projectRecord.Items.Where((it) => !it.IsDeleted)
                .Select(item => new ConfigurationProjectChange(item))
                .ToList();

            if (changes.Count > 0)
            {
                var validationResult = this._projectValidation.ValidateChanges(changes.ToArray());
                if (!validationResult.IsValid)
                {
                    throw new PandoraException(validationResult.ErrorMessage);
                }
            }
        }

        private void ValidateProjectFiles(ConfigurationProjectRecord projectRecord)
        {
            // The folder map is fetched once per save and indexed by each file's FileFolder.
            var folders = _filePackageGenerator.Value.GetFileFolders();
            foreach (var projectItem in projectRecord.Files.Where(f => !f.IsDeleted))
            {
                // Paths that fail the validity check reject the whole save. A
                // FileFolder key that is missing from the folders map throws.
                if (!this._filePackageGenerator.Value.IsConfigProjectFilePathValid(folders[projectItem.FileFolder], projectItem.FilePath, out var errorMsg, out var filePath, true))
                {
                    throw new PandoraException(errorMsg);
                }

                // IsConfigProjectFilePathValid returns the resolved path through filePath, and
                // that path must match at least one file. Otherwise the save fails with the
                // NoFiles resource key and the path as its argument.
                var foundFiles = this._filePackageGenerator.Value.GetFilesByMask(filePath);
                if (!foundFiles.Any())
                {
                    errorMsg = $"There are no files for ''{filePath}'' path.";
                    throw new PandoraException(true, "ConfigurationProject.Files.NoFiles", errorMsg, new object[] {filePath});
                }
            }
        }
        
        /// <summary>
        /// Localized strings for this behavior are looked up under its own type.
        /// </summary>
        private static string GetString(string key)
        {
            return GRM.GetString(typeof(ConfigurationProjectEntityBehavior), key);
        }
    }
}
