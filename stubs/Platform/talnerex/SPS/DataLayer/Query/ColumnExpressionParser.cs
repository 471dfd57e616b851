// Stand-in for the application platform: reads and checks the column lists (ASQL) of a class.
using System;
using System.Collections.Generic;
using System.Text;
using talnerex.SPS.DataLayer.Schema.Internal;
using talnerex.SPS.DataLayer.Query.Expressions;
using SchemaAttributeType = talnerex.SPS.DataLayer.Schema.AttributeType;

namespace talnerex.SPS.DataLayer.Query
{
    public class ColumnExpressionParser
    {
        /// <summary>Runs the column list once against the class (no rows); throws when the database cannot read it.</summary>
        public static void Validate(Guid classId, string columns)
        {
            var request = new FragmentRequestBase(classId, ColumnSelectOption.Specified, columns) { TopClause = 1, Where = "1 = 0" };
            request.Load();
        }

        /// <summary>
        /// One expression per column of "expr AS [alias], ...": a chain of attributes (A.B) becomes a
        /// <see cref="BaseExpressionWithChilds"/> that knows the attribute it ends on and its value type.
        /// </summary>
        public List<BaseExpression> ParseAndAddSchemaInfo(Guid classId, string columns)
        {
            if (!SPSDataEngineSchemaReader.ObjectClasses.TryGetValue(classId, out ObjectClass cls))
                throw new ArgumentException("Unknown class ID " + classId, nameof(classId));
            var result = new List<BaseExpression>();
            foreach (string column in SplitTopLevel(columns ?? ""))
            {
                string expression = column.Trim(), alias = null;
                int asAt = expression.LastIndexOf(" AS ", StringComparison.OrdinalIgnoreCase);
                if (asAt > 0) { alias = expression.Substring(asAt + 4).Trim().Trim('[', ']'); expression = expression.Substring(0, asAt).Trim(); }
                ObjectAttribute end = Walk(cls, expression);
                result.Add(new BaseExpressionWithChilds(expression, alias, end == null ? AttributeType.InvalidType : ToQueryType(end.Type), end));
            }
            return result;
        }

        private static ObjectAttribute Walk(ObjectClass cls, string expression)
        {
            ObjectAttribute attribute = null;
            foreach (string part in expression.Split('.'))
            {
                if (cls == null || !cls.AttributeTable.TryGetValue(part.Trim().Trim('[', ']'), out attribute)) return null;
                cls = attribute.RelationOtherSide;
            }
            return attribute;
        }

        private static IEnumerable<string> SplitTopLevel(string text)
        {
            int depth = 0;
            bool quoted = false;
            var current = new StringBuilder();
            foreach (char c in text)
            {
                if (c == '\'') quoted = !quoted;
                if (!quoted && (c == '(' || c == '[')) depth++;
                if (!quoted && (c == ')' || c == ']')) depth--;
                if (c == ',' && depth == 0 && !quoted) { yield return current.ToString(); current.Clear(); }
                else current.Append(c);
            }
            if (current.ToString().Trim().Length > 0) yield return current.ToString();
        }

        private static AttributeType ToQueryType(SchemaAttributeType type)
        {
            switch (type)
            {
                case SchemaAttributeType.String: case SchemaAttributeType.Text: case SchemaAttributeType.ShortString: case SchemaAttributeType.ShorterString:
                case SchemaAttributeType.VarChar: case SchemaAttributeType.BigVarChar: case SchemaAttributeType.Memo: case SchemaAttributeType.StringType:
                    return AttributeType.StringType;
                case SchemaAttributeType.Integer: case SchemaAttributeType.LongInteger: return AttributeType.IntegerType;
                case SchemaAttributeType.Float: case SchemaAttributeType.Double: case SchemaAttributeType.Decimal: case SchemaAttributeType.Currency: case SchemaAttributeType.DecimalType:
                    return AttributeType.DecimalType;
                case SchemaAttributeType.Date: case SchemaAttributeType.DateTime: case SchemaAttributeType.Time: return AttributeType.DateTimeType;
                case SchemaAttributeType.Boolean: case SchemaAttributeType.Bit: return AttributeType.BooleanType;
                case SchemaAttributeType.Guid: case SchemaAttributeType.ID: return AttributeType.GuidType;
                case SchemaAttributeType.ExpressionGuid: return AttributeType.ExpressionGuid;
                case SchemaAttributeType.VirtualRelationEnd: return AttributeType.VirtualRelationEnd;
                case SchemaAttributeType.Blob: case SchemaAttributeType.VarBinary: case SchemaAttributeType.VariableBinary: return AttributeType.ByteArray;
                case SchemaAttributeType.ChoiceType: return AttributeType.ChoiceType;
                default: return AttributeType.InvalidType;
            }
        }
    }
}
