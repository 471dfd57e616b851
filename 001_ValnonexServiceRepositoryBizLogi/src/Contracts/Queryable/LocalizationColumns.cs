namespace Valnonex.ServiceRepository.Contracts.Queryable
{
    /// <summary>
    /// Columns of the localization ("-CI") tables that hold a resource's values per culture.
    /// </summary>
    public static class LocalizationColumns
    {
        public const string Owner = "Owner";
        public const string Culture = "LCID";
    }
}
