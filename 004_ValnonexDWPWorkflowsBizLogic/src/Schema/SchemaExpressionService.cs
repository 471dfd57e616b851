/*
 * Turns a chain of schema relation and attribute ids into an ASQL path expression plus a dotted
 * display name, starting from a given entity. GetExpression walks the ids in order and adds
 * exactly one path segment per id. It tracks the current class so that each hop becomes either a
 * bare attribute name or a class-qualified T(Class).Attribute column. The last schema object then
 * decides the result: a value path, a path ending in an ID segment, or a combine() aggregate for
 * many-to-many relations. GetValidExpression wraps this with validation, and the static helpers
 * map data types and format segments.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text.RegularExpressions;

using Valnonex.Common;
using Valnonex.DWP.Workflows.BizLogic.Extensions;
using Valnonex.DWP.Workflows.BizLogic.Validation;
using Valnonex.DWP.Workflows.Contracts.DataContracts.Actions;
using Valnonex.DWP.Workflows.Contracts.Schema;
using Valnonex.DWP.Workflows.Contracts.Schema.Asql;
using Valnonex.DWP.Workflows.Contracts.Services;
using Valnonex.DWP.Workflows.Contracts.Transformation.ValueTypes;
using Valnonex.Persistence.Contracts;



namespace Valnonex.DWP.Workflows.BizLogic.Schema
{
    public partial class SchemaExpressionService : ISchemaExpressionService
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly ISchemaService _schemaService;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly ISchemaAttributeService _schemaAttributeService;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly ILocalizationService _localizationService;

        /// <summary>
        /// Named ASQL templates. Each pairs a four-string formatter with a regex that extracts the
        /// target class from text the template produced. The combine formatters take (base class,
        /// target, attribute, id); subquery takes (base class, alias, target attribute, filter).
        /// </summary>
        private readonly Dictionary<string, (Func<string, string, string, string, string>, string)> _asqFunctions;

        public SchemaExpressionService(ISchemaService schemaService, ISchemaAttributeService schemaAttributeService, ILocalizationService localizationService)
        {
            _schemaService = schemaService;
            _schemaAttributeService = schemaAttributeService;
            _localizationService = localizationService;
            _asqFunctions = new Dictionary<string, (Func<string, string, string, string, string>, string)>
            {
                // Example: baseClass "Person", target "Group", attribute "Members", id "[ID]" give
                // combine(Group as f,'##' + CAST(f.[ID], string), f.Members =
                // base.RelatedPerson.[ID]), and the pattern then captures "Group".
                ["combineWithHashtag"] = (
                    ((baseClass, target, attribute, id) => $"combine({target} as f,'##' + CAST(f.{id}, string), f.{attribute} = base.{NavigateToClass(baseClass)}.{id})", 
                    @"(?<=combine\()(.*)(?= as)")),

                ["subquery"] = (
                    ((baseClass, alias, targetAttribute, filter) => $"subquery({baseClass} as {alias}, {alias}.{targetAttribute}, {filter})", 
                    @"(?<=subquery\()(.*)(?= as)")),

                ["combineWithComma"] = (
                    ((baseClass, target, attribute, id) => $"combine({target} as f,',' + CAST(f.{id}, string), f.{attribute} = base.{NavigateToClass(baseClass)}.{id})",
                    @"(?<=combine\()(.*)(?= as)"))
            };
        }

        /// <summary>
        /// GetExpression passes isCommonEditor here, so common editors get comma-separated ids and
        /// all others get '##'-separated ids.
        /// </summary>
        private string GetCombineExpression(string baseClass, string target, string attribute, string id, bool useCommaDelimiter)
        {
            return useCommaDelimiter
                ? _asqFunctions["combineWithComma"].Item1.Invoke(baseClass, target, attribute, id)
                : _asqFunctions["combineWithHashtag"].Item1.Invoke(baseClass, target, attribute, id);
        }

        /// <summary>
        /// The patterns are greedy and '.' does not cross line breaks, so each match runs from just
        /// after the opening "combine(" or "subquery(" to the last " as" on that line.
        /// </summary>
        private List<string> GetTargets(string expression)
        {

            var result = new List<string>();
            foreach(var functionDefinition in _asqFunctions.Values)
            {

                result.AddRange(Regex.Matches(expression, functionDefinition.Item2, RegexOptions.Multiline).Cast<Match>()
                    .Where(match => match.Success)
                    .Select(match => match.Value));
            }

            return result;

        }

        /// <summary>
        /// The expression is always built as String-typed. Validation runs only when targetName is
        /// non-empty, and a failed check throws PandoraException carrying the first validation
        /// message. entityName is passed through by ref, so the caller sees the root class
        /// GetExpression settled on.
        /// </summary>
        public string GetValidExpression(ref string entityName, string targetName, DynamicObjectValueType valueType, bool isCommonEditor)
        {
            IAsqlExpression expression = GetExpression(ref entityName, valueType.RelationIds, isCommonEditor, ParameterDataType.String);

            if (!(targetName.IsNullOrEmpty() || this.ValidateExpression(entityName, expression.Value, targetName,
                    expression.DisplayValue, out var validationResults)))
            {
                throw new PandoraException(validationResults.FirstOrDefault());
            }

            return expression.Value;
        }

        /// <summary>
        /// On return, entity holds the class the path is rooted at. That is the main class of a
        /// matching type, or the left class of the first relation hop when the current class is a
        /// type, or the owning class of an attribute id.
        /// </summary>
        public IAsqlExpression GetExpression(ref string entity, IList<Guid> relationIds,
            bool isCommonEditor = false, ParameterDataType parameterDataType = ParameterDataType.String, string targetClassName = null)
        {
            var relationNames = new List<string>();
            var names = new List<string>();
            SchemaObject schemaObject = null;
            string currentClassName = entity;
            // True when no type carries the entity's name or its main class name is null. In that
            // case the final path gets no Related prefix.
            var isCiSubClass =
                _schemaAttributeService.GetTypes().FirstOrDefault(r => r.Name == currentClassName)?.MainClassName == null;
            var foundEntity =
                _schemaAttributeService.GetTypes().FirstOrDefault(r => r.Name == currentClassName)?.MainClassName ?? entity;

            var relatedEntity = "";
            var assignedToEntity = false;
            var withoutRelations = false;
            // The default cast follows the requested parameter type and is never forced. Only an
            // attribute id replaces it, via CastToType.
            var castTo = (MostSuitableType: parameterDataType.ToMostSuitableType(false), ForceCasting: false);
            (RelationSchemaInfo leftRelation, RelationSchemaInfo rightRelation) schemaInfo;
            if (relationIds.Any())
            {
                foreach (Guid relationId in relationIds)
                {

                    schemaObject = _schemaAttributeService.GetSchemaObjectOrDefault(relationId);
                        
                    if (schemaObject is RelationSchema relation)
                    {
                        // When the id is the relation itself, a List-typed left attribute flips
                        // the pair so that navigation starts from the right side. When the id is
                        // one of the relation's attributes, the side owning that attribute becomes
                        // the left side.
                        schemaInfo = relation.Id == relationId
                            ? (relation.AttributeDataTypeLeft == DataType.List
                                ? (ToRightRelationSchema(relation), ToLeftRelationSchema(relation))
                                : (ToLeftRelationSchema(relation), ToRightRelationSchema(relation)))
                            : relation.AttributeLeft?.Id == relationId
                                ? (ToLeftRelationSchema(relation), ToRightRelationSchema(relation))
                                : (ToRightRelationSchema(relation), ToLeftRelationSchema(relation));

                        // After the loop this is the right class of the last relation hop. It is
                        // later used to find the subclass owning an attribute and to pick the
                        // class whose display expression Object parameters use.
                        relatedEntity = schemaInfo.rightRelation.Class.InternalName;

                        var currentClass = _schemaService.GetClassById(_schemaService.GetClassIdByAttributeId(schemaInfo.leftRelation.Attribute.Id));

                        var isCiEntity = _schemaAttributeService.GetTypes().FirstOrDefault(r => r.Name == currentClassName);

                        // Only the first hop made while the current class is a type re-roots the
                        // entity, moving it to that hop's left class. Later hops leave it
                        // unchanged.
                        if (isCiEntity != null && !assignedToEntity)
                        {
                            entity = schemaInfo.leftRelation.Class.InternalName;
                            foundEntity = entity;
                            assignedToEntity = true;
                        }

                        if (IsManyToMany(schemaObject))
                        {
                            // Picks the side whose class matches the current class, so the segment
                            // names the attribute on the side the path is coming from.
                            RelationSchemaInfo relationInfo = (currentClassName == schemaInfo.leftRelation.Class.InternalName)
                                ? schemaInfo.leftRelation
                                : schemaInfo.rightRelation;

                            // The segment is qualified as T(Class).Attribute only when the
                            // attribute's owning class is neither the current class nor the type's
                            // main class. The path then continues from the right class.
                            relationNames.Add((currentClass?.InternalName != currentClassName && currentClass?.InternalName != isCiEntity?.MainClassName) ? ToRelationColumn(relationInfo) : relationInfo.Attribute.InternalName);
                            currentClassName = schemaInfo.rightRelation.Class.InternalName;
                        }
                        else
                        {
                            // Same qualification rule as the many-to-many case. An unqualified
                            // attribute leaves currentClassName where it was.
                            if (currentClass?.InternalName != currentClassName && currentClass?.InternalName != isCiEntity?.MainClassName)
                            {
                                relationNames.Add(ToRelationColumn(schemaInfo.leftRelation));
                                currentClassName = schemaInfo.rightRelation.Class.InternalName;
                            }
                            else
                            {
                                relationNames.Add(schemaInfo.leftRelation.Attribute.InternalName);
                            }
                        }
                        names.Add(schemaInfo.leftRelation.Attribute.DisplayName);
                    }
                    else
                    {
                        string className = "";

                        // A plain attribute sets the cast type and re-roots entity to its owning
                        // class. After a relation hop, it is also qualified with the subclass of
                        // the related entity that declares it.
                        if (schemaObject is AttributeSchema attr)
                        {
                            castTo = CastToType(attr.Datatype);
                            ObjectClassSchema entitySchema = this._schemaService.GetClassById(_schemaService.GetClassIdByAttributeId(schemaObject.Id));
                            if (entitySchema != null)
                            {
                                entity = entitySchema?.InternalName;
                                if(!relatedEntity.IsNullOrEmpty())
                                {
                                    var relatedClasses = this._schemaAttributeService.GetClassAttributes(relatedEntity, new SchemaAttributeRequest());
                                    var selectedRelatedClass = relatedClasses.FirstOrDefault(c =>
                                        c.Attributes.Any(attribute => attribute.Id == schemaObject.Id));
                                    className = selectedRelatedClass?.Name;                                                                  
                                } 
                            }
                        } 

                        // Example: internal name "Status" yields "[Status]", or
                        // "T(Incident).[Status]" when a subclass named Incident was found.
                        var columnName = $"[{schemaObject.InternalName}]";
                        if (!String.IsNullOrEmpty(className))
                        {
                            columnName = $"T({className}).{columnName}";
                        }
                        relationNames.Add(columnName);
                        names.Add(schemaObject.DisplayName);
                    }
                }
            }
            else
            {
                // With no ids, the path is rooted at the type's main class when one matches;
                // withoutRelations later selects the object-id segment.
                entity = _schemaAttributeService.GetTypes().FirstOrDefault(r => r.Name == currentClassName)?.MainClassName ??
                         entity;
                withoutRelations = true;
            }

            if (parameterDataType == ParameterDataType.Object)
            {
                // Object parameters end in the class display expression in brackets, taken from
                // the related entity when a relation was crossed, otherwise from foundEntity.
                var objectAttributes = _schemaService.GetClass((relatedEntity.IsNullOrEmpty() ? foundEntity : relatedEntity))?.DisplayExpression;
                if (relationNames.Count == 0)
                {
                    // Example: foundEntity "Asset" with display expression "Name" gives
                    // "RelatedAsset[Name]", or just "Name" when isCiSubClass is true.
                    var value = isCiSubClass ? objectAttributes : $"{NavigateToClass(foundEntity)}[{objectAttributes}]";

                    return new CommonAsqlExpression(value,
                        string.Join(".", names).ToDisplayString(),
                        castTo.MostSuitableType);


                }

                relationNames[relationNames.Count - 1] += $"[{objectAttributes}]";
            }
            else
            {
                // A forced cast means the last attribute already yields a scalar value, so no
                // identifier segment is appended.
                if (!castTo.ForceCasting)
                {
                    var entityToCheck = entity;
                    var isRelationOrExtended = schemaObject is RelationSchema || schemaObject is AttributeSchemaInternalExtended;
                    // "[Expression-ObjectID]" is used only when the path has no ids or ends in a
                    // relation or extended attribute, and the entity is not itself a type name.
                    // Otherwise the segment is "[ID]". A target class name qualifies it as
                    // T(Target).
                    var idString = (withoutRelations || isRelationOrExtended) && _schemaAttributeService.GetTypes().All(r => r.Name != entityToCheck)
                        ? "[Expression-ObjectID]"
                        : "[ID]";
                    if (!targetClassName.IsNullOrEmpty())
                    {
                        idString = $"T({targetClassName}).{idString}";
                    }

                    relationNames.Add(idString);
                }
            }

            if (IsManyToMany(schemaObject))
            {
                // The root entity becomes the combine base and the class reached last becomes the
                // target. The joined path is the filter attribute and its final segment is the id
                // to aggregate. The result is typed string whatever the cast said.
                var ciPropertyValue = GetCombineExpression(entity, currentClassName, string.Join(".", relationNames), relationNames[relationNames.Count - 1], isCommonEditor);
   
                var ciObject = new CommonAsqlExpression(ciPropertyValue, string.Join(".", names), typeof(string));

                return ciObject;
            }
            else
            {
                string result;
                if (isCiSubClass)
                {
                    result = string.Join(".", relationNames);
                }
                else
                {
                    // When the path starts with a T(foundEntity) qualification it is rooted at
                    // foundEntity, otherwise at entity. The result is then prefixed through
                    // NavigateToClass.
                    string convertedEntity = IsConvertedToClass(relationNames.FirstOrDefault(), foundEntity) ? foundEntity : entity;

                    result = $"{NavigateToClass(convertedEntity)}.{string.Join(".", relationNames)}";
                }

                var ciObject = new CommonAsqlExpression(result, string.Join(".", names), castTo.MostSuitableType);

                return ciObject;
            }
        }

        private static bool IsConvertedToClass(string relation, string entity)
        {
            // A null relation counts as not qualified.
            return relation?.StartsWith("T(" + entity + ")") ?? false;
        }

        private static string NavigateToClass(string className)
        {
            // Prefix used for every root and base class reference; "Asset" becomes "RelatedAsset".
            return "Related"+className;
        }

        private string GetErrorMessage(string expression, string type)
        {
            // Localized message stating that the expression is invalid, filled with the expression
            // text and the expected type.
            return this._localizationService.LocalizeString(
                ValidationMessages.InvalidDynamicExpressionExpectedObjectTypes, new object[] { expression, type });
        }

        /// <summary>
        /// Scalar types force casting and map to their CLR counterpart. Reference-like types
        /// (Reference, List, File, Object, InterfaceReference, Unknown) do not force casting. Any
        /// other value throws NotSupportedException.
        /// </summary>
        private static (Type mostSuitableType, bool forceCasting) CastToType(DataType dataType)
        {
            switch (dataType)
            {
                case DataType.Blob: return (typeof(string), true);
                case DataType.Reference: return (typeof(Guid), false);
                case DataType.Integer: return (typeof(int), true);
                case DataType.DateTime: return (typeof(DateTime), true);
                case DataType.Long: return (typeof(long), true);
                case DataType.Real: return (typeof(float), true);
                case DataType.InterfaceReference: return (typeof(object), false);
                case DataType.List: return (typeof(Guid), false);
                case DataType.String: return (typeof(string), true);
                case DataType.Boolean: return (typeof(bool), true);
                case DataType.Currency: return (typeof(decimal), true);
                case DataType.File: return (typeof(Guid), false);
                case DataType.Object: return (typeof(object), false);
                case DataType.IPAdress: return (typeof(string), true);
                case DataType.DbIPAdress: return (typeof(string), true);
                case DataType.Duration: return (typeof(double), true);
                case DataType.ID: return (typeof(string), true);
                case DataType.Unknown: return (typeof(object), false);
            }

            throw new NotSupportedException();
        }

        private static bool IsManyToMany(SchemaObject schemaObject)
        {
            // Returns false for null or for any non-relation schema object.
            return schemaObject is RelationSchema relation && relation.RelationType == RelationType.ManyToMany;
        }

        private static RelationSchemaInfo ToLeftRelationSchema(RelationSchema relation) => new RelationSchemaInfo(relation, true);

        private static RelationSchemaInfo ToRightRelationSchema(RelationSchema relation) => new RelationSchemaInfo(relation, false);

        /// <summary>
        /// One side of a relation: the class and the attribute on that side, chosen by the leftSide
        /// flag.
        /// </summary>
        private sealed class RelationSchemaInfo
        {
            public SchemaObjectInfo Class { get; }

            public SchemaObjectInfo Attribute { get; }

            public RelationSchemaInfo(RelationSchema relation, bool leftSide)
            {
                if (leftSide)
                {
                    Class = relation.ClassLeft;
                    Attribute = relation.AttributeLeft;
                }
                else
                {
                    Class = relation.ClassRight;
                    Attribute = relation.AttributeRight;
                }
            }
        }

        /// <summary>
        /// Class-qualified column, for example "T(Group).Members".
        /// </summary>
        private static string ToRelationColumn(RelationSchemaInfo schema) => $"T({schema.Class.InternalName}).{schema.Attribute.InternalName}";
    }
}
