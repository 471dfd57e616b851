/*
 * Describes a generic change set: added items of T, modifications as nested string-keyed
 * dictionaries, and removed entries as strings.
 */
using System.Collections.Generic;

namespace Valnonex.Pandora.Contracts.ObjectsDiff
{
    public interface IObjectChange<T>
    {
        T[] Added { get; set; }
        Dictionary<string, Dictionary<string, object>> Modified { get; set; }
        string[] Removed { get; set; }
    }
}
