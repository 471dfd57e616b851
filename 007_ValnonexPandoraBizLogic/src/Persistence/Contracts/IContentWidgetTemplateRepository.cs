using System;
using Valnonex.Pandora.Contracts;

namespace Valnonex.Pandora.Persistence.Contracts
{
    /// <summary>Stored content widget templates (PDRContentWidgetTemplate) and their localization strings.</summary>
    public interface IContentWidgetTemplateRepository
    {
        ContentWidgetTemplateInfo GetTemplate(Guid id);
        /// <summary>Creates the template of a widget template object; returns it with its new TemplateId.</summary>
        ContentWidgetTemplateInfo Create(Guid objectId);
        void LinkTemplateToWidget(Guid widgetId, Guid templateId);
        void Update(UpdateTemplateInfo updateInfo);

        /// <summary>Creates an empty template with the data model extension given; returns its ID.</summary>
        Guid AddNewTemplate(string dataModelExtension);
    }
}
