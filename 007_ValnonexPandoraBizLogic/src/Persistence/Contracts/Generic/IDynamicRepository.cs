using System;
using System.Data;
using Valnonex.Persistence.Contracts;

namespace Valnonex.Pandora.Persistence.Contracts.Generic
{
    /// <summary>One object loaded as a data set (one table per class part); changes to the set are saved by Update.</summary>
    public interface IDynamicRepository
    {
        /// <summary>The object's id; Guid.Empty when no stored record matched.</summary>
        Guid GetId();

        DataSet ToDataSet();

        /// <summary>The context the entity behaviours get on the next Update, and whether they are skipped.</summary>
        void SetContext(BehaviorActionContext context, bool ignoreBehaviours);

        /// <summary>Writes the added, changed and deleted rows of the data set.</summary>
        void Update();
    }
}
