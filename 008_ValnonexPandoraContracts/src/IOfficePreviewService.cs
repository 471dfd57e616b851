/*
 * Checks whether an Office file can be previewed and returns its preview URL for a host name.
 */
using System;

namespace Valnonex.Pandora.Contracts
{
    public interface IOfficePreviewService
    {
        bool CanPreviewOfficeFile(Guid fileId, string localHostName);

        string GetPreviewOfficeFileUrl(Guid fileId, string localHostName);
    }
}
