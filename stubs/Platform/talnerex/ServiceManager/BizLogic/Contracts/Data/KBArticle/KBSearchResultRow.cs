// Stand-in for the legacy service manager engine of the platform: one article a knowledge base search found.
using System;

namespace talnerex.ServiceManager.BizLogic.Contracts.Data.KBArticle
{
    public class KBSearchResultRow
    {
        public Guid ID { get; set; }
        public int ArticleState { get; set; }
        public string ArticleStateDisplayString { get; set; }
        public int ArticleType { get; set; }
        public string ArticleTypeDisplayString { get; set; }
        public Guid LastRevisedBy { get; set; }
        public DateTime LastRevisedOn { get; set; }
        public string ArticleID { get; set; }
        public string Subject { get; set; }
        public string SolutionExcerpt { get; set; }
        public float RatingAverage { get; set; }
        public int RatingCount { get; set; }
    }
}
