/*
 * Declares the designer's lookups: fragment ids, schema descriptors and items, pickup
 * value-to-text maps, static pickup references, and id/display-string pairs for fragments and
 * objects.
 */
using System;
using System.Collections.Generic;
using Valnonex.Workflows.Activities.Common.Data;

namespace Valnonex.DWP.Workflows.Contracts
{
    /// <summary>Reads pickups, fragments and display strings for the designer.</summary>
    public interface IWdDbHelper
    {
        bool TryGetFragmentId(string className, Guid id, out Guid fragmentId);
        SchemaObjectDescriptor GetObjectDescriptor(string schemaName);
        /// <summary>
        /// When the column names are left out, "Value" gives the int keys and "DisplayString" gives
        /// the texts.
        /// </summary>
        Dictionary<int, string> GetPickupData(string pickupName, string valueColumn = "Value", string displayNameColumn = "DisplayString");
        /// <summary>
        /// value is nullable.
        /// </summary>
        StaticPickupReference GetStaticPickupReference(string pickupName, int? value);
        (Guid id, string displayString) GetFragmentDetails(string className, Guid id);
        (Guid id, string displayString) GetObjectDetails(string className, Guid id);
        Valnonex.Persistence.Contracts.SchemaObject GetSchemaItem(string schemaName);
    }
}
