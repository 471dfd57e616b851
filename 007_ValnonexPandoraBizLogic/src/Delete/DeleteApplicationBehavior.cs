/*
 * Application delete behavior that has no related-object mappers and no related-object lookup of
 * its own; it uses only the base class's display-string capture and observer notification.
 */
using Valnonex.BizLogic.Client.CascadeDelete;
using Valnonex.Common;
using Valnonex.Common.Implementation;
using Valnonex.DataLayer.Common;
using Valnonex.DataLayer.Persistence;
using Valnonex.Hosting.Contracts;
using Valnonex.Hosting.Contracts.DependencyHandling;
using Valnonex.Pandora.Contracts;
using Valnonex.Pandora.Contracts.ConfigurationProject;
using Valnonex.Pandora.Persistence.Contracts.ChangeSession;
using Valnonex.Persistence.Contracts;
using talnerex.SPS.DataLayer;

namespace Valnonex.Pandora.BizLogic.Delete
{
    public class DeleteApplicationBehavior : CommonSolutionBuilderDeletBehavior
    {
        public DeleteApplicationBehavior(IDependencyResolver dependencyResolver) : base(dependencyResolver)
        {

        }

        /// <summary>
        /// An empty array means no mapper adds related objects for applications.
        /// </summary>
        public override DeleteObjectRelatedObjectsMapper[] GetRelatedObjectMappers()
        {
            return new DeleteObjectRelatedObjectsMapper[]
            {
                
            };
        }
    }
}
