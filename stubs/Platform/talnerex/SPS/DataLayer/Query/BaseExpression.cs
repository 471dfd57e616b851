// Stand-in for the application platform: a column expression of a data layer query.
namespace talnerex.SPS.DataLayer.Query
{
    public class BaseExpression
    {
        /// <summary>The result column the expression is read into (read by name through reflection too).</summary>
        private string _dataSetColumnName;

        public BaseExpression(string expression, string dataSetColumnName = null, AttributeType attributeType = AttributeType.InvalidType)
        {
            Expression = expression;
            _dataSetColumnName = dataSetColumnName;
            AttributeType = attributeType;
        }

        public string Expression { get; }

        /// <summary>The result column's name (null when the expression has no alias).</summary>
        public string DataSetColumnName => _dataSetColumnName;

        /// <summary>The value type of the expression's result.</summary>
        public AttributeType AttributeType { get; }

        public override string ToString() => Expression;
    }
}
