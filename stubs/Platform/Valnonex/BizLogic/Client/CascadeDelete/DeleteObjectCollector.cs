// Stand-in for the application platform: collects the objects a delete takes along, without deleting (see CascadeDeleteOperation).
using System.Collections.Generic;
using System.Linq;
using Valnonex.Hosting.Contracts;

namespace Valnonex.BizLogic.Client.CascadeDelete
{
    public class DeleteObjectCollector
    {
        public DeleteObjectCollector(IDependencyResolver resolver)
        {
            Resolver = resolver;
        }

        protected IDependencyResolver Resolver { get; }

        /// <summary>The objects given and all objects their delete behaviours take along.</summary>
        public virtual DeleteObjectInfo[] CollectAffectedObjects(IList<DeleteObjectInfo> objects) =>
            CascadeDeleteOperation.Collect(objects).ToArray();
    }
}
