/*
 * Holds one transformed value as an IValueTransformation; the value is fixed at construction.
 */
namespace Valnonex.DWP.Workflows.BizLogic.ValueTransformation
{
	using Valnonex.DWP.Workflows.Contracts.Transformation;

	public class ValueTransformation : IValueTransformation
	{
		public ValueTransformation(object value) => this.Value = value;

		public object Value { get; }
	}
}
