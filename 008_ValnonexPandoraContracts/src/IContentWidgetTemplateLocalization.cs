using Valnonex.Pandora.Contracts.Internationalization;
using System.Collections.Generic;

namespace Valnonex.Pandora.Contracts
{
    /// <summary>
    /// Localization of widget templates: resource translations, layouts and data models.
    /// </summary>
    public interface IContentWidgetTemplateLocalization
    {
        /// <summary>
        /// Returns translations for <see cref="LocalizationResourceDescriptor[]"/>
        /// </summary>
        /// <param name="resDescriptors"></param>
        /// <returns></returns>
        Dictionary<string, string> GetLocalizableResourceTranslations(LocalizationResourceDescriptor[] resDescriptors);

        /// <summary>
        /// Localize layout by LocalizationService
        /// </summary>
        /// <param name="layout"></param>
        void LocalizeLayout(LayoutItem[] layout);

        /// <summary>
        /// Localize a widget than generates <see cref="ContentWidgetRealized"/> dataModel
        /// </summary>
        /// <param name="source"></param>
        /// <returns></returns>
        string LocalizeDataModel(string source);
    }
}
