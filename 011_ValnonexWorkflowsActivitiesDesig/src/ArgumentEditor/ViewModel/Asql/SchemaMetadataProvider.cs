/*
 * Answers schema metadata queries by reading data definitions and configuration items from
 * SchemaMetadataClient and converting them into SchemaEntryDescriptor values. The list loaders
 * filter the client's results by schema type and sort them by name. The GetItem overloads resolve
 * one entry by name or id and stamp it with the requested schema type. GetTypeChilds gives
 * composition children a "Related" name prefix, and GetAttributes(string) can strip that prefix
 * again, so a child name passed back for attribute lookup still resolves.
 */
using System;
using System.Collections.Generic;
using System.Data;
using SchemaType = Valnonex.Contracts.Platform.Schema.DataContracts.SchemaType;
using System.Linq;
using Valnonex.Contracts.Platform.Schema.DataContracts;
using Valnonex.Data.Asql;
using Valnonex.Workflows.Activities.Design.Services;

namespace Valnonex.Workflows.Activities.Design.ArgumentEditor.ViewModel.Asql
{
    internal sealed class SchemaMetadataProvider : IAsqlMetadataProvider
    {
        /// <summary>
        /// Keeps only the client's entries whose SchemaType is DataDefinition and orders them by
        /// Name with the default string comparer. The client call runs when the method is called,
        /// but the filter, projection and sort are deferred LINQ. They rerun and build new
        /// descriptor objects on each enumeration.
        /// </summary>
        public IEnumerable<SchemaEntryDescriptor> LoadDataDefinitions()
        {
            var schemaEntryDescriptors = SchemaMetadataClient.GetDataDefinitions().Result
                .Where(a => a.SchemaType == SchemaType.DataDefinition)
                .Select(a => new SchemaEntryDescriptor
                {
                    Id = a.Id,
                    Name = a.Name,
                    Description = a.Description,
                    SchemaType = SchemaType.DataDefinition
                });
            return schemaEntryDescriptors.OrderBy(a => a.Name).Select(a => a);
        }

        public IEnumerable<SchemaEntryDescriptor> LoadDataDefinitions(string filter)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Uses the same pipeline as LoadDataDefinitions, applied to configuration items. Entries
        /// of any schema type other than ConfigurationItem are dropped.
        /// </summary>
        public IEnumerable<SchemaEntryDescriptor> LoadConfigurationItems()
        {
            var schemaEntryDescriptors = SchemaMetadataClient.GetConfigurationItems().Result
                .Where(a => a.SchemaType == SchemaType.ConfigurationItem)
                .Select(a => new SchemaEntryDescriptor
                {
                    Id = a.Id,
                    Name = a.Name,
                    Description = a.Description,
                    SchemaType = SchemaType.ConfigurationItem
                });
            return schemaEntryDescriptors.OrderBy(a => a.Name).Select(a => a);
        }

        public IEnumerable<SchemaEntryDescriptor> LoadConfigurationItems(string filter)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Looks up the definition by the id's default hyphenated string form and returns its
        /// RelatedDataDefinitions unsorted and as they are. An unknown id gives an empty sequence.
        /// </summary>
        public IEnumerable<SchemaEntryDescriptor> GetTypeSiblings(Guid id)
        {
            var result = SchemaMetadataClient.GetDataDefinitionById(id.ToString()).Result;
            return result == null
                ? Enumerable.Empty<SchemaEntryDescriptor>()
                : result.RelatedDataDefinitions;
        }

        /// <summary>
        /// A RelationDefinition is looked up among data definitions by name, exactly like a
        /// DataDefinition; only the returned SchemaType differs. A null result means no entry has
        /// that name. A blank or whitespace name raises ArgumentNullException before any lookup.
        /// </summary>
        public SchemaEntryDescriptor GetItem(SchemaType rootElementType, string name)
        {
            if (string.IsNullOrWhiteSpace(name)) throw new ArgumentNullException("name");
            if (rootElementType == SchemaType.DataDefinition)
            {
                var dataDefinition = SchemaMetadataClient.GetDataDefinitionByName(name).Result;

                return dataDefinition == null ? null : new SchemaEntryDescriptor
                {
                    Id = dataDefinition.Id,
                    Name = dataDefinition.Name,
                    Description = dataDefinition.Description,
                    SchemaType = SchemaType.DataDefinition
                };
            }

            if (rootElementType == SchemaType.ConfigurationItem)
            {
                var confItem = SchemaMetadataClient.GetConfigurationItemByName(name).Result;
                
                return confItem == null ? null : new SchemaEntryDescriptor
                {
                    Id = confItem.Id,
                    Name = confItem.Name,
                    Description = confItem.Description,
                    SchemaType = SchemaType.ConfigurationItem
                };
            }
            if (rootElementType == SchemaType.RelationDefinition)
            {
                var dataDefinition = SchemaMetadataClient.GetDataDefinitionByName(name).Result;

                return dataDefinition == null ? null : new SchemaEntryDescriptor
                {
                    Id = dataDefinition.Id,
                    Name = dataDefinition.Name,
                    Description = dataDefinition.Description,
                    SchemaType = SchemaType.RelationDefinition
                };
            }
            throw new NotImplementedException();
        }

        /// <summary>
        /// Resolves a single entry by id, using the same schema-type mapping as the name overload.
        /// </summary>
        public SchemaEntryDescriptor GetItem(SchemaType rootElementType, Guid id)
        {
            var sId = id.ToString();

            if (rootElementType == SchemaType.DataDefinition)
            {
                var dataDefinition = SchemaMetadataClient.GetDataDefinitionById(sId).Result;
                return dataDefinition == null ? null : new SchemaEntryDescriptor
                {
                    Id = dataDefinition.Id,
                    Name = dataDefinition.Name,
                    Description = dataDefinition.Description,
                    SchemaType = SchemaType.DataDefinition
                };
            }


            if (rootElementType == SchemaType.RelationDefinition)
            {
                var dataDefinition = SchemaMetadataClient.GetDataDefinitionById(sId).Result;
                return dataDefinition == null ? null : new SchemaEntryDescriptor
                {
                    Id = dataDefinition.Id,
                    Name = dataDefinition.Name,
                    Description = dataDefinition.Description,
                    SchemaType = SchemaType.RelationDefinition
                };
            }
            // A configuration item may also be reached through the id of its backing data
            // definition. When no configuration item has this id, the code looks for a data
            // definition with that id whose DataDefinitionType is ConfigItem, then fetches the
            // configuration item by that definition's name. For example, the id of a
            // ConfigItem-type definition named Server ends in
            // GetConfigurationItemByName("Server").
            if (rootElementType == SchemaType.ConfigurationItem)
            {
                var confItem = SchemaMetadataClient.GetConfigurationItemById(sId).Result;
                if (confItem == null)
                {
                    var dataDef = SchemaMetadataClient.GetDataDefinitionById(sId).Result;
                    if (dataDef == null) return null;
                    if (dataDef.DataDefinitionType != DataDefinitionType.ConfigItem) return null;
                    confItem = SchemaMetadataClient.GetConfigurationItemByName(dataDef.Name).Result;
                }
                return new SchemaEntryDescriptor
                {
                    Id = confItem.Id,
                    Name = confItem.Name,
                    Description = confItem.Description,
                    SchemaType = SchemaType.ConfigurationItem
                };
            }
            throw new NotImplementedException();
        }

        /// <summary>
        /// Returns one DataDefinition descriptor for each composition entry of the configuration
        /// item that has item's Id, taking each entry's RelatedDataDefinition. item.SchemaType is
        /// not consulted. An id that matches no configuration item gives an empty sequence.
        /// </summary>
        public IEnumerable<SchemaEntryDescriptor> GetTypeChilds(SchemaEntryDescriptor item)
        {
            var configurationItem = SchemaMetadataClient.GetConfigurationItemById(item.Id.ToString()).Result;

            if (configurationItem == null)
            {
                return Enumerable.Empty<SchemaEntryDescriptor>();
            }

                // Child names get a "Related" prefix, so a definition named Disk appears as
                // RelatedDisk while Id still points at Disk. GetAttributes(string) strips the
                // prefix again when RelatedDisk is not itself a definition.
                return configurationItem.Composition
                .Select(a => a.RelatedDataDefinition)
                .Select(a => new SchemaEntryDescriptor
                {
                    Id = a.Id,
                    Name = "Related" + a.Name,
                    Description = a.Description,
                    SchemaType = SchemaType.DataDefinition
                });
        }

        /// <summary>
        /// Yields the definition's plain attributes first, then its relation attributes. Only
        /// DataDefinition and RelationDefinition descriptors are looked up. Any other type, or an
        /// id with no definition, yields nothing. Because this is an iterator, the null check and
        /// the lookup run when enumeration starts, not when the method is called.
        /// </summary>
        public IEnumerable<SchemaEntry> GetAttributes(SchemaEntryDescriptor item)
        {
            if (item == null) throw new ArgumentNullException("item");

            if (item.SchemaType == SchemaType.DataDefinition || item.SchemaType == SchemaType.RelationDefinition)
            {
                var dataDefinition = SchemaMetadataClient.GetDataDefinitionById(item.Id.ToString()).Result;
                if (dataDefinition != null)
                {
                    foreach (var attribute in dataDefinition.Attributes)
                        yield return attribute;
                    foreach (var attribute in dataDefinition.RelationAttributes)
                        yield return attribute;
                }
            }
        }

        /// <summary>
        /// This is the name-based counterpart of the descriptor overload, with the same attribute
        /// order. As an iterator, it validates name and queries the client only once enumeration
        /// begins.
        /// </summary>
        public IEnumerable<SchemaEntry> GetAttributes(string name)
        {
            if (string.IsNullOrWhiteSpace(name)) throw new ArgumentNullException("name");
            var dataDefinition = SchemaMetadataClient.GetDataDefinitionByName(name).Result;
            // The prefix is removed only when no definition with the full prefixed name
            // exists; the lookup is then repeated with the shortened name.
            if (dataDefinition == null && name.StartsWith("Related", StringComparison.OrdinalIgnoreCase))
            {
                // Removes exactly the prefix's length from the front, whatever its case:
                // relateddisk becomes disk.
                name = name.Remove(0, "Related".Length);
                dataDefinition = SchemaMetadataClient.GetDataDefinitionByName(name).Result;
            }
            if (dataDefinition != null)
            {
                foreach (var attribute in dataDefinition.Attributes)
                    yield return attribute;
                foreach (var attribute in dataDefinition.RelationAttributes)
                    yield return attribute;
            }
        }

        /// <summary>
        /// Only DataDefinition owners are handled, so a RelationDefinition owner returns null even
        /// though GetAttributes lists its attributes. The attribute is matched by Id among the
        /// relation attributes only, so a plain attribute returns null. SingleOrDefault throws
        /// InvalidOperationException if two relation attributes share that Id.
        /// </summary>
        public SchemaEntryDescriptor GetRelationTarget(SchemaEntryDescriptor owner, SchemaEntry attribute)
        {
            if (owner == null) throw new ArgumentNullException("owner");
            if (attribute == null) throw new ArgumentNullException("attribute");
            if (owner.SchemaType != SchemaType.DataDefinition)
                return null;
            var dataDefinition = SchemaMetadataClient.GetDataDefinitionById(owner.Id.ToString()).Result;
            if (dataDefinition == null)
                return null;
            var relationAttribute = dataDefinition.RelationAttributes.SingleOrDefault(a => a.Id == attribute.Id);
            return relationAttribute == null ? null : relationAttribute.Target;
        }

        public DataTable ExecuteQuery(SchemaEntryDescriptor root, string whereClause, string columnsClause)
        {
            throw new NotImplementedException();
        }

        public string GetQuerySql(SchemaEntryDescriptor root, string whereClause, string columnsClause)
        {
            throw new NotImplementedException();
        }
    }
}
