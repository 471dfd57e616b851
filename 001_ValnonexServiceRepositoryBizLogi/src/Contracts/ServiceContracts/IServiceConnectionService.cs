/*
 * Declares a download of a linked file through a connection id, with the accepted MIME types
 * passed as one string.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Valnonex.ServiceRepository.Contracts;
using Valnonex.ServiceRepository.Contracts.DataContracts;
using Valnonex.ServiceRepository.Contracts.Components.Monitoring;
using Valnonex.ServiceRepository.Contracts.Workflows;

namespace Valnonex.ServiceRepository.Contracts.ServiceContracts
{
    public interface IServiceConnectionService
    {
        Stream FileDownload(string fileLink, Guid connectionId, string supportedMimeTypes);
    }
}
