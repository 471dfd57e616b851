namespace Valnonex.Pandora.Contracts.Export
{
    /// <summary>
    /// Values of ExternalReference.Operation: a conflict left to resolve (the default), or one the
    /// project chose to hide.
    /// </summary>
    public static class ConflictExportOperation
    {
        public const int Resolve = 0;
        public const int ApplyHide = 1;
    }
}
