/*
 * Counts the rows of the object state work queue table for each State value and returns the counts
 * as named items of a ProcessStatistics.
 */
namespace Valnonex.LicenseManager.BizLogic
{
    using System;
    using System.Collections.Generic;
    using Valnonex.Contracts.LicenseManagement.DataContracts;
    using Valnonex.Contracts.LicenseManagement.ServiceContracts;

    /// <summary>
    /// The queue of objects whose licence state is to be recalculated (table LCMObjectStateWorkQueue,
    /// column State: 0 queued, 1 running, 2 completed).
    /// </summary>
    public class ObjectStateWorkQueueService : IObjectStateWorkQueueService
    {
        public ProcessStatistics GetStatistics()
        {
            var statistics = new ProcessStatistics();
            string[] captions = { "QueuedItemsCount", "RunningItemsCount", "CompletedItemsCount" };
            // The loop index is both the State value queried and the caption index (0 queued, 1
            // running, 2 completed), so the order of the captions array must follow the State
            // codes.
            for (int state = 0; state < captions.Length; state++)
            {
                // When the table is missing, each count is 0 instead of a query, so the statistics
                // still get one item per caption.
                object count = Stubs.Data.SqlDb.TableExists("LCMObjectStateWorkQueue")
                    ? Stubs.Data.SqlDb.Scalar("SELECT COUNT(*) FROM LCMObjectStateWorkQueue WHERE State = @state", new Dictionary<string, object> { { "@state", state } })
                    : 0;
                // The count is turned into text with the invariant culture, so the value string
                // does not depend on the server's locale.
                statistics.Details.Add(new ProcessItem { Caption = captions[state], Value = Convert.ToString(count, System.Globalization.CultureInfo.InvariantCulture) });
            }

            return statistics;
        }
    }
}
