/*
 * Turns the per-row sub-changes of one pickup list into package scripts. Row ids are picked by
 * operation and handed to the pickup data exporter, and each script item it returns becomes a
 * UTF-8 stream wrapped as a Data, Update or Delete script. CalcDependenciesInternal and GetScripts
 * each read the sub-changes on their own, so neither depends on the other having run.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Valnonex.Pandora.BizLogic.ConfigurationProject.Schema.Exporter;
using Valnonex.Pandora.Contracts.ConfigurationProject;
using Valnonex.Hosting.Contracts;

namespace Valnonex.Pandora.BizLogic.ConfigurationProject.ScriptGeneration
{
    /// <summary>
    /// Scripts of a pickup list's data change (as the pickup change collector records it: one sub-change per row,
    /// keyed by the row id): created rows are exported whole, updated rows as column updates, deleted rows as
    /// deletions. The pickup list's data definition must exist first; the created rows are what the change creates.
    /// </summary>
    internal class ScriptGeneratorPickup : ScriptGeneratorBase<ConfigurationProjectDdChange>
    {
        /// <summary>
        /// Resolved once in the constructor; every script of this generator comes from it.
        /// </summary>
        private readonly IPickupDataExporter _exporter;

        public ScriptGeneratorPickup(IDependencyResolver resolver) : base(resolver)
        {
            _exporter = resolver.Get<IPickupDataExporter>();
        }

        protected override void CalcDependenciesInternal()
        {
            // An empty id adds no dependency, but the change's created rows are still recorded
            // below.
            Guid ddId = SchemaService.GetClassIdFromName(_change.SchemaName);
            if (ddId != Guid.Empty)
                _change.DependsOn.Add(ChangeObjectDescriptor.CreateForSchemaDd(ddId));

            foreach (Guid id in RowIds(ConfigurationProjectChangeOperation.Create))
                _change.Creates.Add(new ChangeObjectDescriptor(_change.SchemaName, id));
        }

        public override IEnumerable<SchemaChangeScript> GetScripts()
        {
            Guid[] created = RowIds(ConfigurationProjectChangeOperation.Create);
            // Created rows are exported through a filter; two ids give ID IN ('<id1>','<id2>') in
            // the hyphenated D format. With no created rows the exporter is not called.
            if (created.Length > 0)
                foreach (SchemaChangeScript script in ToScripts(_exporter.GenerateCreatePickupDataScript(_change.SchemaName,
                             "ID IN (" + string.Join(",", created.Select(id => "'" + id.ToString("D") + "'")) + ")"), SchemaScriptType.Data))
                    yield return script;

            // Update and delete go to the exporter even with an empty id array, and whatever items
            // it returns are yielded.
            foreach (SchemaChangeScript script in ToScripts(_exporter.GenerateUpdatePickupDataScript(_change.SchemaName, RowIds(ConfigurationProjectChangeOperation.Update)), SchemaScriptType.Update))
                yield return script;

            foreach (SchemaChangeScript script in ToScripts(_exporter.GenerateDeletePickupDataScript(_change.SchemaName, RowIds(ConfigurationProjectChangeOperation.Delete)), SchemaScriptType.Delete))
                yield return script;
        }

        /// <summary>
        /// A null SubChange counts as no rows; Distinct keeps one copy of each id in first-seen
        /// order.
        /// </summary>
        private Guid[] RowIds(ConfigurationProjectChangeOperation operation) =>
            (_change.SubChange ?? Enumerable.Empty<ConfigurationProjectChangeDetails>())
                .Where(d => d.Operation == operation)
                .Select(d => d.Id)
                .Distinct()
                .ToArray();

        /// <summary>
        /// Lazy: a stream is created and added to Streams only as the sequence is enumerated; a
        /// null result or null ScriptItems yields nothing.
        /// </summary>
        private IEnumerable<SchemaChangeScript> ToScripts(GenerateSchemaScriptResult result, SchemaScriptType type)
        {
            foreach (string item in result?.ScriptItems ?? new List<string>())
            {
                var stream = new MemoryStream(Encoding.UTF8.GetBytes(item));
                Streams.Add(stream);
                yield return new SchemaChangeScript(stream, type, _change.SchemaName ?? "", SchemaScriptMode.None, ChangeObjectType.SoBuObject);
            }
        }
    }
}
