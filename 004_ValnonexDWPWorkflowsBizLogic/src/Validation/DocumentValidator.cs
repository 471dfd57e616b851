/*
 * Turns a DocumentValidationContext into document validation results. Validate obtains a validator
 * model provider from the factory for the target and its flow document, then CreateContext builds
 * a DataAnnotations ValidationContext around that provider. The context carries the target, flow
 * document, flow action and property name as items, and its service lookups go through the
 * dependency resolver. After the provider runs, ConvertResults keeps only the failures that are
 * DocumentActionValidationResult instances.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using Valnonex.DWP.Workflows.Contracts.DataContracts.Validation;
using Valnonex.DWP.Workflows.Contracts.Document;
using Valnonex.DWP.Workflows.Contracts.Schema;
using Valnonex.DWP.Workflows.Contracts.Services;
using Valnonex.Hosting.Contracts;
using Valnonex.DWP.Workflows.Contracts;

namespace Valnonex.DWP.Workflows.BizLogic.Validation
{
    public class DocumentValidator : IDocumentValidator
    {
        #region Fields

        /// <summary>
        /// The dependency resolver
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        private readonly IDependencyResolver _resolver;

        /// <summary>
        /// The validator model provider factory
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        private readonly IValidatorModelProviderFactory _validatorModelProviderFactory;
        #endregion

        #region Constructor(s)

        public DocumentValidator(IDependencyResolver resolver, IValidatorModelProviderFactory validatorModelProviderFactory)
        {
            _resolver = resolver;
            _validatorModelProviderFactory = validatorModelProviderFactory;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Validates the specified context.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <returns>IEnumerable&lt;IDocumentValidationResult&gt;.</returns>
        public IEnumerable<IDocumentValidationResult> Validate(DocumentValidationContext context)
        {
            var validatableObject = context.ValidationTarget;

            // With no target, the method returns an empty sequence before the factory is called,
            // so no provider is created.
            if (validatableObject == null)
            {
                return Array.Empty<IDocumentValidationResult>();
            }

            // Providers read these string keys back by the same names;
            // FlowActionPropertyValidatorProvider reads "FlowAction", for example. Renaming a key
            // here makes those TryGetValue lookups quietly find nothing instead of failing.
            var validationAdditionalValues = new Dictionary<object, object>
            {
                { "ValidationTarget", validatableObject },
                { "FlowDocument", context.FlowDocument },
                { "FlowAction", context.FlowAction },
                { "PropertyTechnicalName", context.PropertyTechnicalName }
            };

            // The factory chooses the provider from both the target and the flow document, so the
            // same kind of target may be validated differently depending on its document.
            var validator = _validatorModelProviderFactory.Create(validatableObject, context.FlowDocument);
            var validationContext = CreateContext(validator, validationAdditionalValues);
            var validationResults = validator.Validate(validatableObject, validationContext);

            // ConvertResults is an iterator, so its filtering runs only when the caller enumerates
            // the returned sequence, and it runs again on each enumeration.
            return ConvertResults(validationResults);
        }

        /// <summary>
        /// Creates the validation context.
        /// </summary>
        /// <param name="validatorModelProvider">The validator model provider.</param>
        /// <param name="items">The items.</param>
        /// <returns>ValidationContext.</returns>
        private ValidationContext CreateContext(IValidatorModelProvider validatorModelProvider, IDictionary<object, object> items = null)
        {
            // The context's object instance is the provider, not the validated target; nested
            // validators reach the target through the "ValidationTarget" item or through
            // ChangeScope.
            var validationContext = new ValidationContext(validatorModelProvider, items)
            {
                DisplayName = "validatorModelProvider",
                MemberName = validatorModelProvider.GetType().Name
            };

            // Four service interfaces are resolved through the generic Get<T>, and every other
            // type goes through the non-generic Get(type). ChangeScope in ValidationHelpers uses
            // the same mapping, so the two should be changed together.
            validationContext.InitializeServiceProvider(type =>
                type == typeof(IFlowActionService)
                    ? _resolver.Get<IFlowActionService>()
                    : type == typeof(IFlowService)
                        ? _resolver.Get<IFlowService>()
                        : type == typeof(ISchemaAttributeService)
                            ? _resolver.Get<ISchemaAttributeService>()
                            : type == typeof(ISchemaExpressionService)
                                ? _resolver.Get<ISchemaExpressionService>()
                                : _resolver.Get(type));

            return validationContext;
        }

        /// <summary>
        /// Converts the results.
        /// </summary>
        /// <param name="results">The results.</param>
        /// <returns>IEnumerable&lt;IDocumentValidationResult&gt;.</returns>
        private static IEnumerable<IDocumentValidationResult> ConvertResults(IEnumerable<ValidationResult> results)
        {
            // ValidationResult.Success is null, so this drops passing entries. Failures of any
            // type other than DocumentActionValidationResult are dropped too and never reach the
            // caller.
            foreach (var result in results.Where(r => r != ValidationResult.Success))
            {
                if (result is DocumentActionValidationResult actionValidationResult)
                {
                    yield return actionValidationResult;
                }
            }
        }

        #endregion
    }
}
