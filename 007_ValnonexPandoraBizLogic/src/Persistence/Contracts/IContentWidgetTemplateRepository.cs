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

        /// <summary>The data model extensions (JSON) of a template; null when it has none.</summary>
        string GetDataModelExtensions(Guid templateId);

        void UpdateDataModelExtensions(Guid templateId, string dataModelExtensions);

        /// <summary>The string with its translations; null when there is none.</summary>
        Valnonex.Pandora.Contracts.Internationalization.LocalizationStringFull GetLocalizationString(Guid id);
        /// <summary>Every string with its translations in that culture (lcid -1: with none).</summary>
        Valnonex.Pandora.Contracts.Internationalization.LocalizationStringFull[] GetAllLocalizationStrings(int lcid);
        /// <summary>Global strings whose value equals the keyword (fullMatch) or contains it.</summary>
        Valnonex.Pandora.Contracts.Internationalization.LocalizationString[] FindGlobalStrings(string keyword, bool fullMatch);
        /// <summary>Stores a string of a template (or widget instance); returns its key.</summary>
        Guid AddLocalizationString(Valnonex.Pandora.Contracts.Internationalization.LocalizationStringFull loc, Guid? templateId, Guid? widgetInstanceId);
        Guid AddGlobalString(Valnonex.Pandora.Contracts.Internationalization.LocalizationString loc);
        /// <summary>Stores the value, frontend key and translations of a string.</summary>
        void UpdateLocalizationString(Valnonex.Pandora.Contracts.Internationalization.LocalizationStringFull loc);
        void DeleteGlobalString(Guid key);
        /// <summary>The templates whose content names the string.</summary>
        Guid[] FindLocalizationStringUsage(Guid key);
        /// <summary>A widget whose template owns or names the string (Guid.Empty when none).</summary>
        Guid GetArbitraryWidgetWithLocalizationString(Guid key);
    }
}
