using System;
using System.Collections.Generic;
using System.IO;
using Valnonex.Common.Collections;
using Valnonex.DWP.Workflows.BizLogic;
using Valnonex.DWP.Workflows.Contracts.Persistence;
using Valnonex.DWP.Workflows.Contracts.Services;
using Xunit;

namespace Valnonex.Tests.Part004
{
    /// <summary>The flow service with the workflow repository (part 001) loaded as well.</summary>
    public class FlowServiceTests
    {
        // jobs 1 to 8: the flow service builds its document service (parameter service, action catalogue), which needs
        // WF4 types: on Mono every flow service job stops there, before any flow is read
        [Fact]
        public void The_flow_service_stops_at_WF4()
        {
            var folder = Path.Combine(Path.GetTempPath(), "h004-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            var container = Stubs.PlatformBootstrap.Start(new Dictionary<string, string>
            {
                ["ApplicationBasePath"] = folder,
                ["SeedSql"] = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "004", "seed.sql"),
                ["BlobFolder"] = Path.Combine(folder, "blob"),
            }, new[] { typeof(Valnonex.ServiceRepository.BizLogic.Services.XamlComponentService).Assembly, typeof(FlowService).Assembly });
            // the action service without part 007's entity data service (not built yet), as the other tests use it
            container.RegisterInstance<IFlowActionService>(new FlowActionService(null, null, container.Get<IFlowActionRepository>(), container.Get<ICacheProvider>(), null, container));

            var ex = Assert.ThrowsAny<Exception>(() => container.Get<IFlowService>());
            // a WF4 type in a signature (the parameter service maps onto System.Activities.Activity) or in the catalogue
            Assert.True(ex is TypeLoadException || ex.ToString().Contains("System.Activities"), ex.ToString());
            Assert.Contains("FlowService..ctor", ex.ToString());
        }
    }
}
