// Stand-in for the application platform: the legacy service manager's knowledge base service.
using talnerex.ServiceManager.BizLogic.Contracts.Data.KBArticle;

namespace talnerex.SPS.Contracts.ServiceManager.ServiceContracts
{
    public interface IKBArticleService
    {
        KBSearchResultset ExecuteSearch(KBSearchAdvanced criteria);
    }
}
