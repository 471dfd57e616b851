// Stand-in for the legacy service manager engine of the platform: a knowledge base article in one language.
using System;

namespace talnerex.ServiceManager.BizLogic.Contracts.Data.KBArticle
{
    public class KBLocalizedArticle
    {
        public int Lcid { get; set; }
        public string LanguageTitle { get; set; }
        public Guid LanguageId { get; set; }
        public string Subject { get; set; }
        public string Solution { get; set; }
    }
}
