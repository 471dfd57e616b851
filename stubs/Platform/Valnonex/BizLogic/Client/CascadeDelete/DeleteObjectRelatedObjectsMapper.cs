// Stand-in for the application platform: finds the objects a deleted object takes along (or that block it).
namespace Valnonex.BizLogic.Client.CascadeDelete
{
    public class DeleteObjectRelatedObjectsMapper
    {
        /// <summary>ASQL path from the deleted object (type-rooted, e.g. T(Class).Relation) to the related objects.</summary>
        public string RelationExpression { get; set; }
        /// <summary>Related objects found block the delete instead of being deleted.</summary>
        public bool BlockDelete { get; set; }
    }
}
