using System.ComponentModel;
using Valnonex.UEMConsole.Domain.Models;

namespace Valnonex.UEMConsole.Contracts.Models.Empirum
{
    /// <summary>
    /// Object types of the Core Service; the description is the type name sent. Spellings of one
    /// type share one value.
    /// </summary>
    public enum EmpirumObjectType
    {
        [Description("Group")]
        Group = 0,
        GROUP = Group,
        [Description("Computer")]
        Computer = 1,
        [Description("Software")]
        Software = 2
    }

    /// <summary>
    /// Addresses of the distribution server's services, from the module settings.
    /// </summary>
    public class EmpirumEndpointPathes
    {
        public string CoreServicePath { get; private set; }

        public static EmpirumEndpointPathes Create(UEMSettingsDomain settings)
        {
            var empirum = settings.EmpirumSettings;
            var protocol = string.IsNullOrWhiteSpace(empirum.Protocol) ? "http" : empirum.Protocol.Trim().ToLower();
            var port = empirum.Port.HasValue ? ":" + empirum.Port.Value : string.Empty;
            return new EmpirumEndpointPathes
            {
                CoreServicePath = string.Format("{0}://{1}{2}/CoreService", protocol, empirum.IP, port)
            };
        }
    }
}
