using System.Collections.Generic;
using System.Linq;
using Valnonex.Pandora.Contracts.Internationalization;

namespace Valnonex.Pandora.BizLogic.ContentWidget
{
    public partial class TranslationService
    {
        /// <summary>
        /// The texts of the module's own classes (the manually processed ones but the localization
        /// strings, which LoadLocalizationString reads): every localized attribute of each such class
        /// that is not black-listed. A widget's texts also name the widget and its applications.
        /// </summary>
        private void LoadSystemData(IDictionary<string, LocalizationItem> itemsCache)
        {
            var excluded = new HashSet<string>(_classesBlackList) { LocalizationItemString.DataClassName };
            var systemClasses = _dataLocalizationRepository.GetLocalizableDataResourcesList(excluded, _manuallyProcessedClasses, includedOnly: true);
            foreach (var systemClass in systemClasses.Where(c => _manuallyProcessedClasses.Contains(c.ClassName)))
            {
                if (systemClass.ClassName == "PDRContentWidgetClassBase")
                    LoadSystemData(systemClass.ClassName, systemClass.Attributes, itemsCache,
                        _applicationRelationsRepository.GetWidgetUsedInAppsList, FillWidgetsIdWithObjectId);
                else
                    LoadSystemData(systemClass.ClassName, systemClass.Attributes, itemsCache);
            }
        }
    }
}
