/*
 * Declares DataAnnotations validators in an untyped form, taking an instance and a model, and a
 * typed form whose contravariant T lets a base-type validator serve derived types.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Valnonex.DWP.Workflows.BizLogic.Validation
{
    public interface IValidator
    {
		IEnumerable<ValidationResult> Validate(object instance, object model, ValidationContext validationContext);
    }

    public interface IValidator<in T> : IValidator
    {
		IEnumerable<ValidationResult> Validate(T instance, ValidationContext validationContext);
    }
}
