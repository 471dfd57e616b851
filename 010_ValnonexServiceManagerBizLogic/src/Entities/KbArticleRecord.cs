/*
 * Combines the article fragment with the common base fragment, each fetched by type from the
 * inherited adapter whenever its property is read.
 */
using Valnonex.Persistence.Contracts;

namespace Valnonex.ServiceManager.BizLogic.Entities
{
    public class KbArticleRecord : DbRecord
    {
        public KbArticleBaseFragment KbArticleBase
        {
            get { return Adapter.GetFragment<KbArticleBaseFragment>(); }
        }

        public CommonBaseFragment CommonBase
        {
            get { return Adapter.GetFragment<CommonBaseFragment>(); }
        }
    }
}
