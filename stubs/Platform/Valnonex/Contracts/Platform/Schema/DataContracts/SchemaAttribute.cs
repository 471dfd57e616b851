// Stand-in for the application platform.
namespace Valnonex.Contracts.Platform.Schema.DataContracts
{
    /// <summary>An attribute of a data definition.</summary>
    public class SchemaAttribute : SchemaEntry
    {
        public AttributeType Datatype { get; set; }
        public int Length { get; set; }
        public bool AllowNull { get; set; }
        public bool HasDefaultValue { get; set; }
        /// <summary>Business state: 2 marks a recommended attribute.</summary>
        public int BizState { get; set; }
        public bool LanguageDependent { get; set; }
        public bool IsPickup { get; set; }
        public SchemaEntryDescriptor PickupDataDefinition { get; set; }
        public string PickupAttributeName { get; set; }
        public string PickupValueDbColumnName { get; set; }
    }
}
