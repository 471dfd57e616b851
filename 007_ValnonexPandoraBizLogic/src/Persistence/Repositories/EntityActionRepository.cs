/*
 * Reads the action definitions from PDRActionClassBase, ordered by Position, and gives each one
 * its audience. Actions are keyed by object id, and the audience lookup uses that same key.
 * CheckObjects is separate: it narrows candidate object ids to those whose state column holds one
 * of the given values. GetSchemaLocalization supplies the localized Title and Description of the
 * class.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Valnonex.Common;
using Valnonex.Contracts.Common.Security;
using Valnonex.Pandora.Contracts;
using Valnonex.Pandora.Contracts.Internationalization;
using Valnonex.Pandora.Persistence.Contracts;
using Valnonex.Pandora.Persistence.Contracts.DataContracts;
using Valnonex.Persistence.Contracts;

namespace Valnonex.Pandora.Persistence
{
    /// <summary>
    /// Actions from class PDRActionClassBase: Types and States as comma separated lists, the
    /// filters as ActionFilterType values; audiences through the audience repository.
    /// </summary>
    public class EntityActionRepository : IEntityActionRepository
    {
        private readonly IDbProvider _dbProvider;
        private readonly IAudienceRepository _audienceRepository;
        private readonly IDataLocalizationRepository _localizationRepository;

        public EntityActionRepository(IDbProvider dbProvider, IAudienceRepository audienceRepository, IDataLocalizationRepository localizationRepository)
        {
            _dbProvider = dbProvider;
            _audienceRepository = audienceRepository;
            _localizationRepository = localizationRepository;
        }

        public IEnumerable<ActionData> GetActions()
        {
            // Types is a comma list of trimmed names and States a comma list of integers, e.g. "
            // 2, 5," becomes [2, 5]. A null column gives a null array, a null filter becomes
            // ActionFilterType.All, and a null AIFunction becomes Guid.Empty.
            var actions = _dbProvider.GetUnsecureData("PDRActionClassBase",
                "[Expression-ObjectID] AS Id, Name, Title, Description, Icon, ImplementationType, Url, Position, Types, TypeFilter, States, StatesFilter, AIFunction",
                new QueryOptions { OrderBy = new[] { new Order { Column = "Position" } } },
                r => new ActionData
                {
                    Id = r.Field<Guid>("Id"),
                    Name = r.Field<string>("Name"),
                    Title = r.Field<string>("Title"),
                    Description = r.Field<string>("Description"),
                    Icon = r.Field<string>("Icon"),
                    ImplementationType = r.Field<string>("ImplementationType"),
                    Url = r.Field<string>("Url"),
                    Position = r.IsNull("Position") ? (int?)null : Convert.ToInt32(r["Position"]),
                    Types = (r["Types"] as string)?.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(t => t.Trim()).ToArray(),
                    TypeFilter = r.IsNull("TypeFilter") ? ActionFilterType.All : (ActionFilterType)Convert.ToInt32(r["TypeFilter"]),
                    States = (r["States"] as string)?.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(s => int.Parse(s.Trim())).ToArray(),
                    StatesFilter = r.IsNull("StatesFilter") ? ActionFilterType.All : (ActionFilterType)Convert.ToInt32(r["StatesFilter"]),
                    AIFunctionId = r.IsNull("AIFunction") ? Guid.Empty : r.Field<Guid>("AIFunction"),
                }).ToArray();
            // One audience lookup covers all actions. An action missing from the result gets an
            // empty AudienceInfo rather than null, so callers can read Audience without a null
            // check.
            var audiences = _audienceRepository.GetAudience(actions.Select(a => a.Id).ToArray());
            foreach (var action in actions)
            {
                action.Audience = audiences.TryGetValue(action.Id, out var audience) ? audience : new AudienceInfo();
            }
            return actions;
        }

        /// <summary>
        /// Returns the distinct, non-empty values of field among rows whose field is in ids and
        /// whose stateAttributeName is in states. For example, ids {A, B} with states {3} return
        /// only those of A and B whose row has state 3. Null or empty ids or states return an empty
        /// array without querying. Null values read from field become Guid.Empty and are then
        /// dropped.
        /// </summary>
        public Guid[] CheckObjects(string stateClassName, string field, Guid[] ids, string stateAttributeName, int[] states) =>
            ids == null || ids.Length == 0 || states == null || states.Length == 0
                ? Array.Empty<Guid>()
                : _dbProvider.GetUnsecureData(stateClassName, $"{field} AS Id",
                        $"{AsqlHelper.BuildInCondition(field, ids)} AND {AsqlHelper.BuildInCondition(stateAttributeName, states)}",
                        r => r.IsNull("Id") ? Guid.Empty : (Guid)r["Id"])
                    .Where(i => i != Guid.Empty).Distinct().ToArray();

        /// <summary>
        /// Localized Title and Description values of the action class, keyed by Guid, as the
        /// localization repository returns them.
        /// </summary>
        public Dictionary<Guid, LocalizationDataAttribute[]> GetSchemaLocalization() =>
            _localizationRepository.GetLocalization("PDRActionClassBase", new[] { "Title", "Description" }, null, true);
    }
}
