using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Web.Services.Protocols;
using System.Xml;
using System.Collections.Generic;
using talnerex.SPS.Config;
using Valnonex.ReportingServices.Services.ReportServer2010;
using Valnonex.Common;
using Valnonex.Resources;
using talnerex.SPS.Instrumentation;
using ILog = talnerex.SPS.Instrumentation.ILog;
using talnerex.SPS.Utility.Progress;

namespace Valnonex.ReportingServices.Services
{
  /// <summary>
  /// Provides methods to distribute a set of RDL files to the <see cref="ServerRootFolder"><c>Report Server root folder</c></see>.
  /// </summary>
  public class DeployReports : IDeployReports, IDisposable
  {
    #region Private members

    private bool _isDisposed = false;
    private ReportServerManagement _rsm;
    private Dictionary<string, object> _legacyReports;
    private int _totalReports;
    private int _currentReports;
    private static readonly ILog Log = LoggerManager.GetLogger(typeof(DeployReports));
    private static readonly ResHelper Res = GRM.GetHelper(typeof(DeployReports));
    /// <summary>
    /// This dictionary used for a report deployment. It defines a sections and parameters for each section needed to updated.
    /// </summary>
    private readonly Dictionary<String, String[]> _defParamValues;

    private const String ParmConsoleUrl = "U4UCONSOLEURL";
    private const String LegacyFileName = "LegacyReports.xml";
    private static readonly String PathReportsLogo = Path.Combine("Images", "ReportsLogo.png");
    private static readonly String PathDefaultReportsLogo = Path.Combine("Images", "Logos", "DefaultReportsLogo.png");
    /// <summary>
    /// The standart extension of a report file
    /// </summary>
    public const String ReportExtension = ".rdl";
    private string _consoleUrl;
    #endregion

    #region Properties

    /// <summary>
    /// Gets a base path for a Report Server root reports folder
    /// </summary>
    public string ServerRootFolder { get; private set; }

    /// <summary>
    /// Gets/sets <see cref="ProgressInfo">a progress informer object</see> to receive a deployment progress.
    /// </summary>
    public ProgressInfo Progress { get; set; }

    #endregion

    #region public methods

    /// <summary>
    /// Initializes an instance of <see cref="DeployReports"/> class.
    /// </summary>
    /// <param name="serverUrl">Url of the Report Server in the following format 'http://hostname/reportserver'.</param>
    /// <param name="serverRootFolder">Root reports folder on the Report Server where deployed files will be placed (ex.: /Root/Reports).</param>
    /// <param name="consoleHostName">Host name of the console server.</param>
    /// <param name="credentials">A <see cref="System.Net.ICredentials"/> object used for controlling authentification while contacting with the Report Server.
    /// If a value of null passed windows authentification will be used.</param>
    public DeployReports(string serverUrl, string serverRootFolder, string consoleHostName, ICredentials credentials = null)
    {
	    _consoleUrl = String.Format("http://{0}/SPS", consoleHostName);
      // The root must be absolute and more than just "/", e.g. "/Root/Reports"; one trailing slash
      // is removed next so paths can be built by appending "/name".
      if (String.IsNullOrEmpty(serverRootFolder) || !serverRootFolder.StartsWith("/") || serverRootFolder.Length <= 1) throw new DeployReportsException(Res.GetTypeString("InvalidRoot"));
      ServerRootFolder = serverRootFolder.EndsWith("/") ? serverRootFolder.Substring(0, serverRootFolder.Length - 1) : serverRootFolder;

      try
      {
        _rsm = new ReportServerManagement(serverUrl, credentials);
      }
      catch (SoapException ex)
      {
        throw new DeployReportsException((ex));
      }

      _defParamValues = new Dictionary<String, String[]>();
      // Report parameters in this section receive the console URL built from the host name.
      _defParamValues[ParmConsoleUrl] = new[] { _consoleUrl };
    }

    /// <summary>
    /// Create a root Report Server datasource
    /// </summary>
    /// <param name="dbSourceName">Name of the source to create.</param>
    /// <param name="description">Optional description for the source.</param>
    /// <param name="conType">Indicate DB type of the connection.</param>
    /// <param name="connectionString">Connection string for the newly created source</param>
    /// <param name="dbUserName">DB Username in case conAuth=SqlSql</param>
    /// <param name="dbPassword">DB Password in case conAuth=SqlSql</param>
    /// <param name="conAuth">Indicates what kind of authentitication should be used on <see cref="conType"/>.WinWin or <see cref="conType"/>.SqlSql</param>
    public void CreateRootDataSource(string dbSourceName, string description, ConnectionType conType, string connectionString, string dbUserName, string dbPassword, ConnectionAuthentication conAuth)
    {
      if (_isDisposed) throw new DeployReportsException(Res.GetTypeString("Disposed"));
      try
      {
        _rsm.CreateDataSource(dbSourceName, description, this.ServerRootFolder, conType, connectionString, dbUserName, dbPassword, conAuth, Security.Store);
      }
      catch (SoapException ex)
      {
        throw new DeployReportsException(ex);
      }
    }

    /// <summary>
    /// Create a root Report Server datasource
    /// </summary>
    /// <param name="dbSourceName">Name of the source to create.</param>
    /// <param name="description">Optional description for the source.</param>
    /// <param name="conType">Indicate DB type of the connection.</param>
    /// <param name="connectionString">Connection string for the newly created source</param>
    /// <param name="dbUserName">DB Username in case conAuth=SqlSql</param>
    /// <param name="dbPassword">DB Password in case conAuth=SqlSql</param>
    /// <param name="conAuth">Indicates what kind of authentitication should be used on <see cref="conType"/>.WinWin or <see cref="conType"/>.SqlSql</param>
    /// <param name="securityRetrieval">Specify where in the deployment process CredentialRetrieval is to be set. 
    /// For the native mode report server this parameter is ignored. 
    /// Normally this should have no effect.  However in the case of a restricted service account 
    /// (least privilege), the deployer and the service account may differ.  SetItemDataSource 
    /// requires Update on the item.  By setting CredentialRetrieval afterwards we are assigning 
    /// it a value even when the service account doesn't support Update.  This does mean that the 
    /// item is momentarily stored without a value for the property.
    /// Error when saving when CredentialRetrieval is <see cref="Security.Integrated"/>.  Integrated is not a valid value for SQL Server Mobile.
    /// </param>
    public void CreateRootDataSource(string dbSourceName, string description, ConnectionType conType, string connectionString, string dbUserName, string dbPassword, ConnectionAuthentication conAuth, Security securityRetrieval)
    {
      if (_isDisposed) throw new DeployReportsException(Res.GetTypeString("Disposed"));
      try
      {
        _rsm.CreateDataSource(dbSourceName, description, this.ServerRootFolder, conType, connectionString, dbUserName, dbPassword, conAuth, securityRetrieval);
      }
      catch (SoapException ex)
      {
        throw new DeployReportsException(ex);
      }
    }

    /// <summary>
    /// Deploys all folders and child reports from the specified local folder on the <see cref="ServerRootFolder">Report Server</see>.
    /// </summary>
    /// <param name="localRootFolder">Local main folder, whos children are going to be deployed on the Report Server. (ex.: C:\Program Files (x86)\update4u\SPS Server\WM\Reports\InventoryUpdate)</param>
    /// <returns>Number of warnings registered while deploying</returns>
    public int DeployFolder(string localRootFolder)
    {
      return DeployFolder(localRootFolder, "");
    }

    /// <summary>
    /// Deploys all folders and child reports from the specified local folder on the <see cref="ServerRootFolder">Report Server</see>.
    /// </summary>
    /// <param name="localRootFolder">Local main folder, whos children are going to be deployed on the Report Server. (ex.: C:\Program Files (x86)\update4u\SPS)</param>
    /// <param name="folderToDeploy">folderToDeploy whos children are going to be deployed on the Report Server.(ex.: WM\Reports\InventoryUpdate)</param>
    /// <returns>Number of warnings registered while deploying</returns>
    public int DeployFolder(string localRootFolder, string folderToDeploy)
    {
      if (_isDisposed) throw new DeployReportsException(Res.GetTypeString("Disposed"));
      if (String.IsNullOrEmpty(localRootFolder)) throw new DeployReportsException(Res.GetTypeString("LocalPathMissing"));

      if (folderToDeploy == null) folderToDeploy = String.Empty;
      var checkPath = Path.Combine(localRootFolder, folderToDeploy);
      if (!Directory.Exists(checkPath))
      {
        throw new DeployReportsException(Res.GetTypeString("FolderNotExist", checkPath));
      }

      Log.Info("");
      Log.Info(String.Format("Validating source folder '{0}' ...", checkPath));

      try
      {
        //If folderToDeploy specified + check availability of such folder on the server
        string serverRootPath = ServerRootFolder;
        if (!String.IsNullOrEmpty(folderToDeploy))
        {
          var strRelFldr = folderToDeploy.Replace("\\", "/");
          // The subfolder path is created on the server first, so the recursion starts from an
          // existing folder.
          CreateFolderHierarchy(this.ServerRootFolder, strRelFldr, null);
          serverRootPath += "/" + strRelFldr;
        }
        Log.Info("Validation passed succesfully.");

        //Init progress
        _totalReports = 0;
        _currentReports = 0;
        if (Progress != null)
        {
          // The file count is only needed for percentages, so the directory scan is skipped when
          // nobody listens for progress.
          _totalReports = Directory.GetFiles(checkPath, "*"+ReportExtension, SearchOption.AllDirectories).Length;
        }

        Log.Info("");
        Log.Info(String.Format("Start deploying folder '{0}' ...", serverRootPath));

        var rootFolder = new ReportItem(new DirectoryInfo(checkPath).Name, checkPath, serverRootPath);
        // Legacy entries are resolved against the server root, not the deployed subfolder, so one
        // legacy file covers the whole tree.
        _legacyReports = GetLegacyReports(localRootFolder, this.ServerRootFolder) ?? new Dictionary<string, object>();
        int warns, predef, custom;
        ProcessFolder(rootFolder, false, out warns, out predef, out custom);
        // Cleared so the legacy list only applies to this DeployFolder call.
        _legacyReports = null;

        Log.Info("");
        Log.Info(String.Format("Totally {0} predefined and {1} custom reports exist on the server.", predef, custom));

        if (Progress != null)
        {
          Progress.SetProgress(100);
        }
        return warns;
      }
      catch (SoapException ex)
      {
        throw new DeployReportsException(ex);
      }
    }

    /// <summary>
    /// Deploys one report from the specified local folder on the Report Server.
    /// </summary>
    /// <param name="localRootFolder">Local folder, where files are physically locaded. (ex.: C:\Program Files (x86)\update4u\SPS Server\WM\Reports) 
    /// This path used as a base while calculating a relative path on the server.
    /// If fileToDeploy contains a full path we need to ensure that <paramref name="localRootFolder"/> is relevant to that full path.</param>
    /// <param name="fileToDeploy">Local file to deploy on the server. (ex.: InventoryUpdate\General\Update_Local_JobHistory.rdl)</param>
    /// <returns>Number of warnings registered while deploying</returns>
    public int DeployFile(string localRootFolder, string fileToDeploy)
    {
      if (_isDisposed) throw new DeployReportsException(Res.GetTypeString("Disposed"));
      if (String.IsNullOrEmpty(localRootFolder)) throw new DeployReportsException(Res.GetTypeString("LocalPathMissing"));
      if (String.IsNullOrEmpty(fileToDeploy)) throw new DeployReportsException(Res.GetTypeString("LocalFileMissing"));

      string filePath = Path.Combine(localRootFolder, fileToDeploy);
      if (!File.Exists(filePath)) throw new DeployReportsException(Res.GetTypeString("FileNotExist", fileToDeploy));
      // The extension check ignores case here, unlike the folder scan in FillLocalInfo.
      if (!String.Equals(Path.GetExtension(fileToDeploy), ReportExtension, StringComparison.OrdinalIgnoreCase)) throw new Exception(Res.GetTypeString("WrongExtension", ReportExtension));

      try
      {
        //Calculate subdirectory (if exists) and create it on the server if required.
        var subfolders = Path.GetDirectoryName(fileToDeploy);
        if (!String.IsNullOrEmpty(subfolders))
        {
          subfolders = subfolders.Replace("\\", "/");
          CreateFolderHierarchy(this.ServerRootFolder, subfolders, null);
          subfolders = "/" + subfolders;
        }

        //Calculate path on the server (-extension)
        string reportName = Path.GetFileNameWithoutExtension(fileToDeploy);
        // subfolders is either empty, null or begins with "/", so concatenation gives e.g.
        // "/Root/General/Report1".
        string reportOnServer = this.ServerRootFolder + subfolders + "/" + reportName;
        Log.Info(String.Format("Processing report '{0}' ...", reportOnServer));
        if (Progress != null)
        {
          Progress.SendCurrent(reportOnServer);
        }

        //Care about earlier deployed/modified report and delete it to be able to create an updated one...
        switch (_rsm.GetItemType(reportOnServer))
        {
          case "Report":
            _rsm.DeleteItem(reportOnServer);
            Log.Info("Deleted: redeployment required.");
            break;
          case "Unknown":
            break;
          default:
            throw new DeployReportsException(Res.GetTypeString("ExistNotReport", reportOnServer));
        }

        Byte[] rdlContent = GetRdlFileContent(filePath);

        int warnings = _rsm.CreateReportFromFile(reportName, this.ServerRootFolder + subfolders, rdlContent, ServerRootFolder, _defParamValues);
        Log.Info((warnings == 0 ? "Succesfully deployed." : "Deployed with " + warnings + " warning(s)."));

        return warnings;
      }
      catch (SoapException ex)
      {
        throw new DeployReportsException(ex);
      }
    }

    /// <summary>
    /// Checks report server and folder accessibility and validates folder names
    /// </summary>
    public void CheckPrerequisits()
    {
      if (_isDisposed) throw new DeployReportsException(Res.GetTypeString("Disposed"));
      Log.Info(String.Format("Validating root folder '{0}' ...", this.ServerRootFolder));

      try
      {
        // A missing root is created from "/" downward before permissions on it are checked.
        if (_rsm.GetItemType(this.ServerRootFolder) != "Folder")
        {
          CreateFolderHierarchy("/", this.ServerRootFolder, null);
        }

        // Check if reports logo is created. If not, copy the default reports logo
        string wmDirectory = Path.Combine(Path.GetFullPath(talnerex.SPS.Config.Provider.Settings.ApplicationBasePath), "WM");
        string logoFile = Path.Combine(wmDirectory, PathReportsLogo);
        string defaultLogoFile = Path.Combine(wmDirectory, PathDefaultReportsLogo);

        // The default logo is copied only if no logo exists, so a customized logo is never
        // overwritten.
        if (!File.Exists(logoFile) && File.Exists(defaultLogoFile))
        {
          File.Copy(defaultLogoFile, logoFile);
        }

        Log.Info("Checking permissions ...");
        if (!_rsm.CheckFolderFullAccess(this.ServerRootFolder))
          throw new DeployReportsException(Res.GetTypeString("NoAccess", this.ServerRootFolder, this._rsm.ServerUrl));

        Log.Info("Validation passed succesfully.");
      }
      catch (SoapException ex)
      {
        throw new DeployReportsException(ex);
      }
    }

    /// <summary>
    /// Releases the connection to the Report Server used by the <see cref="DeployReports"/>.
    /// </summary>
    public void Dispose()
    {
      // Repeated Dispose calls do nothing; after disposal every public method throws.
      if (!_isDisposed)
      {
        _rsm.Dispose();
        _rsm = null;
        _isDisposed = true;
      }
    }

    #endregion //public methods

    #region private methods

    private void ProcessFolder(ReportItem parentFolder, bool justCreated, out int warningCount, out int predefinedCount, out int customCount)
    {
      warningCount = 0;
      predefinedCount = 0;
      customCount = 0;
      var subFolders = new Dictionary<String, ReportItem>();
      var reportFiles = new Dictionary<String, ReportItem>();

      // Server-only folders have no local path; they are only listed from the server, so all their
      // reports become deletion candidates.
      if (!String.IsNullOrEmpty(parentFolder.LocalPath))
      {
        FillLocalInfo(parentFolder, subFolders, reportFiles);
      }

      // A folder created just now has no server children, so querying the server for them is
      // skipped.
      if (!justCreated)
      {
        FillServerInfo(parentFolder, subFolders, reportFiles);
      }

      var reportsArrLocal = new ReportItem[reportFiles.Count];
      reportFiles.Values.CopyTo(reportsArrLocal, 0);
      // Sorting gives a deterministic processing order; the order comes from ReportItem's
      // comparison.
      Array.Sort(reportsArrLocal);
      foreach (var report in reportsArrLocal)
      {
        Log.Info(String.Format("Processing report '{0}' ...", report.ServerUrl));

        // Starts as a new deployment; an existing server report flips deploy off and may set
        // update, so at most one of the two calls below runs.
        bool deploy = true; //true - deploy, false - update
        bool update = false;

        if (Progress != null)
        {
          Progress.SendCurrent(report.ServerUrl);
        }

        byte[] rdlFileContent = null;
        if (!String.IsNullOrEmpty(report.LocalPath))
        {
          rdlFileContent = GetRdlFileContent(report.LocalPath);
        }

        //Remove reports that don't exist localy and are not predefined ones...
        if (report.ServerExists)
        {
          // A server report with no local file is deleted only if it has a report ID on the server
          // (predefined) or is listed in the legacy file; anything else is kept and counted as
          // custom.
          if (String.IsNullOrEmpty(report.LocalPath))
          {
            Guid nothing;
            if (_rsm.GetReportIDServer(report.ServerUrl, out nothing))
            {
              _rsm.DeleteItem(report.ServerUrl);
              report.ServerExists = false;
              Log.Info("Deleted: obsolete predefined report.");
            }
            else
            {
              //Also check whether it's a legacy item...
              if (_legacyReports.ContainsKey(report.ServerUrl.ToLower()))
              {
                _rsm.DeleteItem(report.ServerUrl);
                report.ServerExists = false;
                Log.Info("Deleted: legacy report.");
              }
              else
              {
                Log.Info("Nothing to do: custom report.");
                customCount++;
              }
            }
            // Skips deployment and progress for server-only reports; custom ones still count
            // toward customCount so their parent folder is not deleted.
            continue;
          }

          //Exists both on the disk and server several checks:
          deploy = false;
          //1. Definition check
          byte[] serverRdl = _rsm.GetItemDefinition(report.ServerUrl);
          // Only reached when the report exists locally, so rdlFileContent is non-null here; the
          // server copy is byte-compared with the file, and any difference, even whitespace or
          // encoding, causes an update.
          if (serverRdl.SequenceEqual(rdlFileContent))
          {
            Log.Info("Nothing to do. Definitions are equal.");
          }
          else
          {
            update = true;
          }
        }

        if (!String.IsNullOrEmpty(report.LocalPath))
        {
          int warns = 0;
          if (deploy)
          {
            warns = _rsm.CreateReportFromFile(report.Name, parentFolder.ServerUrl, rdlFileContent, this.ServerRootFolder, _defParamValues);
          }
          if (update)
          {
            warns = _rsm.UpdateReportFromFile(report.ServerUrl, rdlFileContent, this.ServerRootFolder, _defParamValues);
          }

          // Marked as existing even when the definitions were equal and nothing was sent, so the
          // report counts as present on the server.
          report.ServerExists = true;
          Guid id;
          // The predefined/custom classification is read from the local file, independent of
          // whether it was created, updated or left alone.
          bool predef = _rsm.GetReportIDLocal(report.LocalPath, out id);
          if (predef)
          {
            predefinedCount++;
            // A predefined report whose ID is empty adds one warning on top of any returned by the
            // server call.
            if (id == System.Guid.Empty)
            {
              Log.Warning("Parameter 'U4UID' presents in the report but has no value!");
              warns++;
            }
          }
          else
          {
            customCount++;
            Log.Info("Parameter 'U4UID' is missing - thus report is considered as custom one.");
          }

          if (warns == 0)
          {
            if (deploy)
            {
              Log.Info("Succesfully deployed.");
            }
            if (update)
            {
              Log.Info("Succesfully updated.");
            }
          }
          else
          {
            Log.Info("Deployed with " + warns + " warning(s).");
            warningCount += warns;
          }
        }

        // Counts every processed entry, including server-only ones, while _totalReports counts
        // only local .rdl files, so the percentage can exceed 100 when obsolete reports exist.
        _currentReports++;
        if (Progress != null && _totalReports > 0)
        {
          // Floor keeps partial progress below the next whole percent, e.g. 2 of 3 reports gives
          // 66; DeployFolder sets 100 at the end.
          Progress.SetProgress((int)Math.Floor((100d * _currentReports) / _totalReports));
        }
      }

      var foldersArrLocal = new ReportItem[subFolders.Count];
      subFolders.Values.CopyTo(foldersArrLocal, 0);
      Array.Sort(foldersArrLocal);
      foreach (var folder in foldersArrLocal)
      {
        Log.Info("");
        Log.Info(String.Format("Processing folder '{0}' ...", folder.ServerUrl));

        bool justCreatedNow = false;
        // A new local folder is created before recursing, and the child call gets justCreated =
        // true so it skips the server listing, which would be empty anyway.
        if (!folder.ServerExists && !String.IsNullOrEmpty(folder.LocalPath))
        {
          //This is needed to keep parentIDs..            
          _rsm.CreateFolder(parentFolder.ServerUrl, folder.Name, null, true);
          folder.ServerExists = true;
          Log.Info("Folder succesfully created.");
          justCreatedNow = true;
        }

        //Check childs folders and reports
        int warns;
        int predef;
        int cstom;
        ProcessFolder(folder, justCreatedNow, out warns, out predef, out cstom);

        //Remove folders that don't exist locally but have no child 'customs' inside.
        if (folder.ServerExists && String.IsNullOrEmpty(folder.LocalPath) && cstom + predef == 0)
        {
          _rsm.DeleteItem(folder.ServerUrl);
          Log.Info(String.Format("Deleted folder '{0}': obsolete folder that has no child reports.", folder.ServerUrl));
        }

        warningCount += warns;
        predefinedCount += predef;
        customCount += cstom;
      }
    }

    private static Byte[] GetRdlFileContent(string filePath)
    {
      Byte[] rdlFileContent = null;
      using (FileStream fs = File.OpenRead(filePath))
      {
        rdlFileContent = new Byte[fs.Length];
        // A single Read call is relied on to fill the whole buffer; the int cast limits files to
        // under 2 GB.
        fs.Read(rdlFileContent, 0, (int)fs.Length);
        fs.Close();
      }
      return rdlFileContent;
    }

    private static void FillLocalInfo(ReportItem parentFolder, IDictionary<String, ReportItem> subFolders,
                                      IDictionary<String, ReportItem> reportFiles)
    {
      //Look for subfolders...
      foreach (string subDir in Directory.GetDirectories(parentFolder.LocalPath, "*", SearchOption.TopDirectoryOnly))
      {
        string dirName = new DirectoryInfo(subDir).Name;
        // Keys are lower-cased so local and server names that differ only in case are merged into
        // one item by FillServerInfo.
        subFolders.Add(dirName.ToLower(), new ReportItem(dirName, subDir, parentFolder.ServerUrl + "/" + dirName));
      }

      //Look for report files...
      foreach (string rdlPath in Directory.GetFiles(parentFolder.LocalPath, "*"+ReportExtension, SearchOption.TopDirectoryOnly)
                                          .Where(x => Path.GetExtension(x) == ReportExtension))
      {
        string reportName = Path.GetFileNameWithoutExtension(rdlPath).ToLower();
        if (string.IsNullOrWhiteSpace(reportName))
        {
          continue;
        }
        // Two files differing only in case would map to the same server report, so deployment is
        // aborted rather than letting one overwrite the other.
        if (reportFiles.ContainsKey(reportName))
        {
	        string msg = String.Format("Report item with name '{0}' already exists. File '{1}' processing failed.",
		        reportName, rdlPath);
	        Log.Error(msg);
          throw new DeployReportsException(msg);
        }
        // The lower-cased name is used both as the server report name and in its URL, so reports
        // are always created with lower-case names.
        reportFiles.Add(reportName, new ReportItem(reportName, rdlPath, parentFolder.ServerUrl + "/" + reportName));
      }
    }

  private void FillServerInfo(ReportItem parentFolder, IDictionary<String, ReportItem> subFolders, IDictionary<String, ReportItem> reportFiles)
      {
        //Check items that currently exist on the Server
        CatalogItem[] childServerItems = _rsm.GetChildItems(parentFolder.ServerUrl, false);
        // A null child list is treated as an empty folder.
        if (childServerItems == null) return;

        foreach (CatalogItem csi in childServerItems)
        {
          // Item types other than folders and reports, such as data sources, are ignored and never
          // deleted here.
          switch (csi.TypeName)
          {
            case "Folder":
              ReportItem folder;
              if (!subFolders.TryGetValue(csi.Name.ToLower(), out folder))
              {
                // A null local path marks a server-only item, which ProcessFolder uses to decide
                // on deletion.
                folder = new ReportItem(csi.Name, null, csi.Path);
                //We add it to ensure that we keep the path consitency check
                subFolders.Add(csi.Name.ToLower(), folder);
              }
              folder.ServerExists = true;
              break;
            case "Report":
              ReportItem report;
              if (!reportFiles.TryGetValue(csi.Name.ToLower(), out report))
              {
                report = new ReportItem(csi.Name, null, csi.Path);
                //We add it to ensure that we keep the path consitency check
                reportFiles.Add(csi.Name.ToLower(), report);
              }
              report.ServerExists = true;
              break;
          }
        }
      }

    private static Dictionary<string, object> GetLegacyReports(string localRootFolder, string serverRootPath)
    {
      var legacyFile = Path.Combine(localRootFolder, LegacyFileName);
      // Without a legacy file null is returned, and DeployFolder substitutes an empty dictionary
      // so lookups stay valid.
      if (!File.Exists(legacyFile)) return null;

      Dictionary<string, object> legacyReports = new Dictionary<string, object>(); //need for the case parameter's value is null - required to avoid exception

      var xmlDoc = new XmlDocument();
      xmlDoc.Load(legacyFile);
      var node = xmlDoc.SelectNodes("/reports/report");
      if (node != null && node.Count > 0)
      {
        var reportsArr = node.Cast<XmlNode>().Select(n => new { node = n, attributes = n.Attributes }).
                              Where(a => a.attributes != null).Select(a => new { a.attributes, attrib = a.attributes["serverUrl"] }).
                              Where(a => a.attrib != null && !String.IsNullOrEmpty(a.attrib.Value)).
                              Select(a => (serverRootPath + "/" + a.attrib.Value.TrimStart('/')).ToLower());
        foreach (var r in reportsArr)
        {
          // Indexer assignment rather than Add, so duplicate entries in the file do not throw.
          legacyReports[r] = null;
        }
      }

      return legacyReports;
    }

      /// <summary>
		/// Creates subfolders on the path server. At first, checks existence of every folder on the server and creates it if necessary.
		/// </summary>
		/// <param name="basePath">Base path on the server. It can be an absolute path (ex.: /Root/Reports) 
		/// or relative one (ex.: Inventory Update).</param>
		/// <param name="relativePath">Target relative path which should be created on the server.</param>
		/// <param name="desc">Optional. Description for newly created folder..</param>
		private void CreateFolderHierarchy(String basePath, String relativePath, String desc)
		{
			// The base must already be a folder; only the levels below it are created.
			if (_rsm.GetItemType(basePath) != "Folder") throw new DeployReportsException(Res.GetTypeString("NotFolder", basePath));

			var temppath = basePath;

			var folders = relativePath.Split('/');
			foreach (var s in folders)
			{
				// Empty segments from leading, trailing or doubled slashes are skipped, e.g.
				// "/Root/Reports" yields only "Root" and "Reports".
				if (String.IsNullOrEmpty(s)) continue;

				var created = _rsm.CreateFolder(temppath, s, desc, false);
				if (created)
				{
					Log.Info(String.Format("Created child folder '{0}' in the '{1}' folder.", s, temppath));
				}
        // TrimEnd stops a double slash when the base is "/", e.g. "/" + "Root" gives "/Root".
        temppath = temppath.TrimEnd('/') + '/' + s;
			}
		}
    #endregion //private methods
  }
}
