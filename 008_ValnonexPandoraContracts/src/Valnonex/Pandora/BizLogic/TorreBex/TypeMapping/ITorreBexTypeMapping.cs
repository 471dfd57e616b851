/*
 * Supplies type mappings as a dictionary from string keys to string arrays.
 */
using System.Collections.Generic;

namespace Valnonex.Pandora.BizLogic.TorreBex.TypeMapping
{
    public interface ITorreBexTypeMapping
    {
        IDictionary<string, string[]> GetTypeMappings();
    }
}
