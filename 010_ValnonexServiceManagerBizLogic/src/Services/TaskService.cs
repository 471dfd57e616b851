/*
 * Declares TaskService as an ITaskService that adds no members.
 */
using Valnonex.Contracts.ServiceManagement.ServiceContracts;

namespace Valnonex.ServiceManager.BizLogic.Services
{
    public class TaskService : ITaskService
    {
    }
}
