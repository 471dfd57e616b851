/*
 * Declares the lookup from one configuration project change to the generator that writes its
 * package scripts.
 */
using System;
using Valnonex.Hosting.Contracts;
using Valnonex.Pandora.BizLogic.ConfigurationProject.DataChanges;
using Valnonex.Pandora.BizLogic.ConfigurationProject.Layout;
using Valnonex.Pandora.BizLogic.ConfigurationProject.Layout.Exporter;
using Valnonex.Pandora.BizLogic.ConfigurationProject.Schema;
using Valnonex.Pandora.Contracts.ConfigurationProject;
using Valnonex.Persistence.Contracts;

namespace Valnonex.Pandora.BizLogic.ConfigurationProject.ScriptGeneration
{
    public interface IScriptGeneratorFabric
    {
        /// <summary>
        /// The generator returned is IDisposable through IScriptGeneratorBase, so the caller
        /// disposes it when done.
        /// </summary>
        IScriptGeneratorBase GetScriptGenerator(IConfigurationProjectChange change);
    }
}
