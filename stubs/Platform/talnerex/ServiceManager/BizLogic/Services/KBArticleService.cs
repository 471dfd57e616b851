// Stand-in for the legacy service manager engine of the platform: the knowledge base searches.
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Stubs.Data;
using talnerex.ServiceManager.BizLogic.Contracts.Data.KBArticle;
using talnerex.ServiceManager.Common;
using talnerex.SPS.Contracts.ServiceManager.ServiceContracts;

namespace talnerex.ServiceManager.BizLogic.Services
{
    /// <summary>
    /// Searches the articles (class SVMKBArticleClassBase: ArticleID, Subject, SolutionText, Keywords, Type, VisibleInSSP,
    /// Parent = the newer version's predecessor, Workspace, LastRevisedBy/On; state in SPSCommonClassBase; ratings in
    /// SPSRatingSummaryClassBase Average/Count when that class exists) with plain LIKE matching; no full-text index.
    /// </summary>
    public class KBArticleService : IKBArticleService
    {
        private const string Class = "SVMKBArticleClassBase";
        private const string Text = "(Subject LIKE {0} OR SolutionText LIKE {0} OR Keywords LIKE {0})";
        private const string NoNewerVersion = "NOT EXISTS(SUBQUERY(SVMKBArticleClassBase AS newer, newer.ID, newer.Parent = base.ID))";

        public KBSearchResultset ExecuteSearch(KBSearchAdvanced criteria)
        {
            var result = new KBSearchResultset();
            if (criteria == null || !criteria.IsValid) return result;
            var parameters = new Dictionary<string, object>();
            var texts = new List<string>();
            void Like(string format, string value)
            {
                if (string.IsNullOrWhiteSpace(value)) return;
                string name = "@p" + parameters.Count;
                parameters[name] = "%" + value.Trim() + "%";
                texts.Add(string.Format(format, name));
            }
            if (!string.IsNullOrWhiteSpace(criteria.ArticleID))
            {
                parameters["@articleId"] = criteria.ArticleID.Trim();
                texts.Add("ArticleID = @articleId");
            }
            Like(Text, criteria.FulltextTerm);
            Like("Keywords LIKE {0}", criteria.Keywords);
            Like("Subject LIKE {0}", criteria.Subject);
            Like("Categories.Name LIKE {0}", criteria.Category);

            var where = new List<string>();
            if (texts.Count > 0) where.Add("(" + string.Join(criteria.Operator == KBSearchAdvanced.LogicalOperator.OR ? " OR " : " AND ", texts) + ")");
            if (criteria.State > 0) where.Add("T(SPSCommonClassBase).State = " + criteria.State);
            if (criteria.Type >= 0) where.Add("Type = " + criteria.Type);
            if (criteria.OnlyPublishedToSSP) where.Add("VisibleInSSP = 1");
            if (criteria.ExcludeOldVersions) where.Add(NoNewerVersion);
            if (criteria.Workspace == Guid.Empty) where.Add("Workspace IS NULL");
            else if (criteria.Workspace.HasValue)
            {
                parameters["@workspace"] = criteria.Workspace.Value;
                where.Add("(Workspace IS NULL OR Workspace = @workspace)");
            }

            bool rated = SqlDb.TableExists("SPSRatingSummaryClassBase");
            string columns = "DISTINCT ID, ArticleID, Subject, SolutionText, Type, LastRevisedBy, LastRevisedOn, T(SPSCommonClassBase).State AS State"
                + (rated ? ", T(SPSRatingSummaryClassBase).[Average] AS RatingAverage, T(SPSRatingSummaryClassBase).[Count] AS RatingCount" : "");
            DataTable table = SqlDb.Query(Asql.Select(Class, columns, string.Join(" AND ", where), "Subject", criteria.MaxItemsCount), parameters);
            foreach (DataRow row in table.Rows)
            {
                string solution = row["SolutionText"] as string ?? string.Empty;
                result.Rows.Add(new KBSearchResultRow
                {
                    ID = ValueConvert.To<Guid>(row["ID"]),
                    ArticleID = row["ArticleID"] as string,
                    Subject = row["Subject"] as string,
                    SolutionExcerpt = solution.Length > 200 ? solution.Substring(0, 200) : solution,
                    ArticleType = row["Type"] is DBNull ? -1 : Convert.ToInt32(row["Type"]),
                    ArticleTypeDisplayString = Convert.ToString(row["Type"]),
                    ArticleState = row["State"] is DBNull ? 0 : Convert.ToInt32(row["State"]),
                    ArticleStateDisplayString = Convert.ToString(row["State"]),
                    LastRevisedBy = row["LastRevisedBy"] is DBNull ? Guid.Empty : ValueConvert.To<Guid>(row["LastRevisedBy"]),
                    LastRevisedOn = row["LastRevisedOn"] is DBNull ? DateTime.MinValue : Convert.ToDateTime(row["LastRevisedOn"]),
                    RatingAverage = rated && !(row["RatingAverage"] is DBNull) ? Convert.ToSingle(row["RatingAverage"]) : 0,
                    RatingCount = rated && !(row["RatingCount"] is DBNull) ? Convert.ToInt32(row["RatingCount"]) : 0,
                });
            }
            return result;
        }

        /// <summary>
        /// The IDs of the articles the user may read that match the words of the expression: all of them, any of them
        /// (a condition named "Any...") or the exact phrase (a condition named "Exact..."); of one type unless -1.
        /// </summary>
        public Guid[] ExecuteSearchInPortal(Guid userId, string searchExpression, Enum searchCondition, int articleType, bool excludeOldArticles)
        {
            string condition = searchCondition?.ToString() ?? string.Empty;
            string[] words = condition.StartsWith("Exact", StringComparison.OrdinalIgnoreCase)
                ? new[] { searchExpression.Trim() }
                : searchExpression.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            var parameters = new Dictionary<string, object>();
            var texts = words.Select((w, i) =>
            {
                parameters["@w" + i] = "%" + w + "%";
                return string.Format(Text, "@w" + i);
            }).ToList();
            var where = new List<string> { KBArticleHelper.GetKBArticleBasicWhereExpression(userId) };
            if (texts.Count > 0) where.Add("(" + string.Join(condition.StartsWith("Any", StringComparison.OrdinalIgnoreCase) ? " OR " : " AND ", texts) + ")");
            if (articleType > -1) where.Add("Type = " + articleType);
            if (excludeOldArticles) where.Add(NoNewerVersion);
            return SqlDb.Query(Asql.Select(Class, "ID", string.Join(" AND ", where)), parameters).Rows.Cast<DataRow>()
                .Select(r => ValueConvert.To<Guid>(r["ID"])).ToArray();
        }
    }
}
