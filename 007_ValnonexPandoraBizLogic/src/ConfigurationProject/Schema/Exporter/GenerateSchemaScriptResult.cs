/*
 * Adds no members to GenerateScriptResultBase; it only gives schema script results a type of their
 * own.
 */
using System.Diagnostics.CodeAnalysis;
using Valnonex.Pandora.BizLogic.ConfigurationProject.ScriptGeneration;

namespace Valnonex.Pandora.BizLogic.ConfigurationProject.Schema.Exporter
{
    public class GenerateSchemaScriptResult : GenerateScriptResultBase
    {
   
    }
}
