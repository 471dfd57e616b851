/*
 * Builds the property lists shown for layout object types and audiences from the schema service.
 * GetProperties resolves a type through GetTypeSchema, collects the attributes of its
 * single-valued related classes, and then adds one or two relation attributes. It also records
 * which class supplied each attribute, so that properties sharing a display name can be told
 * apart. The audience methods read the audience class directly, or return a fixed set of relation
 * names.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Valnonex.Pandora.Contracts.ConfigurationProject.Layout;
using Valnonex.Persistence.Contracts;

namespace Valnonex.Pandora.BizLogic.ConfigurationProject.Layout.Exporter
{
    internal class LayoutSchemaHelper : ILayoutSchemaHelper
    {
        private readonly ISchemaService _schemaService;

        public LayoutSchemaHelper(ISchemaService schemaService)
        {
            _schemaService = schemaService;
        }

        public LayoutObjectProperty[] GetProperties(string ciName)
        {
            var typeInfo = GetTypeSchema(ciName);

            // Despite its name, this id is added to the classes that are walked, through the Union
            // below.
            var excludeClassIds = new[]
            {
                LayoutObjectHelper.PdrContentWidgetTemplateClassBaseId,
            };

            var excludeAudienceClassIds = new[]
            {
                LayoutObjectHelper.PdrAudienceClassId,
            };

            // Attributes with these ids are dropped from every walked class.
            var excludeAudienceClassAttributes = new[]
            {
                new Guid("259FF07B-282D-E811-2987-7824AF394F88"), //UserGroups
                new Guid("49477663-D9F1-E511-9E82-7824AF3D4067"), //UserMemberships
            };

            var result = new List<LayoutObjectProperty>();

            var baseTableName = typeInfo.MainClass.InternalName;
            // For a simple type, the related class whose internal name equals the main class is
            // skipped; only OneOne and One cardinalities remain.
            var relationIds =
                typeInfo.RelatedClasses
                    .Where(w => !typeInfo.IsSimpleType || w.InternalName != baseTableName)
                    .Where(w => w.Cardinality == Cardinality.OneOne || w.Cardinality == Cardinality.One)
                    .Select(s => s.Id)
                    .ToArray();

            var attributeToClassMap = new Dictionary<Guid, string>();
            // Union also removes duplicate ids, and Except drops the audience class even when it
            // is related.
            foreach (var relId in relationIds.Union(excludeClassIds).Except(excludeAudienceClassIds))
            {
                var attributes = _schemaService.GetClassById(relId);
                // Ids that the schema service cannot resolve are skipped, not reported.
                if (attributes == null)
                {
                    continue;
                }

                foreach (var attr in attributes.Attributes
                    .Where(a => !excludeAudienceClassAttributes.Contains(a.Id)))
                {
                    // The first class that supplies an attribute id keeps the map entry, but the
                    // property is still added once for every class that has it.
                    if (!attributeToClassMap.ContainsKey(attr.Id))
                    {
                        attributeToClassMap.Add(attr.Id, attributes.InternalName);
                    }

                    result.Add(new LayoutObjectProperty
                    {
                        Id = attr.Id,
                        InternalName = attr.InternalName,
                        DisplayName = attr.DisplayName ?? attr.InternalName
                    });
                }
            }

            // Added for every type, but only when the widget class base is among its related
            // classes.
            AddApplicationsRelationAttribute(typeInfo, attributeToClassMap, result);
            // The InheritControls relation is looked up only for this type name, compared
            // case-insensitively.
            if (ciName.Equals("PDRControlDescriptorType", StringComparison.InvariantCultureIgnoreCase))
            {
                AddInheritControlsRelationAttribute(typeInfo, attributeToClassMap, result);
            }

            // Grouping compares display names with case-sensitive string equality.
            var duplicateNames = result.GroupBy(p => p.DisplayName)
                .Where(g => g.Count() > 1)
                .SelectMany(y => y)
                .ToList();
            // Every property in result has a map entry, so the lookup finds one. For example, two
            // properties shown as "Title" from classes A and B become "Title (A.Title)" and "Title
            // (B.Title)".
            duplicateNames.ForEach(prop => { prop.DisplayName += " (" + attributeToClassMap[prop.Id] + "." + prop.InternalName + ")"; });

            // Sorting comes after the renaming, so the suffixes take part in the order.
            var objectArray = result.OrderBy(prop => prop.DisplayName).ToArray();

            return objectArray;
        }

        /// <summary>
        /// Unlike GetProperties, no attributes are excluded here. With relations, each relation
        /// uses its left attribute's id but the relation's own names.
        /// </summary>
        public LayoutObjectProperty[] GetAudienceClassProperties(bool withRelations = false)
        {
            var result = new List<LayoutObjectProperty>();

            var classSchema = _schemaService.GetClassById(LayoutObjectHelper.PdrAudienceClassId);

            foreach (var attr in classSchema.Attributes)
            {
                result.Add(new LayoutObjectProperty
                {
                    Id = attr.Id,
                    InternalName = attr.InternalName,
                    DisplayName = attr.DisplayName ?? attr.InternalName
                });
            }

            if (withRelations)
            {
                foreach (var rel in classSchema.Relations)
                {
                    result.Add(new LayoutObjectProperty
                    {
                        Id = rel.AttributeLeft.Id,
                        InternalName = rel.InternalName,
                        DisplayName = rel.DisplayName ?? rel.InternalName
                    });
                }
            }

            return result.ToArray();
        }

        /// <summary>
        /// A fixed list that is not read from the schema service.
        /// </summary>
        public string[] GeAudienceClassRelationNames()
        {
            return new[]
            {
                "SchemaRelation-PDRAudienceClass2SPSSecurityClassRole",
                "SchemaRelation-PDRAudienceClass2SPSUserClassBase",
                "SchemaRelation-PDRAudienceClass2SPSLocationClassBase",
                "SchemaRelation-PDRAudienceClass2SPSOrgUnitClassBase",
                "SchemaRelation-PDRAudienceClass2PDRAudienceClass",
            };
        }

        private void AddRelationAttribute(IReadOnlyCollection<RelatedClassInfo> relatedClasses,
            string className,
            string relationName,
            Dictionary<Guid, string> attributeToClassMap,
            List<LayoutObjectProperty> result)
        {
            // The related class is matched by name case-insensitively; with no match, nothing is
            // added.
            if (!relatedClasses.Any(c => c.InternalName.Equals(className, StringComparison.InvariantCultureIgnoreCase)))
            {
                return;
            }

            var @class = _schemaService.GetClass(className);

            // Attribute names are compared case-sensitively, and the first relation matching on
            // either side wins.
            var relation =
                @class.Relations.FirstOrDefault(r => r.AttributeNameLeft == relationName ||
                                                     r.AttributeNameRight == relationName);
            if (relation != null)
            {
                // When both sides carry the name, the left attribute is used.
                var attributeInfo = relation.AttributeNameLeft == relationName
                    ? relation.AttributeLeft
                    : relation.AttributeRight;

                result.Add(new LayoutObjectProperty
                {
                    Id = attributeInfo.Id,
                    InternalName = attributeInfo.InternalName,
                    DisplayName = attributeInfo.DisplayName ?? attributeInfo.InternalName
                });

                attributeToClassMap.Add(attributeInfo.Id, className);
            }
        }

        private void AddApplicationsRelationAttribute(ObjectTypeSchema typeInfo,
            Dictionary<Guid, string> attributeToClassMap, List<LayoutObjectProperty> result)
        {
            AddRelationAttribute(typeInfo.RelatedClasses, LayoutObjectHelper.PdrContentWidgetClassBase, "Applications",
                attributeToClassMap, result);
        }

        private void AddInheritControlsRelationAttribute(ObjectTypeSchema typeInfo,
            Dictionary<Guid, string> attributeToClassMap, List<LayoutObjectProperty> result)
        {
            AddRelationAttribute(typeInfo.RelatedClasses, "PDRControlDescriptorClassBase", "InheritControls",
                attributeToClassMap, result);
        }

        /// <summary>
        /// An empty name also raises ArgumentNullException, and an unknown name raises
        /// ArgumentException, so callers such as GetProperties never receive null.
        /// </summary>
        public ObjectTypeSchema GetTypeSchema(string ciName)
        {
            if (string.IsNullOrEmpty(ciName))
            {
                throw new ArgumentNullException(nameof(ciName));
            }

            var typeInfo = _schemaService.GetType(ciName);
            if (typeInfo == null)
            {
                throw new ArgumentException($"A type with name: {ciName} does not exist!");
            }

            return typeInfo;
        }
    }
}
