/*
 * Runs a stored SQL data query through the repository and caches its unfiltered results. The query
 * may be wrapped in an outer filtering SELECT and given an ORDER BY. The filter comes from a
 * parsed filter template via SqlDataQueryValidator, from a raw condition expression screened for
 * ';' and listed keywords, or from both. Filtered requests go straight to the repository. Other
 * requests go through the cache, keyed by query id, sort and parameter values, and a cached load
 * uses a doubled timeout and stamps the result with the query tag. Evictions are reported through
 * CachedDataQuerySqlRemoved.
 */
using System;
using System.Data.Common;
using System.Linq;
using System.Text.RegularExpressions;
using Valnonex.Common;
using Valnonex.Common.Collections;
using Valnonex.Common.Json;
using Valnonex.DataLayer.Common;
using Valnonex.DataLayer.Persistence;
using Valnonex.Pandora.Contracts.DataQuery;
using Valnonex.Pandora.Persistence.Contracts;
using Valnonex.Persistence.Contracts;
using talnerex.SPS.DataLayer;
using talnerex.SPS.DataLayer.Query;
using talnerex.SPS.DataLayer.Schema;

namespace Valnonex.Pandora.BizLogic.DataQuery
{
    public class SqlDataQueryService : ISqlDataQueryService
    {
        /// <summary>
        /// Invoked with the cache key of each removed entry, via RemovedSqlCallback.
        /// </summary>
        public Action<String> CachedDataQuerySqlRemoved { get; set; }

        /// <summary>
        /// Matched as case-insensitive substrings, so a condition is rejected if these letters
        /// appear anywhere, even inside a longer identifier.
        /// </summary>
        private static readonly String[] ProhibitedLexemes = new[]
                                                              {
                                                                  "select", 
                                                                  "commit", 
                                                                  "exec", 
                                                                  "sp_execute", 
                                                                  "rollback"
                                                              };

        /// <summary>
        /// Permits only word characters, dots and square brackets, so "T.[Name]" passes while "Name
        /// desc" fails and is dropped from the sort.
        /// </summary>
        private static readonly Regex SafeColumnNamePattern = new Regex(@"^[\w\.\[\]]+$", RegexOptions.Compiled);

        private readonly ICollectionCache<String, DataQueryRequestResult> _dataQuerySqlResultCache;
        private readonly IDataQueryRepository _repository;

        /// <summary>
        /// Read from settings on every access, defaulting to 60 seconds.
        /// </summary>
        private static int SqlDataQueryTimeout => talnerex.SPS.Config.Provider.Settings.GetInt("SQLDataQueryTimeoutSeconds", 60);

        public SqlDataQueryService(ICacheProvider cacheProvider, IDataQueryRepository repository)
        {
            _repository = repository;
            _dataQuerySqlResultCache = cacheProvider.Create<String, DataQueryRequestResult>("DataQuerySqlItemsCache");
            // The cache provider may return no cache; then results are loaded directly each time.
            if (_dataQuerySqlResultCache != null)
                _dataQuerySqlResultCache.RemovedCallback = RemovedSqlCallback;
        }

        public DataQueryRequestResult GetSqlQueryDataInternal(
            DataQueryInfo dataQuery,
            DataQueryCacheInfo cacheInfo,
            DataQueryRequestInfo requestInfo)
        {
            String sqlText = dataQuery.SqlQuery;
            Guid id = dataQuery.Id;
            Guid eTag = dataQuery.Tag;
            Boolean allowCache = cacheInfo.AllowCache;

            // The tuple holds the template WHERE text, a SQL prefix placed before the outer
            // select, and a callback that adds command parameters.
            var template = ConstructTemplateWhere(sqlText, requestInfo);
            var templExpression = template.Item1;
            var prefix = template.Item2;
            var prepare = template.Item3;

            var condition = ConstructConditionWhere(requestInfo);
            if (templExpression != null || condition != null)
            {
                // With only one part present, concatenating with null yields that part alone;
                // template "A > @p" plus condition "B = 1" gives "(A > @p) AND (B = 1)".
                var templateExpr = templExpression == null || condition == null
                                       ? templExpression + condition
                                       : "(" + templExpression + ") AND (" + condition + ")";
                
                // The original query becomes derived table R, so the filters apply to its output
                // columns.
                sqlText = prefix + "\r\n" + "SELECT R.* FROM (" + sqlText + ") as R WHERE (" + templateExpr + ")";

                // если добавлены условия отбора, 
                // то результат запроса не может быть сохранен в кеш
                allowCache = false;
            }

            // Blank or non-matching column names are skipped rather than rejected, and any order
            // type other than Asc becomes Desc.
            string[] orderBy = requestInfo?.OrderBy?
                .Where(o => !string.IsNullOrWhiteSpace(o.Column) && SafeColumnNamePattern.IsMatch(o.Column))
                .Select(o => o.Column + " " + (o.Type == OrderType.Asc ? "Asc" : "Desc"))
                .ToArray() ?? Array.Empty<string>();

            if (orderBy.Length > 0)
            {
                // Appended after any wrapper, so it sorts the filtered outer result.
                sqlText = sqlText + " Order By " + string.Join(",", orderBy);
            }

            if (!allowCache)
            {
                // Filtered or non-cacheable requests use the normal timeout.
                return _repository.GetSqlQueryData(sqlText, SqlDataQueryTimeout, prepare);
            }

            // Sort order and each parameter as name=JSON value are part of the key, so differing
            // requests get separate entries. RemoveCacheItems finds entries by searching keys for
            // the id's text.
            String cacheKey = cacheInfo.GetCacheKey(id) + "|" + string.Join(",", orderBy) + "|"
                              + string.Join(",", requestInfo?.CustomFilters?.Parameters?.Cast<QueryFilterParameter>()
                                                     .Select(p => p.Name + "=" + p.Value.ToJson()) ?? Enumerable.Empty<string>());

            // The loader runs only when the key is absent; the expiry is CacheInterval * 60, so an
            // interval of 5 gives 300.
            return _dataQuerySqlResultCache != null
                       ? _dataQuerySqlResultCache.AddOrGetExisting(
                           cacheKey,
                           () => GetTaggedSqlQueryData(sqlText, cacheInfo, eTag, prepare),
                           cacheInfo.CacheInterval * 60)
                       : GetTaggedSqlQueryData(sqlText, cacheInfo, eTag, prepare);
        }

        private DataQueryRequestResult GetTaggedSqlQueryData(String sql, DataQueryCacheInfo cache, Guid eTag, Action<DbCommand> prepare)
        {
            DataQueryRequestResult result = _repository.GetSqlQueryData(sql, SqlDataQueryTimeout * 2, prepare);
            // Attaches the query's tag to the result along with the original cache settings.
            result.CacheInfo = new DataQueryCacheInfo(cache.AllowCache, cache.CultureSensitive, cache.CacheInterval, eTag);
            return result;
        }

        private static String ConstructConditionWhere(DataQueryRequestInfo requestInfo)
        {
            String where;
            QueryFilterCondition condition = requestInfo.CustomFilters?.Conditions?.FirstOrDefault();

            // Only the first condition is used. It yields null when that condition is missing, has
            // no value or is not marked as an expression.
            if (condition?.Value?.Length > 0 == false || !condition.IsExpression)
                return null;

            where = condition.Value[0].Replace("\\n", " ");

            // Literal "\n" sequences have already become spaces; a semicolon is refused so the
            // expression cannot end the statement.
            if (where.IndexOf(";", StringComparison.Ordinal) > -1)
                throw new PandoraException("Valnonex.Pandora.BizLogic.DataQuery.DataQueryService.FilterExpressionDoesNotAllowSymbol",
                                           "For security reason , the Data Query Filter expression does not allow `{0}` symbol", ';');

            if (Array.Exists(ProhibitedLexemes, w => where.IndexOf(w, StringComparison.OrdinalIgnoreCase) > -1))
                throw new PandoraException("Valnonex.Pandora.BizLogic.DataQuery.DataQueryService.ProhibitedLexeme",
                    "For security reason the Data Query Filter expression has been rejected as keeps prohibited lexeme");

            return where;
        }

        private (string, String, Action<DbCommand>) ConstructTemplateWhere(String sqlText,
                                                                                 DataQueryRequestInfo requestInfo)
        {
            // With no template there is no WHERE text or prefix, but the callback still binds
            // every custom parameter by name.
            if (String.IsNullOrEmpty(requestInfo.FilterTemplate))
                return (null, null, (c) =>
                {
                    if (requestInfo?.CustomFilters?.Parameters == null)
                        return;
                    foreach (QueryFilterParameter p in requestInfo?.CustomFilters?.Parameters)
                        c.AddParameter(p.Name, p.Value);
                });

            // Typed parameters let the parsed template refer to them.
            var parameters = new AsqlParameterCollection();

            if (requestInfo.CustomFilters?.Parameters?.Length > 0)
            {
                foreach (QueryFilterParameter p in requestInfo.CustomFilters.Parameters)
                    parameters.Add(p.Name, p.Type, p.Value);
            }

            var validator = new SqlDataQueryValidator();
            // The columns are taken from the query text, and the template expression is parsed
            // against them.
            var columns = validator.GetColumns(sqlText);

            var expression = validator.ParseExpression(requestInfo.FilterTemplate, columns, parameters);
            
            // Returns the same three-part tuple: WHERE text, prefix and parameter callback.
            return validator.GetSql(expression, parameters);
        }

        public void RemoveCacheItems(Guid id, Action<String> cachedDataQueryRemoved)
        {
            // Selects every key containing the id's text, covering all sort and parameter variants
            // of that query, and reports each removed key.
            var keys = _dataQuerySqlResultCache.Where(k => k.Contains(id.ToString()));

            foreach (var key in keys)
            {
                _dataQuerySqlResultCache.RemoveEntry(key);
                cachedDataQueryRemoved?.Invoke(key);
            }
        }

        /// <summary>
        /// Adapts the cache's removal signature to the public key-only delegate.
        /// </summary>
        private void RemovedSqlCallback(String key, DataQueryRequestResult removedItem)
        {
            CachedDataQuerySqlRemoved?.Invoke(key);
        }
    }
}
