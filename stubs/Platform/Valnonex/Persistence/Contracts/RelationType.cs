// Stand-in for the application platform: the multiplicity of a schema relation.
namespace Valnonex.Persistence.Contracts
{
    public enum RelationType
    {
        OneToMany = 0,
        ManyToMany = 1,
        NtoM = ManyToMany,
        /// <summary>The relation whose referencing end is the class's field (the class points at the other).</summary>
        ReferenceFieldSource = 2,
        /// <summary>The relation whose referenced end is the class's base field (the other class points at it).</summary>
        BaseFieldSource = 3
    }
}
