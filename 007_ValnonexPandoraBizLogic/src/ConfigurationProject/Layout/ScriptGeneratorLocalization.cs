/*
 * Turns one global localization change, held in _change, into install and uninstall scripts.
 * GenerateScripts maps the change's operation to layout change data, passes each item to the
 * layout exporter, and tags every result with a script type and the localization string class
 * name. GenerateUninstallScripts produces a fragment deletion only for inserts of unprotected
 * objects. GetScripts and GetUninstallScripts write each non-blank script into a fresh base-class
 * stream and yield it as a SchemaChangeScript. All four methods are iterators, so no exporter call
 * runs until enumeration.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Valnonex.Pandora.BizLogic.ConfigurationProject.Layout.Exporter;
using Valnonex.Pandora.BizLogic.ConfigurationProject.ScriptGeneration;
using Valnonex.Pandora.Contracts;
using Valnonex.Pandora.Contracts.ConfigurationProject;
using Valnonex.Hosting.Contracts;
using Valnonex.Pandora.Contracts.ConfigurationProject.Layout;

namespace Valnonex.Pandora.BizLogic.ConfigurationProject.Layout
{
    internal class ScriptGeneratorLocalization : ScriptGeneratorBase<ConfigurationProjectGlobalLocalizationChange>
    {
        readonly ILayoutExporter _layoutExporter;

        public ScriptGeneratorLocalization(IDependencyResolver resolver) : base(resolver)
        {
            // Resolved once per generator through the resolver passed to the base class.
            _layoutExporter = DependencyResolver.Get<ILayoutExporter>();
        }

        public override IEnumerable<SchemaChangeScript> GetScripts()
        {
            var generatedScripts = GenerateScripts();
            foreach (var generatedScript in generatedScripts)
            {
                // Exports that produce blank or whitespace-only text yield no script at all.
                if (!string.IsNullOrWhiteSpace(generatedScript.Script.Script))
                {
                    // A new CurrentStream for each script keeps the yielded scripts from sharing
                    // one stream.
                    InitNewStream();
                    var writer = new StreamWriter(CurrentStream);
                    writer.Write(generatedScript.Script.Script);
                    // The writer is flushed but not disposed, because disposing a StreamWriter
                    // would close CurrentStream before the consumer reads it.
                    writer.Flush();

                    yield return new SchemaChangeScript(
                        CurrentStream,
                        generatedScript.ScriptType,
                        generatedScript.ScriptName,
                        SchemaScriptMode.None,
                        ChangeObjectType.SoBuObject);
                }
            }
        }

        public override IEnumerable<SchemaChangeScript> GetUninstallScripts()
        {
            var generatedScripts = GenerateUninstallScripts();
            foreach (var generatedScript in generatedScripts)
            {
                // Same filtering and stream handling as GetScripts, applied to the uninstall
                // results.
                if (!string.IsNullOrWhiteSpace(generatedScript.Script.Script))
                {
                    InitNewStream();
                    var writer = new StreamWriter(CurrentStream);
                    writer.Write(generatedScript.Script.Script);
                    writer.Flush();

                    yield return new SchemaChangeScript(
                        CurrentStream,
                        generatedScript.ScriptType,
                        generatedScript.ScriptName,
                        SchemaScriptMode.None,
                        ChangeObjectType.SoBuObject);
                }
            }
        }

        /// <summary>
        /// This change type computes no dependencies.
        /// </summary>
        protected override void CalcDependenciesInternal()
        {

        }

        internal IEnumerable<(GenerateScriptResultBase Script, SchemaScriptType ScriptType, string ScriptName)> GenerateScripts()
        {
            // ObjectId is nullable; GetValueOrDefault keeps a missing id from throwing here.
            var localizationObj = new EntityFragment
            {
                EntityType = LayoutObjectHelper.PdrLocalizationStringClass,
                Id = _change.ObjectId.GetValueOrDefault()
            };

            //1) generate insert scripts for localization strings
            LayoutChangeData[] changeData;
            switch (_change.Operation)
            {
                case ConfigurationProjectChangeOperation.Insert:
                    changeData = new LayoutChangeData[]
                    {
                        _layoutExporter.GenerateCreateFragmentsChange(new EntityFragment[] {localizationObj}),
                    };
                    break;
                case ConfigurationProjectChangeOperation.Delete:
                    // Built directly rather than through the exporter; its ScriptType makes these
                    // scripts Post.
                    changeData = new LayoutChangeData[]
                    {
                        new LayoutChangeDataDeleteFragments {FragmentToDelete = new[] {localizationObj}}
                    };
                    break;
                // An update exports twice for the same string id, localization first and then
                // localization strings, in this order.
                case ConfigurationProjectChangeOperation.Update:
                    changeData = new LayoutChangeData[]
                    {
                        new LayoutChangeDataUpdateLocalization
                        {
                            LocalizationStrIds = new Guid[] {localizationObj.Id}
                        },
                        new LayoutChangeDataUpdateLocalizationStrings
                        {
                            LocalizationStrIds = new Guid[] {localizationObj.Id}
                        }
                    };
                    break;
                default:
                    // Because the method is an iterator, this surfaces only on first enumeration,
                    // not at the call.
                    throw new ArgumentOutOfRangeException();
            }

            foreach (var data in changeData)
            {
                foreach (var scriptData in _layoutExporter.ExportLayoutChanges(data))
                {
                    // Every script carries the class name as its script name, whatever the
                    // operation; the type comes from each change item.
                    yield return (scriptData, data.ScriptType, LayoutObjectHelper.PdrLocalizationStringClass);
                }
            }
        }

        internal IEnumerable<(GenerateScriptResultBase Script, SchemaScriptType ScriptType, string ScriptName)> GenerateUninstallScripts()
        {
            var localizationObj = new EntityFragment
            {
                EntityType = LayoutObjectHelper.PdrLocalizationStringClass,
                Id = _change.ObjectId.GetValueOrDefault()
            };

            switch (_change.Operation)
            {
                case ConfigurationProjectChangeOperation.Insert:
                    // Protected objects are not deleted on uninstall, so the insert yields
                    // nothing.
                    if (ProtectedObjectsChecker.IsProtected(localizationObj.ObjectId))
                    {
                        break;
                    }

                    var change = new LayoutChangeDataDeleteFragments { FragmentToDelete = new[] { localizationObj } };
                    foreach (var data in _layoutExporter.ExportLayoutChanges(change))
                    {
                        // Uninstall scripts are always typed Post and named with an "_uninstall"
                        // suffix, keeping them apart from the install script names.
                        yield return (data, SchemaScriptType.Post,
                            LayoutObjectHelper.PdrLocalizationStringClass + "_uninstall");
                    }

                    break;
                case ConfigurationProjectChangeOperation.Update:
                // Updates and deletes are not reversed on uninstall.
                case ConfigurationProjectChangeOperation.Delete:
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
    }
}
