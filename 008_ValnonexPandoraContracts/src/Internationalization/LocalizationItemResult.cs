/*
 * Returns localization items together with a separate Total count.
 */
using System.Collections.Generic;

namespace Valnonex.Pandora.Contracts.Internationalization
{
    public class LocalizationItemResult
    {
        public int Total { get; set; }
        public IEnumerable<LocalizationItem> Items { get; set; }
    }
}
