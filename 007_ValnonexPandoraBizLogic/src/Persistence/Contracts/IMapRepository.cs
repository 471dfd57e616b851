using System.Collections.Generic;

namespace Valnonex.Pandora.Persistence.Contracts
{
    /// <summary>Stored coordinates of addresses.</summary>
    public interface IMapRepository
    {
        /// <summary>The known coordinates of the addresses (unknown addresses are left out).</summary>
        Dictionary<string, string> GetCoordinates(string[] addresses);

        /// <summary>Stores coordinates by address (replacing earlier ones).</summary>
        void SetCoordinates(Dictionary<string, string> coordinates);
    }
}
