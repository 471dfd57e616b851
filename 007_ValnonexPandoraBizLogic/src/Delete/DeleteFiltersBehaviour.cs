/*
 * Filter delete behavior that defines no related-object mappers and no related-object lookup;
 * deleting filters gets only the base class's display-string capture and change-observer
 * notification.
 */
using Valnonex.BizLogic.Client.CascadeDelete;
using Valnonex.Common;
using Valnonex.DataLayer.Common;
using Valnonex.DataLayer.Persistence;
using Valnonex.Hosting.Contracts;
using Valnonex.Hosting.Contracts.DependencyHandling;
using talnerex.SPS.DataLayer;
using talnerex.SPS.DataLayer.Command;

namespace Valnonex.Pandora.BizLogic.Delete
{
    public class DeleteFiltersBehaviour : CommonSolutionBuilderDeletBehavior
    {
        public DeleteFiltersBehaviour(IDependencyResolver dependencyResolver) : base(dependencyResolver)
        {

        }

        public override DeleteObjectRelatedObjectsMapper[] GetRelatedObjectMappers()
        {
            return new DeleteObjectRelatedObjectsMapper[]
            {
                
            };
        }
    }
}
