/*
 * Reads boolean settings keyed by language: a user's language selection built from the given
 * defaults, and the default field configuration.
 */
using System.Collections.Generic;

namespace Valnonex.Pandora.Contracts
{
    public interface ILocalizationSettingsManager
    {
        IDictionary<string, bool> GetUserSelectedLanguages(IDictionary<string, bool> defaultSettings);
        IDictionary<string, bool> GetDefaultFieldsConfiguration();
    }
}
