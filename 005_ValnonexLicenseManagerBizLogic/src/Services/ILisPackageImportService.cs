namespace Valnonex.LicenseManager.BizLogic.Services
{
    /// <summary>
    /// Imports catalogue (LIS) packages dropped into the inbox folder.
    /// </summary>
    public interface ILisPackageImportService
    {
        void ActivateLisPackageFolderLookup();
    }
}
