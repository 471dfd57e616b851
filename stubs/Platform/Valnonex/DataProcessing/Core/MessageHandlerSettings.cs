// Stand-in for the application platform: where the data-processing message handlers keep their packages.
using System.IO;

namespace Valnonex.DataProcessing.Core
{
    public class MessageHandlerSettings
    {
        /// <summary>Root folder of the queues (setting DataProcessing.DataPath, else a folder under the temp path).</summary>
        public string DataPath => Stubs.StubSettings.Get("DataProcessing.DataPath") ?? Path.Combine(Path.GetTempPath(), "Valnonex", "DataProcessing");

        /// <summary>Folder of the message inboxes (setting DataProcessing.InboxPath, else Inbox under DataPath).</summary>
        public string InboxPath => Stubs.StubSettings.Get("DataProcessing.InboxPath") ?? Path.Combine(DataPath, "Inbox");

        /// <summary>Extension of a package file beside its folder.</summary>
        public string DataFileExtension => Stubs.StubSettings.Get("DataProcessing.DataFileExtension", "zip");
    }
}
