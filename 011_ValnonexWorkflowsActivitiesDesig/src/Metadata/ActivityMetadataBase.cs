/*
 * Registers designer metadata by passing a new AttributeTableBuilder to the subclass's
 * RegisterMetadata and adding the finished table to MetadataStore. IsPropertyNull helps subclasses
 * read a model item's property.
 */
using System;
using System.Activities.Presentation.Metadata;
using System.Activities.Presentation.Model;

namespace Valnonex.Workflows.Activities.Design.Metadata
{
	public abstract class ActivityMetadataBase : IRegisterMetadata
	{
		public void Register()
		{
			var builder = new AttributeTableBuilder();
			RegisterMetadata(builder);
			MetadataStore.AddAttributeTable(builder.CreateTable());
		}

		public abstract Type Activity { get; }

		public abstract void RegisterMetadata(AttributeTableBuilder builder);

		protected bool IsPropertyNull(ModelItem modelItem, string propertyName)
		{
			ModelProperty property = modelItem.Properties[propertyName];

			if (property == null)
			{
				// An unknown property name throws here instead of being reported as a null value.
				throw new NotSupportedException("Property '" + propertyName + "' not found");
			}

			return (property.Value?.GetCurrentValue() == null);
		}
	}
}
