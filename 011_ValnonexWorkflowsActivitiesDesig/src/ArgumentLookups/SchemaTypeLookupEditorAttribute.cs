using System;
using System.Collections.Generic;
using System.Linq;
using Valnonex.Contracts.Platform.Schema.DataContracts;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.EditorArguments;
using Valnonex.Workflows.Activities.Design.Services;
using Valnonex.WPF.Controls.Lookups;

namespace Valnonex.Workflows.Activities.Design.ArgumentLookups
{
    /// <summary>
    /// Provides a list or rich searchable dialog for Management Schema ConfigItem selection, activated by the specified attribute.<br/>
    /// To provide/configure a list of Management Schema ConfigItems to the <br/>
    /// property grid when the user clicks the right-side expansion button of a activity-property, apply this attribute <br/>
    /// to the activity property.<br/><seealso cref="SchemaTypeLookupEditorAttribute"/>.
    /// </summary>
    /// <seealso cref="AttributeUsageAttribute"/>
    [AttributeUsage(AttributeTargets.Property)]
    internal sealed class SchemaTypeLookupEditorAttribute : LookupEditorAttribute
    {
        /// <summary>
        /// Gets / Sets the set of request filter properties to format the list
        /// </summary>
        public SchemaTypeLookupEditorAttribute(ConfigurationItemRequestOptions? requestOptions = null)
        {
            // Same lookup shape as the data definition picker, but for configuration item classes;
            // options come through the constructor, not a property.
            ItemTitle = "ConfigurationItem";
            DisplayNamePath = "Name";
            ValuePath = "Name";
            SearchMode = ItemSearchMode.Offline;

            ItemsProvider = new DefaultItemsProvider(delegate(string searchString)
            {
                // Without options a default request object is sent on every search.
                var designServices = SchemaMetadataClient.GetConfigurationItems(requestOptions ?? new ConfigurationItemRequestOptions());
                if (!designServices.IsValid)
                    return Enumerable.Empty<object>();

                // Name is matched against the argument and DisplayName against the captured
                // searchString; entries with a null Name throw here.
                Func<SchemaEntryDescriptor, string, bool> predicate = (entry, search) => entry.Name.StartsWith(search, StringComparison.OrdinalIgnoreCase) || (entry.DisplayName != null && entry.DisplayName.StartsWith(searchString, StringComparison.OrdinalIgnoreCase));

                // Entries of other schema types returned by the server are dropped.
                var query = designServices.Result.Where(a => a.SchemaType == SchemaType.ConfigurationItemClass);
                // A null search string returns every class, sorted by name.
                if (searchString != null)
                    query = query.Where(a => predicate(a, searchString));

                return query.OrderBy(a => a.Name).ToArray();

            });

            DialogColumnMappings = new List<DialogColumnMapping>
            {
                new DialogColumnMapping { Header = "Internal Name", ValuePath = "Name", ColumnWidth = "1*"},
                new DialogColumnMapping { Header = "Name", ValuePath = "DisplayName", ColumnWidth="2*" },
            };

            GetSelectedItemFromValue = delegate(object value)
            {
                // Throws if the stored value is not a string.
                string referenceName = (string) value;
                var response = SchemaMetadataClient.GetConfigurationItemByName(referenceName);

                // Only a null Result is checked; the validity flag of the response is not
                // consulted here.
                if (response.Result == null)
                    return null;

                // DisplayName is not filled, so the preselected item shows only its internal name.
                return new SchemaEntryDescriptor
                {
                    Id = response.Result.Id,
                    Description = response.Result.Description,
                    DisplayExpression = response.Result.DisplayExpression,
                    Name = response.Result.Name,
                    SchemaType = SchemaType.ConfigurationItemClass
                };
            };
        }
    }
}
