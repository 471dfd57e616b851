/*
 * Looks up and stores coordinates as strings keyed by address string.
 */
using System.Collections.Generic;

namespace Valnonex.Pandora.Contracts
{
    public interface IMapService
    {
        Dictionary<string, string> GetCoordinates(string[] addresses);
        void SetCoordinates(Dictionary<string, string> coordinates);
    }
}
