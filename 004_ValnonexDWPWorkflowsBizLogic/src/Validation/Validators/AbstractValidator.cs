/*
 * Lets typed validators be called through an untyped entry point. The object overload casts to T
 * and calls the protected overload that takes a model, which by default drops the model and calls
 * the abstract typed Validate.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Valnonex.DWP.Workflows.BizLogic.Validation.Validators
{
	public abstract class AbstractValidator<T> : IValidator<T> where T : class
	{
		public abstract IEnumerable<ValidationResult> Validate(T instance, ValidationContext validationContext);

		protected virtual IEnumerable<ValidationResult> Validate(T instance, object model, ValidationContext validationContext) => this.Validate(instance, validationContext);

		public virtual IEnumerable<ValidationResult> Validate(object instance, object model, ValidationContext validationContext)
		{
			// An instance that is not a T becomes null here instead of throwing.
			return this.Validate(instance as T, model, validationContext);
		}
	}
}
