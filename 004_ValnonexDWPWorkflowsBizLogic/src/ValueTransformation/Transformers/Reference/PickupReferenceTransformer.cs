/*
 * Builds a pickup reference from either a fixed enumeration value or an input variable; other
 * value kinds yield null. A static value is looked up in the enumeration named by the editor
 * configuration's Dd to attach its display text. A variable sets Argument and reuses its key.
 */
using System.Linq;
using Valnonex.DWP.Workflows.BizLogic.Extensions;
using Valnonex.DWP.Workflows.Contracts;
using Valnonex.DWP.Workflows.Contracts.DataContracts.Actions;
using Valnonex.DWP.Workflows.Contracts.Editors;
using Valnonex.DWP.Workflows.Contracts.Transformation.ValueTypes;
using Valnonex.DWP.Workflows.Contracts.Xaml.Transformation;
using Valnonex.Common.Json;
using Valnonex.Pandora.Contracts;
using Valnonex.Workflows.Activities.Common.Data;

namespace Valnonex.DWP.Workflows.BizLogic.ValueTransformation.Transformers.Reference
{
    public class PickupReferenceTransformer : ReferenceTransformerBase<PickupReference, IValueType, EnumEditorConfiguration>
    {
        private readonly IEntityDataService _entityDataService;

        public PickupReferenceTransformer(IEntityDataService entityDataService)
        {
            _entityDataService = entityDataService;
        }

        protected override PickupReference TransformToObjectReference(IValueType valueType, ActivityPropertyInfo propertyInfo, EnumEditorConfiguration editorConfiguration, string actionId)
        {
            switch (valueType)
            {
                case StaticObjectValueType staticObject:
                {
                    var enumName = propertyInfo.EditorConfig.FromJson<EnumEditorConfiguration>().Dd;
   
                    var enumeration = _entityDataService.GetEnumeration(enumName);
                    // The stored value must be a string holding an integer: another type fails the
                    // cast, and non-numeric text makes int.Parse throw.
                    int value = int.Parse((string)staticObject.Value);
                    // For a stored "3", the display string is that of the enumeration entry whose
                    // Value is 3, or empty when no entry has it.
                    return new StaticPickupReference
                    {
                         Value = value,
                         DisplayString = enumeration.Values.FirstOrDefault(s => s.Value == value)?.DisplayString ?? ""
                    };
                }
                case DynamicVariableValueType dynamicObject:
                {
                    // Argument is set first because its Key becomes the reference's ArgumentKey.
                    this.Argument = dynamicObject.ToArgument();
                    return new InputVariablePickupReference
                    {
                        ArgumentKey = this.Argument.Key,
                        Name = dynamicObject.Variable
                    };
                }
                default:
                    return null;
            }
        }
    }
}
