namespace Valnonex.Pandora.Contracts
{
    /// <summary>
    /// Result from the entity store query.
    /// </summary>
    public class EntityFragmentResult
    {
        
        /// <summary>
        /// Fragmentbeschreibungen, in welchen alle benötigten Informationen an den DataBinding-Store gesendet werden.
        /// </summary>
        public EntityFragment[] Fragments { get; set; }

        /// <summary>
        /// Die Entität auf welche zugegriffen wird.
        /// </summary>
        /// <value>
        /// Zeichenkette
        /// </value>
        public string EntityClass { get; set; }
    }
}
