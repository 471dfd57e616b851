using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using Valnonex.DWP.Workflows.Contracts.DataContracts.Validation;
using Valnonex.DWP.Workflows.Contracts.Services;
using Valnonex.Hosting.Contracts;

namespace Valnonex.DWP.Workflows.BizLogic.Validation
{
    /// <summary>
    /// Base class for validator model providers.
    /// </summary>
    /// <typeparam name="TModel">The type of the model.</typeparam>
    public abstract class ValidatorModelProviderBase<TModel> : IValidatorModelProvider<TModel> where TModel : class
    {
        /// <summary>
        /// The resolver
        /// </summary>
        protected readonly IDependencyResolver Resolver;

        /// <summary>
        /// The localization service
        /// </summary>
        protected readonly ILocalizationService LocalizationService;

        /// <summary>
        /// Validates the specified model.
        /// </summary>
        /// <param name="model">The model.</param>
        /// <param name="validationContext">The validation context.</param>
        /// <returns>IEnumerable&lt;ValidationResult&gt;.</returns>
        public abstract IEnumerable<ValidationResult> Validate(TModel model, ValidationContext validationContext);

        /// <summary>
        /// The localization service is resolved once when the provider is built, not for each
        /// validation.
        /// </summary>
        protected ValidatorModelProviderBase(IDependencyResolver resolver)
        {
            Resolver = resolver;
            LocalizationService = resolver.Get<ILocalizationService>();
        }

        /// <summary>
        /// Validates the specified model.
        /// </summary>
        /// <param name="model">The model.</param>
        /// <param name="validationContext">The validation context.</param>
        /// <returns>IEnumerable&lt;ValidationResult&gt;.</returns>
        public IEnumerable<ValidationResult> Validate(object model, ValidationContext validationContext)
        {
            // A model of the wrong type arrives as null in the typed overload rather than raising
            // a cast error.
            return Validate(model as TModel, validationContext);
        }

        /// <summary>
        /// Runs the validation.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <typeparam name="TValidator"></typeparam>
        /// <param name="validators">The validators.</param>
        /// <param name="action">The action.</param>
        protected void RunValidation<T, TValidator>(List<TValidator> validators, Action<TValidator> action)
        {
            if (action == null)
            {
                return;
            }

            // A validator is picked when the first generic argument of its direct base type equals
            // T; a validator that derives through an extra class level, or is not generic, never
            // matches.
            var filteredValidators = validators.Where(a => a.GetType().BaseType?.GenericTypeArguments?.FirstOrDefault() == typeof(T));
            foreach (var validator in filteredValidators)
            {
                action(validator);
            }
        }
    }
}
