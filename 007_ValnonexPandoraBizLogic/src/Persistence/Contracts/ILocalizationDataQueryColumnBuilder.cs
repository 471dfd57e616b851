namespace Valnonex.Pandora.Persistence.Contracts
{
    /// <summary>Keeps the localized column set of the data queries in step with the system cultures.</summary>
    public interface ILocalizationDataQueryColumnBuilder
    {
        /// <summary>The cultures (LCIDs) data queries return localized columns for.</summary>
        int[] Cultures { get; }

        /// <summary>Reads the system cultures again.</summary>
        void RebuildLocalizationQueryColumnSet();
    }
}
