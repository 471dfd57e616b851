/*
 * Builds paths under the configured message data folder and deletes either a package's extracted
 * folder or its packed file there. Both methods return quietly when the target is absent, and they
 * log a delete failure as a warning rather than throwing it, so callers can use them as
 * best-effort cleanup.
 */
using System;
using System.IO;
using Valnonex.DataProcessing.Core;

namespace Valnonex.LicenseManager.BizLogic.Services
{
    internal static class PackageService
    {
        private static readonly talnerex.SPS.Instrumentation.ILogger Log = talnerex.SPS.Instrumentation.LoggerManager.GetLog(typeof(PackageService));
        private static readonly MessageHandlerSettings MessageSettings = new MessageHandlerSettings();

        public static void DeletePackageFolder(string queueName, string packageName, Guid? wfProcessId = null)
        {
            // The folder path is DataPath/queueName/packageName; for example, DataPath D:\data
            // with queue q1 and package p1 gives D:\data\q1\p1.
            var folder = Path.Combine(MessageSettings.DataPath, queueName, packageName);
            if (!Directory.Exists(folder))
                return;

            try
            {
                // The recursive delete removes the folder and everything inside it; wfProcessId
                // only appears in the warning text.
                Directory.Delete(folder, true);
            }
            catch (Exception ex)
            {
                Log.Warning($"Cannot delete target folder for ConnectorWorkflow. WF instance ID: {wfProcessId}. Path: {folder}", ex);
            }
        }

        public static void DeletePackageFile(string queueName, string packageName, Guid? wfProcessId = null)
        {
            var folder = Path.Combine(MessageSettings.DataPath, queueName, packageName);
            // The file sits beside the folder with the extension appended; for example,
            // D:\data\q1\p1 with extension zip gives D:\data\q1\p1.zip.
            var package = folder + "." + MessageSettings.DataFileExtension;

            if (!File.Exists(package))
                return;

            try
            {
                File.Delete(package);
            }
            catch (Exception ex)
            {
                Log.Warning($"Cannot delete package file for ConnectorWorkflow. WF instance ID: {wfProcessId}. Path: {package}", ex);
            }
        }
    }
}
