/*
 * Declares validation of configuration project changes, either for an array at once or one change
 * at a time, each call giving a ConfigurationProjectValidationResult.
 */
namespace Valnonex.Pandora.Contracts.ConfigurationProject
{
    public interface IConfigurationProjectValidation 
    {
        ConfigurationProjectValidationResult ValidateChanges(ConfigurationProjectChange[] changes);
        ConfigurationProjectValidationResult ValidateChange(ConfigurationProjectChange change);
    }
}
