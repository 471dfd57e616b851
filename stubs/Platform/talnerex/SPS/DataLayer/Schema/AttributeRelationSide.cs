// Stand-in for the application platform: which end of a relation an attribute is (the destination holds the reference).
namespace talnerex.SPS.DataLayer.Schema
{
    public enum AttributeRelationSide
    {
        None = 0,
        Source = 1,
        Destination = 2,
        MultipleWithCreation = 3,
        /// <summary>The end that holds the reference (the relation's left attribute).</summary>
        Left = Destination,
        /// <summary>The end referred to.</summary>
        Right = Source
    }
}
