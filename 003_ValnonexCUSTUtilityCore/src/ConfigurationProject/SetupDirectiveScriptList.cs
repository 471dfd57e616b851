/*
 * Collects setup scripts, builds entries from raw content with Before and Powershell as defaults,
 * and exports an empty list as null.
 */
using System.Collections.Generic;
using System.Linq;
using Valnonex.Contracts.Common.ConfigurationProject;

namespace Valnonex.CUSTUtility.Core.ConfigurationProject
{
    public class SetupDirectiveScriptList : List<SetupDirectiveScriptInfo>
    {
        /// <summary>
        /// The typed properties store order and kind as integers in the base class's fields.
        /// </summary>
        public void Add(string content, SetupDirectiveScriptInstallationTypes order = SetupDirectiveScriptInstallationTypes.Before, SetupDirectiveScriptTypes kind = SetupDirectiveScriptTypes.Powershell)
            => Add(new SetupDirectiveScript { Content = content, ScriptKind = kind, ScriptOrder = order });

        public SetupDirectiveScriptInfo[] ToArrayOrNull() => this.Any() ? this.ToArray() : null;

        /// <summary>
        /// Returns the same instance, not a copy, when the list has any items.
        /// </summary>
        public SetupDirectiveScriptList EmptyToNull() => this.Any() ? this : null;
    }
}
