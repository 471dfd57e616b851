namespace Valnonex.ServiceRepository.Contracts.ServiceContracts.PersistenceService
{
    /// <summary>
    /// Names of the data types the repository's components are stored as.
    /// </summary>
    public static class ComponentTypeNames
    {
        public const string XamlComponent = "PLSLXamlComponentType";
        public const string BinaryComponent = "PLSLBinaryComponentType";
        public const string Category = "PLSLComponentCategoryType";
    }
}
