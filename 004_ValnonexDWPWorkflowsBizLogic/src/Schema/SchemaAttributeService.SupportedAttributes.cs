using System.Linq;
using Valnonex.DWP.Workflows.Contracts.DataContracts.Actions;
using talnerex.SPS.DataLayer.Schema;

namespace Valnonex.DWP.Workflows.BizLogic.Schema
{
    public partial class SchemaAttributeService
    {
        /// <summary>The attribute value types the designer offers as properties.</summary>
        private static readonly AttributeType[] ValueAttributeTypes =
        {
            AttributeType.String, AttributeType.Text, AttributeType.Char, AttributeType.Integer, AttributeType.Boolean, AttributeType.Date,
            AttributeType.Decimal, AttributeType.Float, AttributeType.Timespan, AttributeType.LongTimespan, AttributeType.Image,
            AttributeType.File, AttributeType.Binary, AttributeType.Period
        };

        /// <summary>The value types whose property data type is the target type; all of them without a target.</summary>
        private static AttributeType[] SupportedAttributes(ParameterDataType? targetType) =>
            ValueAttributeTypes.Where(t => targetType == null || ToPropertyDataType(t) == targetType.Value).ToArray();
    }
}
