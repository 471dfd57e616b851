using System;
using Valnonex.UEMConsole.Domain.Models.Empirum;

namespace Valnonex.UEMConsole.Domain.Models
{
    /// <summary>
    /// The module's settings, a fragment of the global configuration object.
    /// </summary>
    public class UEMSettingsDomain
    {
        public Guid ServiceStoreSysObjectId { get; set; }

        public Guid ServiceStoreBaseId { get; set; }

        public bool IsMerged { get; set; }

        public EmpirumSettingsDomain EmpirumSettings { get; set; }

        public EmpirumWebConsoleOptionsDomain EmpirumWebConsoleOptions { get; set; }
    }
}
