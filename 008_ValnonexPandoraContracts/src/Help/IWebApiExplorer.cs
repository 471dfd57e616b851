using System;
using System.Collections.Generic;
using Valnonex.Services.Description;
using Valnonex.Services.Description.Contracts;

namespace Valnonex.Pandora.Contracts
{
    /// <summary>
    /// Describes the web API services and operations a host offers.
    /// </summary>
    public interface IWebApiExplorer
    {
        /// <summary>
        /// Called for each attribute of a described member, so callers can copy schema data onto
        /// its descriptor.
        /// </summary>
        Action<Attribute, MemberDescriptor> ProcessExternalAttributes { get; set; }

        bool TypeExist(string controllerName, string relativePath, string implementationType, string routeName);

        IEnumerable<ServiceInfo> GetServicesInfo(string controllerName, string relativePath, string implementationType, string routeName);

        ApiDescriptionWrapper GetServiceOperation(string implementationType, string serviceName, string actionName, string routeTemplate, string httpMethod);

        OperationDescriptor GetServiceOperation(ApiDescriptionWrapper apiDescription);
    }
}
