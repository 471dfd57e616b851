// Stand-in for the application platform: the record of a computer object (type SPSComputerType).
using Valnonex.Persistence.Contracts;

namespace Valnonex.AssetManager.BizLogic.Entities
{
    public class ComputerRecord : DbRecord
    {
    }
}
