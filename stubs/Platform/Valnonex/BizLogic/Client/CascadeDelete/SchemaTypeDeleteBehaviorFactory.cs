// Stand-in for the application platform: finds the delete behaviour registered for a schema type.
using System;
using System.Linq;
using talnerex.SPS.DataLayer;
using Valnonex.Hosting.Contracts;
using Valnonex.Persistence.Contracts;

namespace Valnonex.BizLogic.Client.CascadeDelete
{
    public class SchemaTypeDeleteBehaviorFactory
    {
        private readonly IDependencyResolver _resolver;

        public SchemaTypeDeleteBehaviorFactory(IDependencyResolver resolver)
        {
            _resolver = resolver;
        }

        /// <summary>The first delete behaviour registered for the type (null when none is).</summary>
        public SchemaTypeDeleteBehavior GetSchemaTypeDeleteBehavior(Guid typeId) =>
            CascadeDeleteOperation.Behaviors(_resolver.Get<IEntityBehaviorProvider>(), SPSDataEngineSchemaReader.TypeGetNameFromID(typeId)).FirstOrDefault();
    }
}
