using System.Collections.Generic;
using Valnonex.UEMConsole.Domain.Models;

namespace Valnonex.UEMConsole.Contracts.Services
{
    /// <summary>
    /// Assignment groups in one store (the service store or the distribution server).
    /// </summary>
    public interface IAssignmentGroupService
    {
        UEMAssignmentGroupDomain Get(string id);

        UEMAssignmentGroupDomain GetByName(string name);

        IEnumerable<UEMAssignmentGroupDomain> GetAll();

        void Insert(UEMAssignmentGroupDomain item);

        void Update(UEMAssignmentGroupDomain item);

        void Delete(string id);
    }
}
