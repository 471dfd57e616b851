using System;
using System.Collections.Generic;
using Valnonex.Pandora.Contracts.Internationalization;
using Valnonex.Pandora.Persistence.Contracts;

namespace Valnonex.Pandora.BizLogic
{
	public partial class NavigationService
	{
		/// <summary>
		/// The translations of the navigation items' titles and descriptions, keyed by item ID;
		/// cached until <see cref="ClearCache"/>.
		/// </summary>
		private Dictionary<Guid, LocalizationDataAttribute[]> GetNavigationLocalization()
		{
			Dictionary<Guid, LocalizationDataAttribute[]> Load() =>
				_resolver.Get<IDataLocalizationRepository>().GetLocalization(nameof(PDRNavigationItemClassBase), new[] { "Title", "Description" });

			return _navigationItemsLocalizationCache == null ? Load() : _navigationItemsLocalizationCache.AddOrGetExisting(NavigationItemsLocalizationCacheKey, Load);
		}
	}
}
