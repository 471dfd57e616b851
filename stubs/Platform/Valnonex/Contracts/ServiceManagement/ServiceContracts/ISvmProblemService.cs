// Stand-in for the application platform.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using talnerex.SPS.Contracts.ServiceManager.DataContracts;
using Valnonex.Contracts.Platform.Data;

namespace Valnonex.Contracts.ServiceManagement.ServiceContracts
{
    public interface ISvmProblemService
    {
    }
}
