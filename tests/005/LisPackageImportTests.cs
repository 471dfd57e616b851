/*
 * Starts the LIS package folder lookup with two packages in place. One is dropped into the
 * catalogue inbox, and the other already sits in the data-processing inbox for LIS update
 * packages. The test waits until the queued package has become a message task. The dropped package
 * stays where it is, because the catalogue certificate is refused.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using Valnonex.DataProcessing.Core;
using Valnonex.LicenseManager.BizLogic.Services;
using Xunit;

namespace Valnonex.Tests.Part005
{
    public class LisPackageImportTests : Part005Fixture
    {
        [Fact]
        public void PackagesWaitInTheInboxWhileTheCatalogueCertificateIsRefusedAndQueuedOnesBecomeTasks()
        {
            string inbox = Path.Combine(BasePath, "lis-inbox");
            string messageInbox = Path.Combine(BasePath, "data", "Inbox", "Valnonex.LisUpdatePackage");
            Directory.CreateDirectory(inbox);
            Directory.CreateDirectory(messageInbox);
            string dropped = Path.Combine(inbox, "catalogue.lis");
            string queued = Path.Combine(messageInbox, "earlier.lis");
            File.WriteAllText(dropped, "lis");
            File.WriteAllText(queued, "lis");

            new LisPackageImportService().ActivateLisPackageFolderLookup();

            // SpinUntil polls for up to 10 seconds, because the task for the queued file appears
            // only after activation returns.
            Assert.True(SpinWait.SpinUntil(() => MessageTaskFactory.CreatedTasks.Contains(queued), 10000));
            Assert.True(File.Exists(dropped));
            // The dropped package is not moved into the message inbox.
            Assert.False(File.Exists(Path.Combine(messageInbox, "catalogue.lis")));
        }
    }
}
