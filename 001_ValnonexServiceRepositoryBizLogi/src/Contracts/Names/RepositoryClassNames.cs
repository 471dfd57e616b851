namespace Valnonex.ServiceRepository.Contracts.Names
{
    /// <summary>
    /// Names of the data classes the repository stores its components in.
    /// </summary>
    public static class RepositoryClassNames
    {
        public const string Component = "PLSLComponentClassBase";
        public const string XamlComponent = "PLSLXamlComponentClassBase";
        public const string XamlComponentVersion = "PLSLXamlComponentClassVersion";
        public const string BinaryComponent = "PLSLBinaryComponentClassBase";
        public const string Category = "PLSLComponentCategoryClassBase";
    }
}
