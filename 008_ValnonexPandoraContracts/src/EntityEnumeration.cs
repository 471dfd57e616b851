namespace Valnonex.Pandora.Contracts
{
    /// <summary>
    /// Entity enumeration
    /// </summary>
    public class EntityEnumeration
    {
        /// <summary>
        /// Enumeration property name
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Selectable enumeration values
        /// </summary>
        public EntityEnumerationValue[] Values { get; set; }
    }
}
