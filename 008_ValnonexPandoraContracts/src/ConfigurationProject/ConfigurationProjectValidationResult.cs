/*
 * Validation outcome made of a validity flag and an error message text.
 */
namespace Valnonex.Pandora.Contracts.ConfigurationProject
{
    public class ConfigurationProjectValidationResult
    {
        public bool IsValid { get; set; }
        public string ErrorMessage { get; set; }
    }
}
