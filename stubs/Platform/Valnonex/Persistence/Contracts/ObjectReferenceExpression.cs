// Stand-in for the application platform: where a relation attribute of a class leads.
namespace Valnonex.Persistence.Contracts
{
    public class ObjectReferenceExpression
    {
        /// <summary>The class the relation points at.</summary>
        public string EntityClassName { get; set; }

        /// <summary>The ASQL expression of the relation (Class.Attribute).</summary>
        public string Expression { get; set; }
    }
}
