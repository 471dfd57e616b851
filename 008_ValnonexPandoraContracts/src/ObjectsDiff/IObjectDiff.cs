/*
 * Declares a settable change flag and a dictionary of changes keyed by string.
 */
using System.Collections.Generic;

namespace Valnonex.Pandora.Contracts.ObjectsDiff
{
    public interface IObjectDiff
    {
        bool HasChanges { get; set; }
        Dictionary<string, object> Changes { get; set; }
    }
}
