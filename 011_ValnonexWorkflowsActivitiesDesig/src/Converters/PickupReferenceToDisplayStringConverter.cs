/*
 * A single PickupReference uses its own ToString; a list goes through the base Join, which calls
 * Display again for each item and drops empty results.
 */
using System.Collections;
using Valnonex.Workflows.Activities.Common.Data;

namespace Valnonex.Workflows.Activities.Design.Converters
{
    /// <summary>Shows picked pick-list values, e.g. "Open, Closed".</summary>
    public class PickupReferenceToDisplayStringConverter : DisplayConverterBase
    {
        protected override string Display(object value)
        {
            if (value is PickupReference pickup)
                return pickup.ToString();
            // A string is an IEnumerable too, so this check keeps it from being split into
            // characters.
            if (value is IEnumerable list && !(value is string))
                return Join(list);
            return value?.ToString();
        }
    }
}
