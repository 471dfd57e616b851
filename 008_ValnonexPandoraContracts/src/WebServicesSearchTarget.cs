namespace Valnonex.Pandora.Contracts
{
    /// <summary>
    /// Targets of search webservice operation
    /// </summary>
    public enum WebServicesSearchTarget
    {
        /// <summary>
        /// Values start at 1.
        /// </summary>
        Service = 1,
        ListService = 2,
        DialogService = 3,
        Operation = 4,
    }

}
