/*
 * Measures how long a stored data query takes, and how much of that time comes from keyword search
 * and from individual subquery columns. StartAnalysis stores an operation in a 30-minute cache and
 * starts ExecuteAnalysis in the background. ExecuteAnalysis then runs the query over and over, two
 * seconds apart. Each pass times one variant and writes the elapsed milliseconds onto the cached
 * operation. GetAnalysisResult reads that shared operation, turns the timings into percentages and
 * can set the Cancel flag that ends the loop, so callers poll it with the returned id.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Security.Principal;
using System.Threading;
using System.Threading.Tasks;
using Valnonex.Common;
using Valnonex.Common.Collections;
using Valnonex.Pandora.Contracts.DataQuery;
using Valnonex.Persistence.Contracts;
using talnerex.SPS.Security;

namespace Valnonex.Pandora.BizLogic.DataQuery
{
    public class DataQueryAnalysisService : IDataQueryAnalysisService
    {
        private readonly ICollectionCache<string, DataQueryAnalysisOperation> _analysisCache;
        private readonly IDataQueryService _dataQueryService;
        private readonly IDbProvider _dbProvider;

        public DataQueryAnalysisService(ICacheProvider cacheProvider, IDataQueryService dataQueryService, IDbProvider dbProvider)
        {
            // Entries expire after 30 minutes. After that, GetAnalysisResult returns null and the
            // next ExecuteAnalysis pass stops.
            _analysisCache = cacheProvider.Create<string, DataQueryAnalysisOperation>("DataQueryAnalysis", TimeSpan.FromMinutes(30));
            _dataQueryService = dataQueryService;
            _dbProvider = dbProvider;
        }

        public string StartAnalysis(DataQueryAnalysisInfo info)
        {
            var dq = _dataQueryService.Get(info.DataQuery, (DeviceType?)null, null);

            var operationId = Guid.NewGuid().ToString();

            // Only columns whose Expression contains "subquery", in any letter case, are timed. A
            // null value marks a column not yet measured. Two such columns with the same Name make
            // ToDictionary throw.
            var analysisResult = new DataQueryAnalysisOperation
            {
                Params = info,
                Results = dq.Columns.Where(c => c.Expression.IndexOf("subquery", StringComparison.InvariantCultureIgnoreCase) >= 0).ToDictionary(c => c.Name, c => (long?) null)
            };

            // The user name and role IDs are stored on the operation, and every background pass
            // builds the impersonated principal from them.
            if (info.User.HasValue)
            {
                analysisResult.UserName = _dbProvider.GetUnsecureData(
                    "SPSUserClassBase", 
                    "[Display-Expression] as Name", 
                    $"ID = '{info.User.Value}'", 
                    r => (string)r["Name"]).FirstOrDefault();
                analysisResult.Roles = _dbProvider.GetUnsecureData(
                    "SPSSecurityClassRole", 
                    "ID", 
                    $"Members.ID = '{info.User.Value}'", 
                    r => r["ID"].ToString()).ToArray();
            }

            _analysisCache.AddOrGetExisting(operationId, () => analysisResult);

            // The task is not awaited, so the id is returned at once.
            Task.Run(() => ExecuteAnalysis(operationId));

            return operationId;
        }

        public DataQueryAnalysisResult GetAnalysisResult(string operationId, bool cancel)
        {
            // An unknown or expired id gives null.
            if (!_analysisCache.TryGetEntry(operationId, out DataQueryAnalysisOperation analysisResult))
                return null;

            if (cancel)
            {
                // This only sets the flag. A pass already running still finishes and records its
                // time, then no further pass is scheduled. Completed stays false unless a pass set
                // it.
                analysisResult.Cancel = true;
            }

            var ret = new DataQueryAnalysisResult
            {
                Completed = analysisResult.Completed,
                ErrorMessage = analysisResult.ErrorMessage
            };

            // Until the first full pass has a time, only the status and error are reported.
            if (analysisResult.ExecuteTime == 0)
                return ret;

            ret.ExecutionTime = analysisResult.ExecuteTime;
            if (analysisResult.ExecuteWithoutKeywordTime > 0)
            {
                // This is the share of the total time attributed to keyword search. A total of 800
                // ms and 200 ms without keywords give 100 - 25 = 75. If dropping the keywords is
                // not faster, the result is 0.
                ret.KeywordSearchLatency = (analysisResult.ExecuteWithoutKeywordTime < analysisResult.ExecuteTime)
                    ? 100 - (int) (100 * analysisResult.ExecuteWithoutKeywordTime / analysisResult.ExecuteTime)
                    : 0;
                ret.NoKeywordExecutionTime = analysisResult.ExecuteWithoutKeywordTime;
            }

            // Column latency uses the same formula against the full time: a pass of 600 of 800 ms
            // gives 25. Null or zero entries report 0. A pair key such as "A|B" appears here as
            // its own entry.
            ret.Columns = analysisResult.Results.Select(r => new DataQueryAnalysisResultColumn
            {
                Name = r.Key,
                ExecutionTime = r.Value ?? 0,
                Latency = (r.Value > 0 && r.Value < analysisResult.ExecuteTime) ? 100 - (int)(r.Value * 100 / analysisResult.ExecuteTime) : 0,
            }).ToArray();

            return ret;
        }

        /// <summary>
        /// Holds the mutable state of one analysis, shared by the background loop and
        /// GetAnalysisResult. Zero times and null Results values mean that step has not run yet.
        /// </summary>
        private class DataQueryAnalysisOperation
        {
            public DataQueryAnalysisInfo Params{ get; set; }

            public Dictionary<string, long?> Results{ get; set; }

            public long ExecuteTime{ get; set; }

            public long ExecuteWithoutKeywordTime{ get; set; }

            public bool Cancel{ get; set; }

            public bool Completed { get; set; }

            public string UserName { get; set; }

            public string[] Roles { get; set; }

            public string ErrorMessage{ get; set; }
        }

        /// <summary>
        /// Runs one timing pass, choosing the variant from what is already recorded: first the full
        /// query with keywords, then without keywords, then each null column entry in turn, then
        /// once the two slowest columns together. Each recursive call runs its pass synchronously
        /// and returns at its Task.Delay, so the calls do not nest.
        /// </summary>
        private async void ExecuteAnalysis(string operationId)
        {
            if (!_analysisCache.TryGetEntry(operationId, out DataQueryAnalysisOperation analysisResult))
                return;

            var excludeColumns = new string[0];
            var keywords = "arbitrary word pattern";

            string excludeColumn;
            if (analysisResult.ExecuteTime == 0)
            {
                excludeColumn = "";
            }
            else if (analysisResult.ExecuteWithoutKeywordTime == 0)
            {
                excludeColumn = "";
                keywords = null;
            }
            else
            {
                // This picks the first column that is still unmeasured.
                excludeColumn = analysisResult.Results.Where(p => p.Value == null).Select(p => p.Key).FirstOrDefault();
                if (excludeColumn == null)
                {
                    // Once every column is measured, one more pass times the two slowest together
                    // under a key like "A|B". On the next pass that key's "|" ends the analysis.
                    // One subquery column or none also ends it here.
                    if (!analysisResult.Results.Keys.Any(c => c.IndexOf("|") > 0) &&
                        analysisResult.Results.Count > 1)
                    {
                        // Only this branch fills excludeColumns, which the column filter in the
                        // request below reads.
                        excludeColumns = analysisResult.Results.OrderByDescending(p => p.Value).Select(p => p.Key)
                            .Take(2)
                            .ToArray();
                        excludeColumn = String.Join("|", excludeColumns);
                    }
                    else
                    {
                        analysisResult.Completed = true;
                        return;
                    }
                }

                // Marking the entry 0 at once stops the next pass from picking it again. For a
                // pair, this adds a new key.
                analysisResult.Results[excludeColumn] = 0;
            }

            var dataQuery = _dataQueryService.Get(analysisResult.Params.DataQuery, (DeviceType?)null, null);
            var watch = Stopwatch.StartNew();
            IPrincipal principal = null;
            try
            {
                // The query runs as the analysed user by swapping Thread.CurrentPrincipal; the
                // finally block puts the previous one back.
                if (analysisResult.Params.User.HasValue)
                {
                    principal = Thread.CurrentPrincipal;
                    Thread.CurrentPrincipal = new SpsPrincipal(
                        new SpsIdentity(analysisResult.UserName, Guid.Empty, analysisResult.Params.User.Value, Guid.Empty, Guid.Empty),
                        analysisResult.Roles);
                }

                // Only the duration is used; the returned data is discarded.
                _dataQueryService.GetData(new DataQueryRequestInfo
                {
                    Columns = dataQuery.Columns
                        .Where(c => excludeColumns.Length == 0 || c.Name != excludeColumns[0] && (excludeColumns.Length == 1 || c.Name != excludeColumns[1]))
                        .Select(c => c.Name).ToArray(),
                    DataQueryId = dataQuery.Id,
                    PageSize = 100,
                    Search = keywords,
                    Filters = analysisResult.Params.Filters
                });
            }
            catch (PandoraException ex)
            {
                // A query error ends the analysis. Cancel stops rescheduling and Completed tells
                // pollers to stop. The elapsed time is still recorded below.
                analysisResult.Completed = analysisResult.Cancel = true;
                analysisResult.ErrorMessage = ex.Message;
            }
            finally
            {
                if (principal != null)
                {
                    Thread.CurrentPrincipal = principal;
                }
            }
            watch.Stop();

            // The time goes into the slot that selected this pass, which moves the next pass to
            // the following step. A 0 ms full run leaves ExecuteTime at 0, so that step repeats.
            if (excludeColumn == "")
            {
                if (keywords == null)
                    analysisResult.ExecuteWithoutKeywordTime = watch.ElapsedMilliseconds;
                else
                    analysisResult.ExecuteTime = watch.ElapsedMilliseconds;
            }
            else
            {
                analysisResult.Results[excludeColumn] = watch.ElapsedMilliseconds;
            }

            // Passes are 2 s apart. Cancel, or a missing cache entry on the next pass, ends the
            // chain.
            if (!analysisResult.Cancel)
            {
                await Task.Delay(2000);
                ExecuteAnalysis(operationId);
            }
        }
    }
}
