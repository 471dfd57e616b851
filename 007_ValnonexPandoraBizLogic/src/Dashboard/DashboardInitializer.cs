/*
 * Once, shortly after startup, this checks for a configuration marker row. If the license is
 * missing, it disables a fixed set of navigation items. It then removes the marker so later
 * startups skip the work. Initialize only schedules a background task and returns. The task reads
 * the marker, asks the licensing provider, updates the items and clears the navigation cache, and
 * retries after any exception.
 */
using Valnonex.Common;
using Valnonex.Hosting.Contracts;
using Valnonex.Pandora.Contracts;
using System;
using System.Threading.Tasks;
using talnerex.SPS.DataLayer;
using talnerex.SPS.DataLayer.Command;

namespace Valnonex.Pandora.BizLogic.Dashboard
{
    static class DashboardInitializer
    {
        /// <summary>
        /// Navigation item IDs that are put into an IN condition on ID when the items are switched
        /// off.
        /// </summary>
        private static readonly Guid[] NewDashboards =
        {
            Guid.Parse("6eef53e7-d354-ef11-6fa5-0050569004e4"),
            Guid.Parse("629cc318-e254-ef11-6fa5-0050569004e4"),
            Guid.Parse("9C0747AC-25DF-EF11-51B1-005056907EB6"),
            Guid.Parse("8F25F8E3-20F5-EF11-4BB1-005056907EB6"),
            Guid.Parse("A593D1BB-0CF9-EF11-4EB1-005056907EB6"),
            Guid.Parse("a43a2fc4-4587-ef11-79a5-005056901f1a"),
            Guid.Parse("c5466d13-03d4-ef11-2a86-ec63d7895110"),
            Guid.Parse("888f3ae4-23e2-ef11-6f97-74782784dac1"),
            Guid.Parse("8535059f-eb3a-f011-188b-000c2921fb81"),
            Guid.Parse("2dc73e31-5f6a-f011-b4be-010101010000"),
            Guid.Parse("423e6fbb-606a-f011-b4be-010101010000"),
        };

        // Запускаем фоновую задачу для отключения новых дашбордов,
        // если они не лицензированы и соответствующий флаг установлен
        public static void Initialize(IDependencyResolver resolver)
        {
            // The task is not awaited, so the caller continues at once and failures show up only
            // in the log.
            Task.Run(async () =>
            {
                // The first check starts one minute after Initialize is called.
                await Task.Delay(TimeSpan.FromMinutes(1));

                var loopCount = 1;
                var log = resolver.Get<ILog>();

                // loopCount runs from 1 to 9, so at most nine attempts are made. After the ninth
                // failure it becomes 10 and the task ends with no further message.
                while (10 > loopCount)
                {
                    try
                    {
                        // The marker row's presence is the only trigger, and security checks are
                        // turned off for this read.
                        var requestCfg = new FragmentRequestBase("PDRDwpConfigurationClass", ColumnSelectOption.MainColums, "ID")
                        {
                            IsSecured = talnerex.SPS.DataLayer.Security.IsSecured.No,
                            Where = "[Key] = 'M42NewDashboardsInitialized'"
                        };

                        requestCfg.Load();

                        var table = requestCfg.DataSet.Tables[0];
                        // No marker row means the work was already done, so nothing runs and the
                        // loop ends at the break below.
                        if (table.Rows.Count > 0)
                        {
                            log.Info("Starting check M42NewDashboards license...");

                            var isLicensed = talnerex.SPS.Licensing.Provider.Instance.IsLicensed("M42NewDashboards");

                            if (!isLicensed)
                            {
                                log.Info("M42NewDashboards is not licensed");

                                var request = new UpdateQueryCommand(SPSDataEngineSchemaReader.ClassGetIDFromName("PDRNavigationItemClassBase"), "Enabled", 
                                    "0 As Enabled", Common.AsqlHelper.BuildInCondition("ID", NewDashboards));
                                request.Execute();

                                // The navigation cache is cleared only when items were actually
                                // disabled.
                                resolver.Get<INavigationService>().ClearCache();
                            }

                            // The marker is removed only after the license step succeeds, whether
                            // licensed or not. An exception before this point leaves the marker in
                            // place, so the next attempt repeats the whole check.
                            var dqcRequest = new DeleteQueryCommand(SPSDataEngineSchemaReader.ClassGetIDFromName("PDRDwpConfigurationClass"), "[Key] = 'M42NewDashboardsInitialized'");
                            dqcRequest.Execute();

                            log.Info("Checking M42NewDashboards license finished");
                        }

                        break;
                    }
                    catch
                    {
                        log.Warning($"Checking M42NewDashboards license failed. Attempt {loopCount}.");
                        await Task.Delay(TimeSpan.FromMinutes(1));
                        loopCount++;
                    }
                }
            });
        }
    }
}
