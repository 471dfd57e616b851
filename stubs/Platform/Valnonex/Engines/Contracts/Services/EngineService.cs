// Stand-in for the application platform: the engine service, keeping activation states (also in the activation's row, where its
// table has the Enabled column) and run requests in memory (no engine runs here).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using Stubs.Data;

namespace Valnonex.Engines.Contracts.Services
{
    public class EngineService : IEngineService
    {
        private readonly ConcurrentDictionary<Guid, bool> _enabled = new ConcurrentDictionary<Guid, bool>();
        private readonly ConcurrentDictionary<Guid, int> _runs = new ConcurrentDictionary<Guid, int>();

        public void Activate(Guid activationId) => _runs.AddOrUpdate(activationId, 1, (id, n) => n + 1);

        public void EnableActivations(Guid activationId) => SetEnabled(activationId, true);

        public void DisableActivations(Guid activationId) => SetEnabled(activationId, false);

        public void EnableActivations(Guid[] activationIds) { foreach (var id in activationIds) EnableActivations(id); }

        public void DisableActivations(Guid[] activationIds) { foreach (var id in activationIds) DisableActivations(id); }

        private void SetEnabled(Guid activationId, bool on)
        {
            _enabled[activationId] = on;
            if (SqlDb.Columns("PLBEActivationClassBase").Contains("Enabled"))
                SqlDb.Execute("UPDATE PLBEActivationClassBase SET Enabled = @on WHERE [Expression-ObjectID] = @id",
                    new Dictionary<string, object> { { "@on", on }, { "@id", activationId } });
        }

        /// <summary>True/false once enabled/disabled, null while never set.</summary>
        public bool? IsEnabled(Guid activationId) => _enabled.TryGetValue(activationId, out bool on) ? on : (bool?)null;

        /// <summary>How often the activation was asked to run.</summary>
        public int RunCount(Guid activationId) => _runs.TryGetValue(activationId, out int n) ? n : 0;
    }
}
