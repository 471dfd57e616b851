using System;

namespace Valnonex.Contracts.LicenseManagement.ServiceContracts
{
    /// <summary>
    /// The licence library of the catalogue.
    /// </summary>
    public interface ISoftwareLibraryService
    {
        SoftwareLibraryInfo GetLicenseLibrary(Guid softwareObjId);

        byte[] DownloadLibraryDocument(string uri, string fileName);
    }
}
