/*
 * Records what happened to one operation during an update (created, updated or deleted) with its
 * name, method type, route, proxy settings and documentation, and exposes an object link built
 * from its id and name.
 */
#nullable disable
using Valnonex.Contracts.Common;
using System;

#nullable disable
namespace Valnonex.Pandora.Contracts
{
    public class OperationUpdateInfo
    {
        public Guid Id { get; set; }

        public ObjectInfo ObjectLink
        {
            get
            {
                // A new ObjectInfo is built on each read, carrying Id, Name as display string and
                // a fixed entity type string.
                ObjectInfo objectLink = new ObjectInfo()
                {
                    Id = this.Id
                };
                ((ObjectDescriptor) objectLink).DisplayString = this.Name;
                ((ObjectDescriptor) objectLink).EntityType = "PLSLWebServiceOperationType";
                return objectLink;
            }
        }

        public bool Created { get; set; }

        public bool Updated { get; set; }

        public bool Deleted { get; set; }

        public bool NotDeleted => !this.Deleted;

        public string Name { get; set; }

        public string Type { get; set; }

        public string RouteTemplate { get; set; }

        public string ProxyHttpMethod { get; set; }

        public string ProxyRouteTemplate { get; set; }

        public string Documentation { get; set; }
    }
}
