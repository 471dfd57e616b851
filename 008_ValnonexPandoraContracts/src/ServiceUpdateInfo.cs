/*
 * Summarizes the changes to one service and its operations during an update, with flags for
 * created, updated and deleted. Create turns a ServiceInfoEx into this form by mapping each
 * operation descriptor to an OperationUpdateInfo. ObjectLink builds a link object from the id and
 * name.
 */
#nullable disable
using Valnonex.Contracts.Common;
using System;
using System.Collections.Generic;
using System.Linq;

#nullable disable
namespace Valnonex.Pandora.Contracts
{
    public class ServiceUpdateInfo
    {
        public Guid Id { get; set; }

        public ObjectInfo ObjectLink
        {
            get
            {
                // Built anew on each read like OperationUpdateInfo.ObjectLink, but with a
                // different fixed entity type string.
                ObjectInfo objectLink = new ObjectInfo()
                {
                    Id = this.Id
                };
                ((ObjectDescriptor) objectLink).DisplayString = this.Name;
                ((ObjectDescriptor) objectLink).EntityType = "PLSLServiceTypeWebAPI";
                return objectLink;
            }
        }

        public bool Created { get; set; }

        public bool Updated { get; set; }

        public bool Deleted { get; set; }

        public bool NotDeleted => !this.Deleted;

        public string Name { get; set; }

        public List<OperationUpdateInfo> Operations { get; set; }

        public string Documentation { get; set; }

        public static ServiceUpdateInfo Create(ServiceInfoEx info)
        {
            // Id comes from ObjectId, not from the service's own Id, and a null Operations gives a
            // null list rather than an empty one. Each operation's ActionName becomes Name and
            // HttpMethod becomes Type, while the flags stay false and the proxy fields null.
            return new ServiceUpdateInfo()
            {
                Name = info.Name,
                Id = info.ObjectId,
                Documentation = info.Documentation,
                Operations = info.Operations?.Select(s => new OperationUpdateInfo()
                {
                    Id = s.Id,
                    Name = s.ActionName,
                    Type = s.HttpMethod,
                    Documentation = s.Documentation,
                    RouteTemplate = s.RouteTemplate
                }).ToList()
            };
        }
    }
}
