/*
 * Adds a reference column's relation details to its member description. After the base description
 * is built, the source key, source schema class, target attribute and cardinality are inserted
 * directly after its first token, plus an IsMtoN flag for many-to-many columns.
 */
using Valnonex.Persistence.Contracts;
using Valnonex.Services.Description;
using Valnonex.Services.Description.Contracts;


namespace Valnonex.Pandora.BizLogic.Help.Descriptors
{
    public class ReferenceColumnDescriptor : MemberDescriptor
    {
        readonly ReferenceColumn _refColumn;

        public ReferenceColumnDescriptor(ReferenceColumn refColumn)
        {
            _refColumn = refColumn;

        }

        public override Newtonsoft.Json.Linq.JToken DescribeMember(IDescribeOptions options)
        {
            var memberDescr = base.DescribeMember(options);
            // The base description must have at least one child token to anchor the insertions.
            var memberTokenValues = memberDescr.First;

            if (_refColumn.IsManyToMany)
            {
                memberTokenValues.AddAfterSelf(new Newtonsoft.Json.Linq.JProperty("IsMtoN", true));
            }
            // Each AddAfterSelf inserts right after the first token, so the final order is the
            // reverse of these calls: RelationCardinality, AttributeTo, ReferenceFrom,
            // AttributeFrom, then IsMtoN.
            memberTokenValues.AddAfterSelf(new Newtonsoft.Json.Linq.JProperty("AttributeFrom", _refColumn.Key));
            memberTokenValues.AddAfterSelf(new Newtonsoft.Json.Linq.JProperty("ReferenceFrom", _refColumn.SchemaClassName));
            memberTokenValues.AddAfterSelf(new Newtonsoft.Json.Linq.JProperty("AttributeTo", _refColumn.ReferenceAttributeName));
            memberTokenValues.AddAfterSelf(new Newtonsoft.Json.Linq.JProperty("RelationCardinality", (int)_refColumn.RelationType));
            return memberDescr;
        }
    }
}
