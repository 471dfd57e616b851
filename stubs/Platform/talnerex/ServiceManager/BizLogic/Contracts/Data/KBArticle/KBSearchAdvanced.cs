// Stand-in for the legacy service manager engine of the platform: the criteria of an advanced knowledge base search.
using System;

namespace talnerex.ServiceManager.BizLogic.Contracts.Data.KBArticle
{
    public class KBSearchAdvanced
    {
        public enum LogicalOperator
        {
            AND = 0,
            OR = 1
        }

        public bool OnlyPublishedToSSP { get; set; }
        public string ArticleID { get; set; }
        public string FulltextTerm { get; set; }
        public string Keywords { get; set; }
        public string Subject { get; set; }
        public string Category { get; set; }
        public bool ExcludeOldVersions { get; set; }
        /// <summary>Article state (SPSCommonClassBase.State); -1: any.</summary>
        public int State { get; set; } = -1;
        /// <summary>Article type; -1: any.</summary>
        public int Type { get; set; } = -1;
        /// <summary>How the text criteria (article ID, full text, keywords, subject, category) are combined.</summary>
        public LogicalOperator Operator { get; set; }
        /// <summary>0: no limit.</summary>
        public int MaxItemsCount { get; set; }
        /// <summary>null: any workspace; Guid.Empty: only articles of no workspace; else that workspace's and those of none.</summary>
        public Guid? Workspace { get; set; }

        /// <summary>A search needs at least one text criterion, a state or a type.</summary>
        public bool IsValid =>
            !string.IsNullOrWhiteSpace(ArticleID) || !string.IsNullOrWhiteSpace(FulltextTerm) || !string.IsNullOrWhiteSpace(Keywords)
            || !string.IsNullOrWhiteSpace(Subject) || !string.IsNullOrWhiteSpace(Category) || State > 0 || Type >= 0;
    }
}
