using System;

namespace Valnonex.Pandora.Persistence.Contracts
{
    /// <summary>Creates a preview of a configuration item or of a web service, with its new template.</summary>
    public interface IContentWidgetObjectDetailsRepository
    {
        ContentWidgetObjectDetailsRecord Create(string name, string configurationItem);

        ContentWidgetObjectDetailsRecord Create(string name, Guid serviceId);
    }
}
