/*
 * Builds a fixed object reference from a stored object id. A first entity name marks the value as
 * a CI type, and the editor's Dd names a class schema. With a class schema, the matching entity
 * fragment supplies the display string and the id may be replaced by a fragment id; without one,
 * no display string is set.
 */
using System;
using System.Linq;
using Valnonex.DWP.Workflows.BizLogic.Extensions;
using Valnonex.DWP.Workflows.Contracts;
using Valnonex.DWP.Workflows.Contracts.Editors;
using Valnonex.DWP.Workflows.Contracts.Transformation.ValueTypes;
using Valnonex.DWP.Workflows.Contracts.Xaml.Transformation;
using Valnonex.Common;
using Valnonex.Pandora.Contracts;
using Valnonex.Workflows.Activities.Common.Data;

namespace Valnonex.DWP.Workflows.BizLogic.ValueTransformation.Transformers.Reference
{
    public class StaticObjectReferenceTransformer : ReferenceTransformerBase<StaticObjectReference, StaticObjectValueType, ObjectEditorConfiguration>
    {
        private readonly IEntityDataService _entityDataService;
        private readonly IWdDbHelper _wdDbHelper;
        
        public StaticObjectReferenceTransformer(IEntityDataService entityDataService, IWdDbHelper wdDbHelper)
        {
            _entityDataService = entityDataService;
            _wdDbHelper = wdDbHelper;
        }

        protected override StaticObjectReference TransformToObjectReference(StaticObjectValueType valueType, ActivityPropertyInfo propertyInfo, ObjectEditorConfiguration editorConfiguration, string actionId)
        {
            // FirstOrDefault gives null for an empty list, which makes isCi false below.
            string entityName = valueType.EntityNames.FirstOrDefault();
            string schemaName = editorConfiguration.Dd;

            bool isCi = !entityName.IsNullOrEmpty();
            bool isClass = !schemaName.IsNullOrEmpty();

            var resultSchemaObject = new SchemaObjectDescriptor
            {
                ObjectId = Guid.Empty,
                SchemaObjectName = isCi ? entityName : schemaName,
                SchemaObjectType = isCi ? SchemaObjectType.Type : SchemaObjectType.Class
            };

            string displayString;
            
            // Guid.Parse throws when the stored value's text is not a GUID.
            var objectId = Guid.Parse(valueType.Value.ToString());

            if (isClass)
            {
                // A null response, a null fragment list or an empty list all end in the exception.
                var fragment = _entityDataService.GetEntityFragments(new EntityFragmentRequest
                {
                    EntityClass = schemaName,
                    Ids = new[] { objectId },
                    UseObjectId = isCi,
                })?.Fragments?.FirstOrDefault() ?? throw new PandoraException("There is no record that corresponds to the existing value.");

                displayString = fragment.DisplayString;

                // objectId is an out argument, so it holds whatever the helper assigns, whether or
                // not it returns true. The returned flag is not used.
                _wdDbHelper.TryGetFragmentId(schemaName, objectId, out objectId);
            }
            else
            {
                // Without a class schema no lookup is made, and the parsed id is returned
                // unchanged.
                displayString = null;
            }
            
            return new StaticObjectReference
            {
                DisplayString = displayString,
                Id = objectId,
                ResultSchemaObject = resultSchemaObject
            };
        }
    }
}
