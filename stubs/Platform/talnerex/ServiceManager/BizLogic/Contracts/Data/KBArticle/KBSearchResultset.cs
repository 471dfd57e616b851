// Stand-in for the legacy service manager engine of the platform: the rows a knowledge base search found.
using System.Collections.Generic;

namespace talnerex.ServiceManager.BizLogic.Contracts.Data.KBArticle
{
    public class KBSearchResultset
    {
        public List<KBSearchResultRow> Rows { get; set; } = new List<KBSearchResultRow>();
    }
}
