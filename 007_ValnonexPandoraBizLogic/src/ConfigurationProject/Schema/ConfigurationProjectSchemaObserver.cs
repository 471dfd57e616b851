/*
 * Records schema edits as pending changes on the current user's active configuration project.
 * SchemaChanged collects the differences between the old and updated schema objects, appends them
 * to the project's change list, compacts that list, versions it and saves it, all inside one
 * transaction scope. Pickup-data updates skip this path and go straight to a solution-builder
 * observer resolved at construction.
 */
using System.Collections.Generic;
using Valnonex.Contracts.Common.Security;
using Valnonex.Hosting.Contracts;
using Valnonex.Pandora.Contracts;
using Valnonex.Pandora.Contracts.ConfigurationProject;
using Valnonex.Pandora.Persistence.Contracts.ConfigurationProject;
using Valnonex.Persistence.Contracts;
using System.Data;
using talnerex.SPS.DataLayer.Transaction;

namespace Valnonex.Pandora.BizLogic.ConfigurationProject.Schema
{
    public class ConfigurationProjectSchemaObserver : ISchemaChangeObserver
    {
        private readonly IConfigurationProjectRepository _repository;
        private readonly IPandoraUserProfile _userProfile;
        private ISolutionBuilderChangeObserver ChangeServiceObserver { get; }

        public ConfigurationProjectSchemaObserver(IConfigurationProjectRepository repository,
            IPandoraUserProfile userProfile, IDependencyResolver dependencyResolver)
        {
            _repository = repository;
            _userProfile = userProfile;
            // Resolved by the name string "ConfigurationProject".
            ChangeServiceObserver = dependencyResolver.Get<ISolutionBuilderChangeObserver>(nameof(ConfigurationProject));
        }

        public void SchemaChanged(SchemaObject schemaObject, SchemaObject updatedSchemaObject,
            SchemaChangeType changeType)
        {
            // Returns before any collection work when the user has no active project.
            if (!_repository.UserHasActiveProject(_userProfile.UserId)) return;
            // The updated object is passed first and the original second.
            SchemaChangeCollector collector = new SchemaChangeCollector(updatedSchemaObject, schemaObject, changeType);
            collector.Collect(null);

            IList<ConfigurationProjectChangeBase> configurationProjectChangeBases = collector.GetChanges();
            // With no differences, nothing is saved and no transaction is opened.
            if (configurationProjectChangeBases.Count == 0) return;
            using (SPSTransactionScope scope = new SPSTransactionScope())
            {
                Contracts.ConfigurationProject.ConfigurationProject activeProject =
                    _repository.GetActiveProject(_userProfile.UserId);

                // The active project is loaded again inside the scope, so it can be null here even
                // though the check above passed.
                if (activeProject == null)
                {
                    scope.Complete();
                    return;
                }

                activeProject.Changes.AddRange(configurationProjectChangeBases);

                ChangeCompactor compactor = new ChangeCompactor();
                // Compaction runs on the whole list, so the new changes can merge with the ones
                // already stored; versioning follows so it sees the compacted list.
                compactor.CompactChanges(activeProject.Changes);

                ChangeVersionGenerator changeVersionGenerator = new ChangeVersionGenerator();

                changeVersionGenerator.GenerateVersion(activeProject.Changes);

                _repository.SaveChanges(activeProject, _userProfile.UserId);
                scope.Complete();
            }
        }

        public void UpdatePickupData(ObjectClassSchema classSchema, DataTable original, DataTable updated)
        {
            // Forwarded without the active-project check that SchemaChanged makes.
            ChangeServiceObserver.UpdatePickupData(classSchema, original, updated);
        }
    }
}
