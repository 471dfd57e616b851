// Stand-in for the application platform: the legacy licence-management engine's steps of a process, in order.
using System.Collections.Generic;

namespace talnerex.LicenseManager.BizLogic.Repository
{
    public class ProcessStepCollection : List<ProcessStep>
    {
    }
}
