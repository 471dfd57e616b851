using System;
using System.Collections.Generic;
using Valnonex.Pandora.Contracts.ConfigurationProject;
using Valnonex.Persistence.Contracts;

namespace Valnonex.Pandora.BizLogic.ConfigurationProject
{
    /// <summary>
    /// A change collector fed by saves: the observer hands it the saved object, its changed
    /// fragments and relations; the collector with the lowest priority that can handle the schema
    /// builds the changes.
    /// </summary>
    public interface IUpdateChangeCollector : IChangeCollector
    {
        bool CanHandledChange(string schemaName);

        int Priority { get; }

        void AddChangeProperties(string schemaName, ConfigurationProjectChangeOperation changeType, DbRecord changedObjectRecord, DbRecord oldObjectRecord, Guid changeId);

        void AddFragmentChanges(IEnumerable<(Guid Id, List<string> Attributes, int ChangeType, string SchemaName, Guid? Owner, int? Lcid, string DisplayExpression)> fragmentChanges);

        void AddRelationChanges(IEnumerable<(Guid Id, Guid InnerAttribute, Guid OuterAttribute, int ChangeType, string SchemaName)> relationChanges);
    }
}
