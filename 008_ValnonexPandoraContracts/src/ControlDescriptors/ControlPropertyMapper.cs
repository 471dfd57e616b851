/*
 * Editor settings that add a string-to-string mapping schema to the inherited Type and
 * BindingType.
 */
using System.Collections.Generic;

namespace Valnonex.Pandora.Contracts.ControlDescriptors
{
    public class ControlPropertyMapper : ControlPropertyEditor
    {
        public Dictionary<string, string> MappingSchema { get; set; }
    }
}
