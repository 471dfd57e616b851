using System;

namespace Valnonex.Pandora.Persistence.Contracts
{
    /// <summary>Creates a list (dataset view) over a data query, with its new template.</summary>
    public interface IContentWidgetListRepository
    {
        ContentWidgetListRecord Create(string name, Guid dataQueryId, string configurationItem, string classificationDefinition);
    }
}
