/*
 * Declares how component files and service addresses are located: the bin folder for a component
 * type under a base folder, and a service URI built from a server name and a relative URL,
 * optionally with a scheme.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Valnonex.ServiceRepository.Contracts;
using Valnonex.ServiceRepository.Contracts.DataContracts;
using Valnonex.ServiceRepository.Contracts.Components.Monitoring;
using Valnonex.ServiceRepository.Contracts.Workflows;

namespace Valnonex.ServiceRepository.Contracts.Components
{
    public interface IComponentPathProvider
    {
        string GetBinDirectoryForType(string baseFolder, ComponentType componentType);
        Uri GetServiceRelativeUri(string serverName, string relativeUrl);
        Uri GetServiceRelativeUri(string serverName, string scheme, string relativeUrl);
    }
}
