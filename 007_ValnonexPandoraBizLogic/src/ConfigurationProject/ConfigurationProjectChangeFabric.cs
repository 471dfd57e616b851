/*
 * Turns a stored, untyped configuration project change into a typed change object. CreateChange
 * picks a concrete class from the artifact type, copies the header fields across, and then passes
 * the JSON Descriptor to GenerateSubChanges. That method deserializes the descriptor into a list
 * of items and maps each item to a detail class by its affected artifact type. It checks the
 * operation and details of each item and attaches it to the parent with AddSubChange. Unknown
 * values are logged as warnings and skipped rather than thrown; only an unknown top-level artifact
 * type drops the whole change.
 */
using Valnonex.Common;
using Valnonex.Pandora.BizLogic.ConfigurationProject.DataChanges;
using Valnonex.Pandora.BizLogic.ConfigurationProject.Internal;
using Valnonex.Pandora.BizLogic.ConfigurationProject.Layout;
using Valnonex.Pandora.BizLogic.ConfigurationProject.Layout.Exporter;
using Valnonex.Pandora.BizLogic.ConfigurationProject.Schema;
using Valnonex.Pandora.BizLogic.ConfigurationProject.Translation;
using Valnonex.Pandora.Contracts.ConfigurationProject;
using Valnonex.Pandora.Contracts.ConfigurationProject.Translation;
using Valnonex.Persistence.Contracts;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Valnonex.Pandora.BizLogic.ConfigurationProject
{
    internal class ConfigurationProjectChangeFabric : IConfigurationProjectChangeFabric
    {
        /// <summary>
        /// Logger named after the runtime type; every skipped change or sub-change writes a warning
        /// here.
        /// </summary>
        private readonly ILog _log;

        public ConfigurationProjectChangeFabric(ILogFactory logFactory)
        {
            _log = logFactory.GetLog(GetType());
        }

        public IConfigurationProjectChange CreateChange(IConfigurationProjectChange item)
        {
            ConfigurationProjectChangeBase result;
            // ArtifactType arrives as a raw number. The cast accepts any value, and the default
            // branch catches the values this class has no change type for.
            switch ((ConfigurationProjectChangeArtifactType)item.ArtifactType)
            {
                case ConfigurationProjectChangeArtifactType.ConfigurationItem:
                    result = new ConfigurationProjectCiChange(item.Id);
                    break;
                case ConfigurationProjectChangeArtifactType.DataDefinition:
                    result = new ConfigurationProjectDdChange(item.Id);
                    break;
                case ConfigurationProjectChangeArtifactType.CiMetaInfo:
                    // Unlike the other branches, this one receives the whole item, cast to the
                    // meta-info change interface, instead of only its Id.
                    result = new ConfigurationProjectCiMetaInfoChange(item as IConfigurationProjectMetaInfoChange);
                    break;
                case ConfigurationProjectChangeArtifactType.Layout:
                    result = new ConfigurationProjectLayoutChange(item.Id);
                    break;
                case ConfigurationProjectChangeArtifactType.GlobalLocalization:
                    result = new ConfigurationProjectGlobalLocalizationChange(item.Id);
                    break;
                case ConfigurationProjectChangeArtifactType.Object:
                    result = new ConfigurationProjectObjectChange(item.Id);
                    break;
                case ConfigurationProjectChangeArtifactType.Workflow:
                    result = new ConfigurationProjectWorkflowChange(item.Id);
                    break;
                default:
                    // Returning null tells the caller to discard the change; the header fields and
                    // descriptor of such an item are never read.
                    _log.Warning($"Unknown Configuration Item artifact type {item.ArtifactType} (FragmentID: {item.Id}), change will be skipped and deleted!");
                    return null;
            }

            // The same header copy runs for every concrete type, including the meta-info change
            // built from the item itself.
            result.ArtifactType = (ConfigurationProjectChangeArtifactType)item.ArtifactType;
            result.Operation = (ConfigurationProjectChangeOperation)item.Operation;
            result.ObjectId = item.ObjectId;
            result.ObjectIds = item.ObjectIds;
            result.ObjectName = item.ObjectName;
            result.SchemaName = item.SchemaName;
            result.Date = item.Date;
            result.ChangedBy = item.ChangedBy;
            result.MajorPackageVersion = item.MajorPackageVersion;
            result.MinorPackageVersion = item.MinorPackageVersion;
            result.SchemaScriptBuild = item.SchemaScriptBuild;
            result.SchemaScriptMajor = item.SchemaScriptMajor;
            result.SchemaScriptMinor = item.SchemaScriptMinor;
            result.SchemaScriptName = item.SchemaScriptName;
            result.SchemaScriptType = item.SchemaScriptType;
            result.FullExport = item.FullExport;
            result.AlwaysFullImport = item.AlwaysFullImport;

            // Sub-changes are added last, after the parent is fully built; the warnings inside
            // quote result.Id.
            GenerateSubChanges(item.Descriptor, result);

            return result;
        }

        private void GenerateSubChanges(string value, ConfigurationProjectChangeBase result)
        {
            // A null, empty or whitespace-only descriptor means the change has no sub-changes.
            if (string.IsNullOrWhiteSpace(value))
                return;
            
            try
            {
                // The whole list is parsed before the loop starts, so malformed JSON throws here
                // and no sub-change at all is attached.
                var items = JsonConvert.DeserializeObject<List<ConfigurationProjectChangeItem>>(value);
                foreach (var subChange in items)
                {
                    // Null entries, as in a JSON array like [null], are skipped without a warning.
                    if (subChange == null)
                        continue;
                  
                    // Type is checked against the defined enum members first, so the switch below
                    // only ever sees known affected artifact types.
                    if (!Enum.IsDefined(typeof (ConfigurationProjectChangeAffectedArtifactType), subChange.Type))
                    {
                         _log.Warning($"Unknown AffectedArtifactType {subChange.Type} for sub-change in fragment with ID {result.Id}, sub-change will be skipped.");
                         continue;
                    }
                    
                    ConfigurationProjectChangeDetails changeDetails;
                    switch ((ConfigurationProjectChangeAffectedArtifactType) subChange.Type)
                    {
                        case ConfigurationProjectChangeAffectedArtifactType.Property:
                            changeDetails = new ConfigurationProjectPropertyChangeDetails();
                            break;
                        case ConfigurationProjectChangeAffectedArtifactType.Fragment:
                            changeDetails = new ConfigurationProjectFragmentChangeDetails();
                            break;
                        case ConfigurationProjectChangeAffectedArtifactType.Localization:
                            changeDetails = new ConfigurationProjectLocalizationChangeDetails();
                            break;
                        case ConfigurationProjectChangeAffectedArtifactType.LayoutView:
                            changeDetails = new ConfigurationProjectLayoutViewChangeDetails();
                            break;
                        // Object classes, methods, data types and classifiers share one detail
                        // class; the AffectedArtifactType set below tells them apart.
                        case ConfigurationProjectChangeAffectedArtifactType.Objectclass:
                        case ConfigurationProjectChangeAffectedArtifactType.Method:
                        case ConfigurationProjectChangeAffectedArtifactType.Datatype:
                        case ConfigurationProjectChangeAffectedArtifactType.Classifier:
                            changeDetails = new ConfigurationProjectSchemaChangeDetails();
                            break;
                        case ConfigurationProjectChangeAffectedArtifactType.Audience:
                            changeDetails = new ConfigurationProjectAudienceChangeDetails();
                            break;
                        case ConfigurationProjectChangeAffectedArtifactType.ObjectRelation:
                            changeDetails = new ConfigurationProjectObjectRelationChangeDetails();
                            break;
                        case ConfigurationProjectChangeAffectedArtifactType.ObjectFragment:
                            changeDetails = new ConfigurationProjectObjectMultifragmentChangeDetails();
                            break;
                        // Any other defined affected type gets the plain base detail class.
                        default:
                            changeDetails = new ConfigurationProjectChangeDetails();
                            break;
                    }

                    changeDetails.AffectedArtifactType = (ConfigurationProjectChangeAffectedArtifactType)subChange.Type;

                    // Null and zero both mean "no operation details" and leave OperationDetails
                    // null; any other value is cast to the enum.
                    if (subChange.Details != null && subChange.Details != default(int))
                    {
                        try
                        {
                            changeDetails.OperationDetails = (ConfigurationProjectChangeOperationDetails)subChange.Details;
                        }
                        catch
                        {
                            _log.Warning($"Unknown OperationDetails {subChange.Details} for sub-change in fragment with ID {result.Id}, sub-change will be skipped.");
                            continue;
                        }
                    }

                    // The operation is checked only after the detail object is built, but the
                    // object is not attached yet, so a bad operation just discards it.
                    if (!Enum.IsDefined(typeof(ConfigurationProjectChangeOperation), subChange.Operation))
                    {
                        _log.Warning($"Unknown Operation {subChange.Operation} for sub-change in fragment with ID {result.Id}, sub-change will be skipped.");
                        continue;
                    }

                    changeDetails.Operation = (ConfigurationProjectChangeOperation)subChange.Operation;
                    // Without an Id in the JSON, the detail keeps the id its constructor set; for
                    // the base class that is an empty Guid.
                    if (subChange.Id.HasValue)
                    {
                        changeDetails.SetNewID(subChange.Id.Value);
                    }
                    changeDetails.Data = subChange.Data;
                    // An empty DataItems array is treated like a missing one and is not assigned.
                    if (subChange.DataItems != null && subChange.DataItems.Length > 0)
                    {
                       changeDetails.DataItems = subChange.DataItems; 
                    }
                    // Sub-changes are attached in the order their items appear in the descriptor.
                    result.AddSubChange(changeDetails);
                }
            }
            catch (JsonException e)
            {
                // Deserialization errors are logged and swallowed, so CreateChange still returns
                // the parent change, just without sub-changes.
                _log.Warning($"Exception {e.Message} during JSON deserialization for sub-change in fragment with ID {result.Id}, sub-change will be skipped.");
            }
        }
    }
}
