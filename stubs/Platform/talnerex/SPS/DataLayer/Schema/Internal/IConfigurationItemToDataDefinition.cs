// Stand-in for the application platform: the link of a type (configuration item) to one of its classes.
namespace talnerex.SPS.DataLayer.Schema.Internal
{
    public interface IConfigurationItemToDataDefinition
    {
        IConfigurationItem ConfigurationItem { get; }

        IDataDefinition RelatedDataDefinition { get; }

        /// <summary>True when an object may hold several rows of the class.</summary>
        bool IsMultiple { get; }
    }
}
