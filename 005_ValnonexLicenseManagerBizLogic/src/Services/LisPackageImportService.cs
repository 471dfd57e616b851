/*
 * Watches two folders for .lis update packages. The first is an inbox taken from configuration;
 * the second is a message inbox under the message handler's inbox path. Activation makes sure both
 * folders exist, then starts one background pass. That pass moves the first inbox package into the
 * message inbox, if the LIS certificate is valid and the file can be opened exclusively. It then
 * hands the first package found in the message inbox to a message task factory. Both paths are
 * cached in fields on first setup, and the lookup needs them set.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Valnonex.DataProcessing.Core;
using Valnonex.DataProcessing.Contracts;
using talnerex.LicenseManager.BizLogic;
using talnerex.LicenseManager.BizLogic.Components;
using talnerex.SPS.Config;

namespace Valnonex.LicenseManager.BizLogic.Services
{
    public class LisPackageImportService : ILisPackageImportService
    {
        public void ActivateLisPackageFolderLookup()
        {
            // Folder setup runs on the caller's thread so path or creation errors surface here;
            // the task started next is not awaited, so the call returns before the lookup
            // finishes.
            InitMessageInboxFolder();
            InitLISInboxFolder();

            Task.Run(() => LisPackageFolderLookup());
        }

        private void LisPackageFolderLookup()
        {
            // The inbox step runs before the message-inbox step, so a package moved by the first
            // can be handed on in the same pass; each step handles at most one file.
            InboxFolderLookup(_inboxPath, (filePath) =>
            {
                if (!LisCatalog.Instance.IsLisCertificateValid())
                {
                    LogHelper.LogInfo("Can't run LIS Online Update process. Certificate is expired. Contact Valnonex support.");
                    // With an invalid certificate the package stays in the inbox untouched.
                    return;
                }

                MoveFileToMesssageInbox(filePath);
            });

            InboxFolderLookup(_messageInboxPath, (filePath) =>
            {
                LogHelper.LogInfo("File '" + filePath + "' is came for processing for LIS");
                _messageToTaskConvertor.Value.CreateTask(filePath);
            });
        }

        private void InitMessageInboxFolder()
        {
            if (string.IsNullOrEmpty(_messageInboxPath))
            {                
                // Packages are placed in a fixed subfolder of the message handler's inbox.
                _messageInboxPath = Path.Combine(_messageHandlerSettings.InboxPath, "Valnonex.LisUpdatePackage");
            }

            if (!Directory.Exists(_messageInboxPath))
            {
                Directory.CreateDirectory(_messageInboxPath);
            }
        }

        private void InitLISInboxFolder()
        {
            if (string.IsNullOrEmpty(_inboxPath))
            {
                // The configured value is trimmed and may be relative; MakeFullPath turns it into
                // an absolute path.
                var configItemPath = Provider.Settings["talnerex.LicenseManager-inboxPath"].Trim();
                _inboxPath = MakeFullPath(configItemPath);
            }

            if (!Directory.Exists(_inboxPath))
            {
                Directory.CreateDirectory(_inboxPath);
            }
        }

        private void InboxFolderLookup(string inboxFolderPath, Action<string> action)
        {
            if (Directory.Exists(inboxFolderPath))
            {
                // Only top-level .lis files are considered, and only the first name returned is
                // acted on.
                string[] fileNames = Directory.GetFiles(inboxFolderPath, "*.lis", SearchOption.TopDirectoryOnly);

                if (fileNames.Length > 0)
                {
                    action.Invoke(fileNames[0]);
                }
            }
            else
            {
                // A missing folder is logged, not thrown, so the pass simply skips that step.
                LogHelper.Log.Error("Invalid path: {0}", inboxFolderPath);
            }
        }

        private void MoveFileToMesssageInbox(string fullFilePath)
        {
            // Up to 5 attempts 30 seconds apart. An IOException from the exclusive open (the file
            // still held elsewhere) or from the move triggers a retry, and the fifth failure is
            // rethrown.
            var maxAttempts = 5;
            var attemptNumber = 0;

            while (attemptNumber < maxAttempts)
            {
                try
                {
                    using (var file = File.Open(fullFilePath, FileMode.Open, FileAccess.Read, FileShare.None))
                    {
                        // just try to read LiS package by exclusive, but not parse it.
                        // When we finished with IO processing we can post package to Message queue
                    }

                    //Do not move file yet, if previous option has not processed
                    var fileTargetPath = Path.Combine(_messageInboxPath, Path.GetFileName(fullFilePath));
                    // A same-named package still in the message inbox blocks the move: the method
                    // waits 30 seconds once and returns, leaving the file for a later pass.
                    if (File.Exists(fileTargetPath))
                    {
                        LogHelper.LogWarning($"Previous import file '{fileTargetPath}' is not processed yet.");
                        Thread.Sleep(TimeSpan.FromSeconds(30));
                        return;
                    }
                    File.Move(fullFilePath, fileTargetPath);
                }
                catch (IOException ex)
                {
                    attemptNumber++;

                    if (attemptNumber >= maxAttempts)
                    {
                        throw ex;
                    }

                    LogHelper.LogInfo(string.Format("Could not read processed file {0} wait 30 sec and try to read again. Attempts - {1}", fullFilePath, attemptNumber));
                    Thread.Sleep(TimeSpan.FromSeconds(30));
                    continue;
                }

                break;
            }
        }

        private string MakeFullPath(string psPath)
        {
            // UNC paths (leading \\) and drive paths such as C:\x are used as given. Anything else
            // is combined with the application base path, which is itself resolved against the
            // AppDomain base directory when relative. Example: "Inbox", base "App" and domain
            // directory C:\Srv\ give C:\Srv\App\Inbox.
            if (IsNetworkPath(psPath) || IsAbsolutePath(psPath))
            {
                return psPath;
            }

            var basePath = Provider.Instance.ApplicationBasePath;
            if (!IsAbsolutePath(basePath))
            {
                Uri fullPath = new Uri(AppDomain.CurrentDomain.BaseDirectory);
                Uri.TryCreate(fullPath, basePath, out var upath);
                basePath = upath.LocalPath;
            }

            return Path.Combine(basePath, psPath);
        }

        private bool IsNetworkPath(string apath)
        {
            return apath.IndexOf(@"\\") == 0;
        }

        private bool IsAbsolutePath(string appPath)
        {
            // Only the backslash drive form counts; C:/x is treated as relative.
            return appPath.IndexOf(@":\") == 1;
        }

        private string _inboxPath;
        private string _messageInboxPath;
        /// <summary>
        /// The task factory is resolved from the container the first time a package is handed on.
        /// </summary>
        private readonly Lazy<IMessageTaskFactory> _messageToTaskConvertor = new Lazy<IMessageTaskFactory>(() => Valnonex.Hosting.Contracts.ContainerFactory.Resolver.Get<IMessageTaskFactory>());

        private static readonly MessageHandlerSettings _messageHandlerSettings = new MessageHandlerSettings();
    }
}
