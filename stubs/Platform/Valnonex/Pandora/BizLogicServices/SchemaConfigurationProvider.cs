// Stand-in for the application platform: the schema settings, read from the settings (CustomizationPrefix, ReferenceDbConnection).
namespace Valnonex.Pandora.BizLogicServices
{
    public class SchemaConfigurationProvider : ISchemaConfigurationProvider
    {
        public string GetCustomizationPrefix() => Stubs.StubSettings.Get("CustomizationPrefix", "Custom");

        public bool HasReferenceDb() => !string.IsNullOrEmpty(Stubs.StubSettings.Get("ReferenceDbConnection"));
    }
}
