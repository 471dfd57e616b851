/*
 * Maps ParameterDataType values to CLR types, optionally as array types, and adds helpers that
 * test whether a data type is set and pick the first set type among fallbacks. The
 * FlowDataModelItemType overload passes its DataType and IsMultiple flag into the same mapping.
 */
using System;
using System.Linq;
using Valnonex.DWP.Workflows.Contracts.DataContracts;
using Valnonex.DWP.Workflows.Contracts.DataContracts.Actions;
using Valnonex.ServiceRepository.Contracts.DataContracts;

namespace Valnonex.DWP.Workflows.BizLogic.Extensions
{
    public static class DataTypeExtensions
    {
        /// <summary>
        /// Several data types share a CLR type. Boolean and YesNo give bool; Decimal and Amount
        /// give decimal; Single and Float give float; String, Variant and Money give string; Guid,
        /// Enum and ObjectId give Guid.
        /// </summary>
        public static Type ToMostSuitableType(this ParameterDataType type, bool asArray = false)
        {
            Type suitableType;
            switch (type)
            {
                case ParameterDataType.Boolean:
                    suitableType = typeof(bool);
                    break;
                case ParameterDataType.YesNo:
                    suitableType = typeof(bool);
                    break;
                case ParameterDataType.Decimal:
                    suitableType = typeof(decimal);
                    break;
                case ParameterDataType.Amount:
                    suitableType = typeof(decimal);
                    break;
                case ParameterDataType.DateTime:
                    suitableType = typeof(DateTime);
                    break;
                case ParameterDataType.Integer:
                    suitableType = typeof(int);
                    break;
                case ParameterDataType.Single:
                    suitableType = typeof(float);
                    break;
                case ParameterDataType.String:
                    suitableType = typeof(string);
                    break;
                case ParameterDataType.Variant:
                    suitableType = typeof(string);
                    break;
                case ParameterDataType.Guid:
                    suitableType = typeof(Guid);
                    break;
                case ParameterDataType.Enum:
                    suitableType = typeof(Guid);
                    break;
                case ParameterDataType.Float:
                    suitableType = typeof(float);
                    break;
                // ObjectCondition is the only case that maps to a contract type rather than a
                // primitive or Guid.
                case ParameterDataType.ObjectCondition:
                    suitableType = typeof(ComplianceRuleObjectActionContext);
                    break;
                case ParameterDataType.ObjectId:
                    suitableType = typeof(Guid);
                    break;
                case ParameterDataType.Money:
                    suitableType = typeof(string);
                    break;
                // None and every other unlisted value throw NotSupportedException, so None has to
                // be excluded beforehand, for example with IsSet.
                default:
                    throw new NotSupportedException();
            }

            // With asArray true, Integer becomes int[] instead of int.
            return asArray ? suitableType.MakeArrayType() : suitableType;
        }

        /// <summary>
        /// Returns the receiver if it is set. Otherwise it returns the first non-null, set entry of
        /// types in order, or None if there is none. Example: None.Coalesce(null, None, String)
        /// skips null and None and returns String.
        /// </summary>
        public static ParameterDataType Coalesce(this ParameterDataType type, params ParameterDataType?[] types)
        {
            return type.IsSet() ? type : types.FirstOrDefault(t => t.HasValue && t.Value.IsSet()) ?? ParameterDataType.None;
        }

        public static bool IsSet(this ParameterDataType type)
        {
            return type != ParameterDataType.None;
        }

        /// <summary>
        /// IsMultiple selects the array form, so a multiple Guid item maps to Guid[].
        /// </summary>
        public static Type ToMostSuitableType(this FlowDataModelItemType type)
        {
            return type.DataType.ToMostSuitableType(type.IsMultiple);
        }
    }
}
