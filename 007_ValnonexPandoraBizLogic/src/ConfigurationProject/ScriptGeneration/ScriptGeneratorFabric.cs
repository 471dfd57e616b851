/*
 * Picks the script generator for a configuration project change by matching on the change's
 * runtime type. It also sets that change on the generator before returning it. One generator of
 * each kind is built in the constructor and handed back on every request, so each call resets the
 * shared instance. A caller should finish with a returned generator before asking for another of
 * the same kind. Dd changes are split between two generators according to a schema service lookup.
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
    public class ScriptGeneratorFabric : IScriptGeneratorFabric
    {
        private readonly ISchemaService _schemaService;

        /// <summary>
        /// These instances live as long as the fabric and are shared by every GetScriptGenerator
        /// call, so they keep whatever change was last set on them.
        /// </summary>
        private readonly ScriptGeneratorLocalization _localization;
        private readonly ScriptGeneratorLayout _layout;
        private readonly ScriptGeneratorCi _ci;
        private readonly ScriptGeneratorCiMetaInfo _ciMetaInfo;
        private readonly ScriptGeneratorDd _dd;
        private readonly ScriptGeneratorPickup _pickup;
        private readonly ScriptGeneratorObject _object;
        private readonly ScriptGeneratorWorkflow _workflow;

        /// <summary>
        /// All eight generators are created eagerly from the same resolver. The schema service is
        /// kept only to route Dd changes.
        /// </summary>
        public ScriptGeneratorFabric(ISchemaService schemaService, IDependencyResolver dependencyResolver)
        {
            _schemaService = schemaService;

            _localization = new ScriptGeneratorLocalization(dependencyResolver);
            _layout = new ScriptGeneratorLayout(dependencyResolver);

            _ci = new ScriptGeneratorCi(dependencyResolver);
            _ciMetaInfo = new ScriptGeneratorCiMetaInfo(dependencyResolver);
            _dd = new ScriptGeneratorDd(dependencyResolver);
            _pickup = new ScriptGeneratorPickup(dependencyResolver);

            _object = new ScriptGeneratorObject(dependencyResolver);
            _workflow = new ScriptGeneratorWorkflow(dependencyResolver);
        }

        public IScriptGeneratorBase GetScriptGenerator(IConfigurationProjectChange change)
        {
            // Type patterns never match null, so a null change falls through to the default
            // branch.
            switch (change)
            {
                // Layout
                case ConfigurationProjectGlobalLocalizationChange c:
                    _localization.SetChange(c);
                    return _localization;

                case ConfigurationProjectLayoutChange c:
                    _layout.SetChange(c);
                    return _layout;

                // Schema
                case ConfigurationProjectCiChange c:
                    _ci.SetChange(c);
                    return _ci;

                case ConfigurationProjectCiMetaInfoChange c:
                    _ciMetaInfo.SetChange(c);
                    return _ciMetaInfo;

                // When the schema has a pickup, this guard fails and the next case calls
                // PickupExists again. A schema named "Orders" with a pickup therefore goes to the
                // pickup generator, and one without a pickup goes to the Dd generator.
                case ConfigurationProjectDdChange c when !_schemaService.PickupExists(c.SchemaName):
                    _dd.SetChange(c);
                    return _dd;

                case ConfigurationProjectDdChange c when _schemaService.PickupExists(c.SchemaName):
                    _pickup.SetChange(c);
                    return _pickup;

                // DataChanges
                case ConfigurationProjectObjectChange c:
                    _object.SetChange(c);
                    return _object;

                case ConfigurationProjectWorkflowChange c:
                    _workflow.SetChange(c);
                    return _workflow;

                // Change types not listed above end here too, so each new change kind needs its
                // own case.
                default:
                    throw new ArgumentOutOfRangeException(nameof(change), change, "Unexpected configuration change type");
            }
        }
    }
}
