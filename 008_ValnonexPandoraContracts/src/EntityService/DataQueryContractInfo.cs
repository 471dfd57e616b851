using Valnonex.Services.Description.Contracts;
using System;

namespace Valnonex.Pandora.Contracts.EntityService
{
    /// <summary>
    /// Serviceverwaltungs-Informationen zu der Entität im Repository
    /// </summary>
    public class DataQueryContractInfo : ContractInfo
    {
        /// <summary>
        /// Tag im Repository
        /// </summary>
        public Guid Tag { get; set; }
    }
}
