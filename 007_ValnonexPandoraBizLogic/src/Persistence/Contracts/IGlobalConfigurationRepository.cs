namespace Valnonex.Pandora.Persistence.Contracts
{
    /// <summary>The localization settings of the global configuration and record counts of classes.</summary>
    public interface IGlobalConfigurationRepository
    {
        /// <summary>The comma separated classes left out of translation ("" when none).</summary>
        string GetLocalizationBlackList();

        /// <summary>The comma separated classes whose data is translated ("" when none).</summary>
        string GetLocalizationClassesList();

        void SetLocalizationClassesList(string classesList);

        /// <summary>The number of rows of a class (0 when it has no table).</summary>
        int GetRecordCount(string className);
    }
}
