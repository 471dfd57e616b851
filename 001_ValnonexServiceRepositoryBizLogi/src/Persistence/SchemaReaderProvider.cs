using Valnonex.Contracts.Common.Data;

namespace Valnonex.ServiceRepository.BizLogic.Persistence
{
    /// <summary>
    /// The schema reader service the repository registers for the host.
    /// </summary>
    public class SchemaReaderProvider : ISchemaReaderProvider
    {
    }
}
