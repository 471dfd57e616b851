using System;
using System.Collections.Generic;

namespace Valnonex.Pandora.BizLogic.ConfigurationProject.ScriptGeneration
{
    /// <summary>Writes the package scripts of one change.</summary>
    public interface IScriptGeneratorBase : IDisposable
    {
        /// <summary>The install scripts of the change.</summary>
        IEnumerable<SchemaChangeScript> GetScripts();

        /// <summary>The scripts that undo the change.</summary>
        IEnumerable<SchemaChangeScript> GetUninstallScripts();

        /// <summary>Scripts that run after all others.</summary>
        IEnumerable<SchemaChangeScript> GetFinalScripts();

        /// <summary>Fills the change's Creates and DependsOn.</summary>
        void CalcDependencies();
    }
}
