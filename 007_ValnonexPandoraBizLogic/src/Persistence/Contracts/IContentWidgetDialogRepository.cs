using System;

namespace Valnonex.Pandora.Persistence.Contracts
{
    /// <summary>Creates a dialog of a configuration item or of a web service, with its new template.</summary>
    public interface IContentWidgetDialogRepository
    {
        ContentWidgetDialogRecord Create(string name, string configurationItem);

        ContentWidgetDialogRecord Create(string name, Guid serviceId);
    }
}
