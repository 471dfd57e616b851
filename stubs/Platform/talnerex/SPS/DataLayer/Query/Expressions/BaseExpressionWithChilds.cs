// Stand-in for the application platform: an expression that walks attributes (A.B.C) of a class.
using talnerex.SPS.DataLayer.Schema.Internal;

namespace talnerex.SPS.DataLayer.Query.Expressions
{
    public class BaseExpressionWithChilds : BaseExpression
    {
        public BaseExpressionWithChilds(string expression, string dataSetColumnName, AttributeType attributeType, ObjectAttribute chainEnd)
            : base(expression, dataSetColumnName, attributeType)
        {
            AttributeExpressionChainEnd = chainEnd == null ? null : new AttributeExpression(chainEnd);
        }

        /// <summary>The attribute the chain ends on.</summary>
        public AttributeExpression AttributeExpressionChainEnd { get; }
    }

    /// <summary>One attribute of an expression chain.</summary>
    public class AttributeExpression
    {
        public AttributeExpression(ObjectAttribute attribute)
        {
            ObjectAttribute = attribute;
        }

        public ObjectAttribute ObjectAttribute { get; }
    }
}
