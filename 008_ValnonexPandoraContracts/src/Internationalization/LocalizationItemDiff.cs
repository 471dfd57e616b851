/*
 * Collects the localization changes for one target language and counts them by change type. Both
 * constructors start with an empty list, so every count reads 0 until changes are added.
 */
using System.Collections.Generic;
using System.Linq;

namespace Valnonex.Pandora.Contracts.Internationalization
{
    public class LocalizationItemDiff
    {
        public LocalizationItemDiff()
        {
            this.LocalizationItemChange = new List<LocalizationItemChange>();
        }

        public LocalizationItemDiff(int targetLanguageLCID) : this()
        {
            this.TargetLanguageLCID = targetLanguageLCID;
        }

        public LanguageInfo[] LanguageInfo { get; set; }
        public IList<LocalizationItemChange> LocalizationItemChange { get; set; }
        public int TargetLanguageLCID { get; set; }

        /// <summary>
        /// Each count rescans the list on every read, and Any turns an empty list straight into 0.
        /// For a list with two Added entries and one Updated entry, AddedCount is 2, Updated is 1
        /// and NotExists is 0.
        /// </summary>
        public int AddedCount
        {
            get { return this.LocalizationItemChange.Any() ? this.LocalizationItemChange.Count(x => x.LocalizationItemChangeType == LocalizationItemChangeType.Added) : 0; }
        }

        public int NotExists
        {
            get { return this.LocalizationItemChange.Any() ? this.LocalizationItemChange.Count(x => x.LocalizationItemChangeType == LocalizationItemChangeType.NotExists) : 0; }
        }

        public int Updated
        {
            get { return this.LocalizationItemChange.Any() ? this.LocalizationItemChange.Count(x => x.LocalizationItemChangeType == LocalizationItemChangeType.Updated) : 0; }
        }
    }
}
