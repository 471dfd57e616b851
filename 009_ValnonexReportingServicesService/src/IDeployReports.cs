/*
 * Declares report deployment to a Report Server root folder. It covers creating the root data
 * source, deploying a whole local folder, one subfolder or one file (each returning an int), and a
 * prerequisite check. Progress is read-write.
 */
using talnerex.SPS.Utility.Progress;

namespace Valnonex.ReportingServices.Services
{
  /// <summary>
  /// Distributes a set of RDL files to a Report Server root folder.
  /// </summary>
  public interface IDeployReports
  {
    string ServerRootFolder { get; }

    ProgressInfo Progress { get; set; }

    void CreateRootDataSource(string dbSourceName, string description, ConnectionType conType, string connectionString, string dbUserName, string dbPassword, ConnectionAuthentication conAuth);

    /// <summary>
    /// Differs from the overload above only by the extra Security argument.
    /// </summary>
    void CreateRootDataSource(string dbSourceName, string description, ConnectionType conType, string connectionString, string dbUserName, string dbPassword, ConnectionAuthentication conAuth, Security securityRetrieval);

    int DeployFolder(string localRootFolder);

    int DeployFolder(string localRootFolder, string folderToDeploy);

    int DeployFile(string localRootFolder, string fileToDeploy);

    void CheckPrerequisits();
  }
}
