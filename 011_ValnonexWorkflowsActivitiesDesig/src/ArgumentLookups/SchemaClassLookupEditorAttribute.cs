#region DESIGNERS

#region [using statements]

using System;
using System.Collections.Generic;
using System.Linq;
using Valnonex.Contracts.Platform.Schema.DataContracts;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.EditorArguments;
using Valnonex.Workflows.Activities.Design.Properties;
using Valnonex.Workflows.Activities.Design.Services;
using Valnonex.WPF.Controls.Lookups;

#endregion

#endregion

namespace Valnonex.Workflows.Activities.Design.ArgumentLookups
{
    /// <summary>
    /// Provides a list or rich searchable dialog for Management Schema DataDefinition selection, activated by the specified attribute.<br/>
    /// To provide/configure a list of Management Schema DataDefinitions lookup to the <br/>
    /// property grid when the user clicks the right-side expansion button of a activity-property, apply this attribute <br/>
    /// to the activity property. Refer the request filter properties to set your desired restrictions. <br/>
    /// </summary>
    /// <seealso cref="AttributeUsageAttribute"/>
    [AttributeUsage(AttributeTargets.Property)]
    internal sealed class SchemaClassLookupEditorAttribute : LookupEditorAttribute
    {
        /// <summary>
        /// Gets / Sets the set of request filter properties to format the list
        /// </summary>
        public DataDefinitionRequestOptions RequestOptions { get; set; }

        /// <summary>
        /// Both display and value are the internal Name, so the property stores the name and
        /// GetSelectedItemFromValue looks the item up by it.
        /// </summary>
        public SchemaClassLookupEditorAttribute()
        {
            ItemTitle = "DataDefinition";
            DisplayNamePath = "Name";
            ValuePath = "Name";
            SearchMode = ItemSearchMode.Offline;

            ItemsProvider = new DefaultItemsProvider(delegate(string searchString)
                {
                    // The server is queried on every search with RequestOptions as set on the
                    // attribute; a failed call gives an empty list.
                    var designServices = SchemaMetadataClient.GetDataDefinitions(startsWith: null, options: RequestOptions);
                    if (!designServices.IsValid)
                        return Enumerable.Empty<object>();

                    // The Name check uses the argument, the DisplayName check uses the captured
                    // searchString; both are the same string here. Name must not be null.
                    Func<SchemaEntryDescriptor, string, bool> predicate = (entry, search) => entry.Name.StartsWith(search, StringComparison.OrdinalIgnoreCase) || (entry.DisplayName != null && entry.DisplayName.StartsWith(searchString, StringComparison.OrdinalIgnoreCase));
                    
                    // Only DataDefinition entries are kept even if the options return other schema
                    // types.
                    var query = designServices.Result.Where(a => a.SchemaType == SchemaType.DataDefinition);
                    // A null search string lists all entries; an empty one also matches all, since
                    // every string starts with "".
                    if (searchString != null)
                        query = query.Where(a => predicate(a, searchString));

                    return query.OrderBy(a => a.Name).ToArray();

                });
            // The star widths give the display name column twice the width of the internal name
            // column.
            DialogColumnMappings = new List<DialogColumnMapping>
            {
                new DialogColumnMapping { Header = "Internal Name", ValuePath = "Name", ColumnWidth = "1*"},
                new DialogColumnMapping { Header = "Name", ValuePath = "DisplayName", ColumnWidth="2*" },
            };

            GetSelectedItemFromValue = delegate(object value)
            {
                // The cast throws if the property value is not a string; a null value is passed on
                // to the lookup.
                string dataDefinitionReference = (string)value;
                var response = SchemaMetadataClient.GetDataDefinitionByName(dataDefinitionReference);

                // An unknown name leaves the dialog without a selected item.
                if (response.Result == null)
                    return null;

                // DisplayName is not copied, so the selected item shows no display name.
                return new SchemaEntryDescriptor
                {
                    Id = response.Result.Id,
                    Description = response.Result.Description,
                    DisplayExpression = response.Result.DisplayExpression,
                    Name = response.Result.Name,
                    SchemaType = SchemaType.DataDefinition
                };
            };
        }
    }
}
