using Valnonex.Contracts.Common.Data;

namespace Valnonex.ServiceRepository.BizLogic.Persistence
{
    /// <summary>
    /// The data reader service the repository registers for the host.
    /// </summary>
    public class DataReaderProvider : IDataReaderProvider
    {
    }
}
