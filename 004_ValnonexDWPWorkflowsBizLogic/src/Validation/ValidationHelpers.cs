/*
 * ChangeScope creates a validation context for a different object while carrying over the service
 * container and the items of the current one. Nested validators therefore still see values such as
 * "FlowAction" or "FlowDocument" after the scope moves to an action or a property.
 */
using Valnonex.DWP.Workflows.Contracts.Services;
using Valnonex.Hosting.Contracts;
using System.ComponentModel.DataAnnotations;
using Valnonex.DWP.Workflows.Contracts.Schema;

namespace Valnonex.DWP.Workflows.BizLogic.Validation
{
    public static class ValidationHelpers
    {
        /// <summary>
        /// Changes the scope.
        /// </summary>
        /// <param name="validationContext">The service provider item.</param>
        /// <param name="validatableObject">The validatable object.</param>
        /// <param name="resolver">The resolver.</param>
        /// <returns>ValidationContext.</returns>
        public static ValidationContext ChangeScope(this ValidationContext validationContext, object validatableObject, IDependencyResolver resolver = null)
        {
            // validatableObject must be non-null, because its runtime type name becomes
            // MemberName.
            var context = new ValidationContext(validatableObject, validationContext.ServiceContainer, validationContext.Items)
            {
                DisplayName = "validatableObject",
                MemberName = validatableObject.GetType().Name
            };

            // Without a resolver, lookups fall back to the carried-over service container. With
            // one, this mapping takes over, and it matches DocumentValidator.CreateContext, so
            // changes to one should be mirrored in the other.
            if (resolver != null)
            {
                context.InitializeServiceProvider(type =>
                    type == typeof(IFlowActionService)
                        ? resolver.Get<IFlowActionService>()
                        : type == typeof(IFlowService)
                            ? resolver.Get<IFlowService>()
                            : type == typeof(ISchemaAttributeService)
                                ? resolver.Get<ISchemaAttributeService>()
                                : type == typeof(ISchemaExpressionService)
                                    ? resolver.Get<ISchemaExpressionService>()
                                    : resolver.Get(type));
            }

            return context;
        }
    }
}
