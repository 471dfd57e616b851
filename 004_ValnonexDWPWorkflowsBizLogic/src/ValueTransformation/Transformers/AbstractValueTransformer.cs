/*
 * Gives generic value transformers a shared base. Callers first pass a transformation context
 * through InitContext, then call the non-generic Transform. That method runs the typed Transform a
 * subclass supplies and returns its result as an IValueTransformation, wrapping it when needed.
 */
namespace Valnonex.DWP.Workflows.BizLogic.ValueTransformation.Transformers
{
	using System;
	using System.Diagnostics.CodeAnalysis;
	using Valnonex.DWP.Workflows.Contracts;
	using Valnonex.DWP.Workflows.Contracts.Transformation;
	using Valnonex.DWP.Workflows.Contracts.Transformation.Placeholders;
	using Valnonex.DWP.Workflows.Contracts.Xaml.Transformation;

	[SuppressMessage("Microsoft.Design", "CA1063")]
	public abstract class AbstractValueTransformer<T> : IValueTransformer<T>
	{
		protected TransformationContext Context { get; private set; }

		/// <summary>
		/// Returns the same instance, so the context can be set and a Transform call chained on it.
		/// Context stays null until this runs.
		/// </summary>
		public IValueTransformer InitContext(Contracts.Xaml.Transformation.TransformationContext context)
		{
			this.Context = context;
			return this;
		}

		IValueTransformation IValueTransformer.Transform(IValueType valueType, ActivityPropertyInfo propertyInfo, string actionId)
		{
			T result = this.Transform(valueType, propertyInfo, actionId);

			// A result that is already a ValueTransformation is returned as it is instead of being
			// wrapped a second time.
			if (result is ValueTransformation transformation)
			{
				return transformation;
			}
			return new ValueTransformation(result);
		}

		public abstract T Transform(IValueType valueType, ActivityPropertyInfo propertyInfo, string actionId = null);

		public virtual Type ValueType => null;

		public virtual ArgumentPlaceholder Argument { get; protected set; } = null;

		/// <summary>
		/// Starts as the generic argument; a subclass may set another type.
		/// </summary>
		public virtual Type TypeToTransform { get; protected set; } = typeof(T);
	}
}
