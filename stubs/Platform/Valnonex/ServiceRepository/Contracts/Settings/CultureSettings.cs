// Stand-in for the application platform: culture settings of the global configuration.
namespace Valnonex.ServiceRepository.Contracts.Settings
{
    public class CultureSettings
    {
        public string AutoTranslateEngine { get; set; }
        public string AutoTranslateService { get; set; }
        public bool AutoTranslateEnabled { get; set; }
        public bool AutoCorrectEnabled { get; set; }
    }
}
