using Valnonex.Persistence.Contracts;

namespace Valnonex.Pandora.BizLogic.ContentWidget.LayoutGenerator
{
	/// <summary>
	/// Extension Class for <see cref="SchemaObject"/> to provide additional information for auto generated Layouts
	/// </summary>
	public class LayoutAttributeSchemaWrapper
	{
		/// <summary>
		/// Wrapped <see cref="SchemaObject"/>
		/// </summary>
		public SchemaObject SchemaObject { get; private set; }
		
		/// <summary>
		/// Boost access to <see cref="AttributeSchema"/> object this property returns
		/// wrapped <see cref="SchemaObject"/> if it is type of <see cref="AttributeSchema"/>,
		/// otherwise <see langword="null"/>
		/// </summary>
		public AttributeSchema Attribute => SchemaObject as AttributeSchema;

		/// <summary>
		/// Boost access to <see cref="RelationSchema"/> object this property returns
		/// wrapped <see cref="SchemaObject"/> if it is type of <see cref="RelationSchema"/>,
		/// otherwise <see langword="null"/>
		/// </summary>
		public RelationSchema Relation => SchemaObject as RelationSchema;

		/// <summary>
		/// Data Definition Name of containing Data Definition
		/// </summary>
		public string DataDefinitionName { get; private set; }

		/// <summary>
		/// Indicates wrapped object as a relation
		/// </summary>
		public bool IsRelation { get; private set; }

		/// <summary>
		/// Wraps an attribute or a relation of one data definition so both can be placed in one
		/// list. IsRelation is fixed here from the runtime type; exactly one of Attribute and
		/// Relation is non-null when the wrapped object is either schema type.
		/// </summary>
		public LayoutAttributeSchemaWrapper(string dataDefinitionName, SchemaObject attribute)
		{
			DataDefinitionName = dataDefinitionName;
			SchemaObject = attribute;
			// Set once, so later code can test IsRelation instead of repeating the type check on
			// every lookup.
			IsRelation = SchemaObject is RelationSchema;
		}
	}
}
