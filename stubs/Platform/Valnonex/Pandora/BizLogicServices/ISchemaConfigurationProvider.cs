// Stand-in for the application platform: the schema settings of the installation (customization prefix, reference database).
namespace Valnonex.Pandora.BizLogicServices
{
    public interface ISchemaConfigurationProvider
    {
        /// <summary>The prefix of the names of customer-made schema objects.</summary>
        string GetCustomizationPrefix();

        /// <summary>Whether a reference database is attached to compare the schema with.</summary>
        bool HasReferenceDb();
    }
}
