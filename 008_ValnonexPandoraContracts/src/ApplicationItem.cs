/*
 * Describes an application entry for the UI, with titles that resolve per culture. Title and the
 * two unified-search titles each pair a stored default with a per-LCID dictionary; their getters
 * pick a localized value for the calling thread's current culture and fall back to the default the
 * setter stored. The dictionaries are excluded from JSON, so serialized output carries only the
 * strings resolved on the serializing thread.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using Valnonex.Contracts.Common;
using Valnonex.Pandora.Contracts.Licensing;
using Valnonex.Pandora.Contracts.Search;
using Valnonex.Services.Description.Contracts;
using Newtonsoft.Json;

namespace Valnonex.Pandora.Contracts
{
	public class ApplicationItem : ILicensedItem
	{
        private string _title;
        private string _searchTitle;
        private string _searchSubtitle;

		public string Name { get; set; }

		public string Title
		{
		    // Reading Title can return something other than what was set whenever Titles holds a
		    // non-empty entry for the current culture or its parent.
		    get => GetLocalizedTitle(Titles, _title);
		    set => _title = value;
		}

		[JsonIgnore]
		public Dictionary<int, string> Titles { get; set; }

        [JsonIgnore]
        public Dictionary<int, string> SearchTitles { get; set; }

        [JsonIgnore]
        public Dictionary<int, string> SearchSubTitles { get; set; }

		public string Icon { get; set; }

		public int Position { get; set; }

		public Guid Id { get; set; }

		public string Url { get; set; }

		public Guid? NavigationItem { get; set; }

		[DefaultValue("")]
		public string HelpValue { get; set; }

		public int HelpSourceType { get; set; }

		public bool ShowRecent { get; set; }

		public bool ShowFavorites { get; set; }

		public bool ShowNotificationMonitor { get; set; }

		public bool SimpleNavigation { get; set; }

		bool ILicensedItem.SkipLicenseChecking { get; set; }

		public bool UnifiedSearchEnabled { get; set; }

        public bool ShowPreviewOnSave { get; set; }

		public Guid[] UnifiedSearchNavigationItems { get; set; }

	    /// <summary>
	    /// Returns defaultValue when source is null; otherwise tries the current culture's LCID,
	    /// then its parent culture's LCID, then defaultValue. An entry holding null or an empty
	    /// string counts as missing, so if the current culture maps to "" and the parent maps to
	    /// "Sales", the result is "Sales".
	    /// </summary>
	    private static string GetLocalizedTitle(IDictionary<int, string> source, string defaultValue)
	    {
            if (source == null)
                return defaultValue;

	        var currentCultureInfo = Thread.CurrentThread.CurrentCulture;
	        return GetValue(currentCultureInfo.LCID) ?? GetValue(currentCultureInfo.Parent.LCID) ?? defaultValue;

	        string GetValue(int lcid)
	        {
	            return source.TryGetValue(lcid, out string value) && !string.IsNullOrEmpty(value) ? value : null;
	        }
	    }

        public string UnifiedSearchTitle1
        {
            get => GetLocalizedTitle(SearchTitles, _searchTitle);
            set => _searchTitle = value;
        }

        public string UnifiedSearchTitle2
        {
            get => GetLocalizedTitle(SearchSubTitles, _searchSubtitle);
            set => _searchSubtitle = value;
        }

        public string UnifiedSearchBackground { get; set; }

        public string UnifiedSearchTitleColorOverride { get; set; }

        [JsonIgnore]
        public SearchEngineType SearchEngine { get; set; }

        public int WizardDockPosition { get; set; } = 0;

		public bool HamletSearchEnabled { get; set; }

        public int PanelDisplayContextsMode { get; set;  } = 0;

        public bool IsPortal { get; set; }
    }
}
