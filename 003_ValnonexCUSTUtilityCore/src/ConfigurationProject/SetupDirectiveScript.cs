/*
 * Gives a setup script entry typed enum views over the base class's integer script type and
 * installation type fields.
 */
using Valnonex.Contracts.Common.ConfigurationProject;
using Newtonsoft.Json;
using System.Runtime.Serialization;
using Valnonex.Contracts.Common;

namespace Valnonex.CUSTUtility.Core.ConfigurationProject
{
    public class SetupDirectiveScript : SetupDirectiveScriptInfo
    {
        /// <summary>
        /// Kept out of JSON and data contracts, so only the integer is written. The cast does no
        /// range check.
        /// </summary>
        [JsonIgnore]
        [IgnoreDataMember]
        public SetupDirectiveScriptTypes ScriptKind { get => (SetupDirectiveScriptTypes)this.ScriptType; set => this.ScriptType = (int)value; }

        [JsonIgnore]
        [IgnoreDataMember]
        public SetupDirectiveScriptInstallationTypes ScriptOrder { get => (SetupDirectiveScriptInstallationTypes)this.ScriptInstallationType; set => this.ScriptInstallationType = (int)value; }
    }
}
