/*
 * Reads every row of a named pickup through DataServiceClient and turns each row into a
 * StaticPickupReference of value and display text. The pickup name and filter come from the editor
 * arguments attribute. Missing column names fall back to "Value" and "DisplayString".
 */
using Valnonex.Workflows.Activities.Common.Data;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.EditorArguments;
using Valnonex.Workflows.Activities.Design.Services;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Valnonex.Workflows.Activities.Design.ArgumentEditor.Clients
{
    internal class PickupClient
    {
        private const string _defaultValueColumn = "Value";
        private const string _defaultDisplayColumn = "DisplayString";

        private readonly string _pickupName;
        private readonly string _valueColumn;
        private readonly string _displayColumn;
        private readonly string _where;

        public PickupClient(PickupEditorArgumentsAttribute pickupArguments)
        {
            _pickupName = pickupArguments.PickupClassName;
            _valueColumn = pickupArguments.ValueColumnName ?? _defaultValueColumn;
            _displayColumn = pickupArguments.DisplayStringColumnName ?? _defaultDisplayColumn;
            _where = pickupArguments.Filter;
        }

        public IEnumerable<StaticPickupReference> GetValues()
        {
            var columns = new[] { "Position", _valueColumn, _displayColumn };
            // Distinct drops repeated names. For example, if the value and display columns are
            // both "Value", the list is "Position, Value".
            var columnsList = string.Join(", ", columns.Distinct());
            // The rows are ordered by Position ascending, with 0 and int.MaxValue passed as the
            // range.
            var result = DataServiceClient.GetFragmentList(_pickupName, _where, columnsList, 0, int.MaxValue, "Position, ASC");
            if (result.IsValid == false)
            {
                // An invalid result gives null rather than an empty sequence, so callers must
                // check for null.
                return null;
            }

            // Select is lazy, so rows are mapped as the caller enumerates them. Value keeps the
            // raw cell object, while the display cell is converted to a string.
            return result.Result.Select(r =>
                    new StaticPickupReference
                    {
                        Value = r.Row[_valueColumn],
                        DisplayString = Convert.ToString(r.Row[_displayColumn])
                    }
            );
        }
    }
}
