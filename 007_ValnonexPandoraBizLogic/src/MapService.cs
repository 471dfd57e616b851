using Valnonex.Pandora.Contracts;
using Valnonex.Pandora.Persistence.Contracts;
using System.Collections.Generic;

namespace Valnonex.Pandora.BizLogic
{
    /// <summary>Map Service that interfaces Pandora API requests to Data Access layer requests</summary>
    public class MapService : IMapService
    {
        /// <summary>
        /// This service adds no logic of its own, so every rule about which addresses are returned
        /// or stored lives behind this repository.
        /// </summary>
        private readonly IMapRepository _mapRepository;

        /// <summary>Constructor</summary>
        /// <param name="mapRepository">The map repository instance</param>
        public MapService(IMapRepository mapRepository)
        {
            _mapRepository = mapRepository;
        }

        /// <summary>Get coordinates for a set of addresses, fetched from map web services. An address is omitted if it cannot be mapped to coordinates. </summary>
        /// <param name="addresses">Set of addresses</param>
        /// <returns>Set of addresses with coordinates</returns>
        public Dictionary<string, string> GetCoordinates(string[] addresses)
        {
            // The result may hold fewer entries than the input, since addresses that cannot be
            // mapped are left out rather than returned with an empty value.
            return _mapRepository.GetCoordinates(addresses);
        }

        /// <summary>Saves the coordinates</summary>
        /// <param name="coordinates">Dictionary of addresses with coordinates</param>
        public void SetCoordinates(Dictionary<string, string> coordinates)
        {
            // The dictionary is handed over as it is, and keys are addresses and values their
            // coordinates, in the same shape that GetCoordinates returns.
            _mapRepository.SetCoordinates(coordinates);
        }
    }
}
