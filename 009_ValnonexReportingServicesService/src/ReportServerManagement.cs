using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Xml;
using Valnonex.Common;
using Valnonex.ReportingServices.Services.ReportServer2010;

namespace Valnonex.ReportingServices.Services
{
  /// <summary>
  /// Does the Report Server work of the deployment through the ReportService2010 web service.
  /// </summary>
  public class ReportServerManagement : IDisposable
  {
    private const String ParmReportId = "U4UID";
    private const String WarnDataSourceNotPublished = "rsDataSourceReferenceNotPublished";
    private static readonly String[] FullAccessOperations = { "Create Folder", "Create Report", "Create DataSource", "Delete", "Update Properties", "Update Parameters", "Update Definition" };

    private ReportingService2010 _rs;

    /// <summary>
    /// Initializes the connection to the Report Server.
    /// </summary>
    /// <param name="serverUrl">Url of the Report Server ('http://hostname/reportserver') or of its ReportService2010.asmx.</param>
    /// <param name="credentials">Credentials for the Report Server; null: the current Windows account.</param>
    public ReportServerManagement(string serverUrl, ICredentials credentials)
    {
      ServerUrl = serverUrl;
      _rs = new ReportingService2010();
      _rs.Url = serverUrl.EndsWith(".asmx", StringComparison.OrdinalIgnoreCase) ? serverUrl : serverUrl.TrimEnd('/') + "/ReportService2010.asmx";
      if (credentials == null)
      {
        _rs.UseDefaultCredentials = true;
      }
      else
      {
        _rs.Credentials = credentials;
      }
    }

    /// <summary>Url of the Report Server as given.</summary>
    public string ServerUrl { get; private set; }

    /// <summary>Type name of the item ("Folder", "Report", "DataSource", ...); "Unknown" when it does not exist.</summary>
    public string GetItemType(string itemPath)
    {
      return _rs.GetItemType(itemPath);
    }

    public void DeleteItem(string itemPath)
    {
      _rs.DeleteItem(itemPath);
    }

    public CatalogItem[] GetChildItems(string folderPath, bool recursive)
    {
      return _rs.ListChildren(folderPath, recursive);
    }

    public byte[] GetItemDefinition(string itemPath)
    {
      return _rs.GetItemDefinition(itemPath);
    }

    /// <summary>
    /// Creates the folder <paramref name="name"/> in <paramref name="parentPath"/>.
    /// </summary>
    /// <param name="skipExistenceCheck">true: create without asking first whether the folder exists.</param>
    /// <returns>true if the folder was created, false if an item of that name already existed.</returns>
    public bool CreateFolder(string parentPath, string name, string description, bool skipExistenceCheck)
    {
      if (!skipExistenceCheck && _rs.GetItemType(parentPath.TrimEnd('/') + "/" + name) != "Unknown") return false;
      _rs.CreateFolder(name, parentPath, DescriptionProperties(description));
      return true;
    }

    /// <summary>
    /// Creates (or replaces) the shared data source <paramref name="name"/> in <paramref name="parentPath"/>.
    /// </summary>
    public void CreateDataSource(string name, string description, string parentPath, ConnectionType conType, string connectionString, string dbUserName, string dbPassword, ConnectionAuthentication conAuth, Security securityRetrieval)
    {
      var definition = new DataSourceDefinition
      {
        Extension = GetExtension(conType),
        ConnectString = connectionString,
        CredentialRetrieval = (CredentialRetrievalEnum)Enum.Parse(typeof(CredentialRetrievalEnum), securityRetrieval.ToString()),
        WindowsCredentials = conAuth == ConnectionAuthentication.WinWin,
        Enabled = true,
        EnabledSpecified = true
      };
      if (securityRetrieval == Security.Store)
      {
        definition.UserName = dbUserName;
        definition.Password = dbPassword;
      }
      _rs.CreateDataSource(name, parentPath, true, definition, DescriptionProperties(description));
    }

    /// <summary>
    /// Creates a report from an RDL definition, binds its shared data sources to those of the root folder
    /// and sets the default values of the parameters named in <paramref name="defParamValues"/>.
    /// </summary>
    /// <returns>Number of warnings.</returns>
    public int CreateReportFromFile(string reportName, string parentPath, byte[] definition, string rootFolder, IDictionary<String, String[]> defParamValues)
    {
      Warning[] warnings;
      _rs.CreateCatalogItem("Report", reportName, parentPath, true, definition, null, out warnings);
      return FinishReport(parentPath.TrimEnd('/') + "/" + reportName, warnings, rootFolder, defParamValues);
    }

    /// <summary>
    /// Replaces the definition of an existing report, then binds data sources and parameter defaults as
    /// <see cref="CreateReportFromFile"/> does.
    /// </summary>
    /// <returns>Number of warnings.</returns>
    public int UpdateReportFromFile(string reportPath, byte[] definition, string rootFolder, IDictionary<String, String[]> defParamValues)
    {
      Warning[] warnings = _rs.SetItemDefinition(reportPath, definition, null);
      return FinishReport(reportPath, warnings, rootFolder, defParamValues);
    }

    /// <summary>Whether the report on the server has the report ID parameter (a predefined report), and its value.</summary>
    public bool GetReportIDServer(string reportPath, out Guid id)
    {
      id = Guid.Empty;
      ItemParameter parameter = (_rs.GetItemParameters(reportPath, null, false, null, null) ?? new ItemParameter[0])
        .FirstOrDefault(p => String.Equals(p.Name, ParmReportId, StringComparison.OrdinalIgnoreCase));
      if (parameter == null) return false;
      id = ConvertHelper.ParseGuid(parameter.DefaultValues == null ? null : parameter.DefaultValues.FirstOrDefault(), Guid.Empty);
      return true;
    }

    /// <summary>Whether the local RDL file has the report ID parameter (a predefined report), and its default value.</summary>
    public bool GetReportIDLocal(string rdlPath, out Guid id)
    {
      id = Guid.Empty;
      var doc = new XmlDocument();
      doc.Load(rdlPath);
      XmlNode parameter = doc.SelectSingleNode("//*[local-name()='ReportParameter'][@Name='" + ParmReportId + "']");
      if (parameter == null) return false;
      XmlNode value = parameter.SelectSingleNode("*[local-name()='DefaultValue']/*[local-name()='Values']/*[local-name()='Value']");
      id = ConvertHelper.ParseGuid(value == null ? null : value.InnerText, Guid.Empty);
      return true;
    }

    /// <summary>Whether the current account may create, change and delete items in the folder.</summary>
    public bool CheckFolderFullAccess(string folderPath)
    {
      string[] permissions = _rs.GetPermissions(folderPath) ?? new string[0];
      return FullAccessOperations.All(o => permissions.Contains(o, StringComparer.OrdinalIgnoreCase));
    }

    public void Dispose()
    {
      if (_rs != null)
      {
        _rs.Dispose();
        _rs = null;
      }
    }

    private int FinishReport(string reportPath, Warning[] warnings, string rootFolder, IDictionary<String, String[]> defParamValues)
    {
      // Shared data sources the report names are looked up next to the report; those not found there
      // are bound to the data source of the same name in the root folder.
      var rebound = new List<string>();
      DataSource[] dataSources = _rs.GetItemDataSources(reportPath) ?? new DataSource[0];
      var bindings = new List<DataSource>();
      foreach (DataSource ds in dataSources.Where(d => d.Item is InvalidDataSourceReference))
      {
        string rootSource = rootFolder.TrimEnd('/') + "/" + ds.Name;
        if (_rs.GetItemType(rootSource) != "DataSource") continue;
        bindings.Add(new DataSource { Name = ds.Name, Item = new DataSourceReference { Reference = rootSource } });
        rebound.Add(ds.Name);
      }
      if (bindings.Count > 0)
      {
        _rs.SetItemDataSources(reportPath, bindings.ToArray());
      }

      ItemParameter[] parameters = (_rs.GetItemParameters(reportPath, null, false, null, null) ?? new ItemParameter[0])
        .Where(p => defParamValues != null && defParamValues.ContainsKey(p.Name)).ToArray();
      foreach (ItemParameter p in parameters)
      {
        p.DefaultValues = defParamValues[p.Name];
      }
      if (parameters.Length > 0)
      {
        _rs.SetItemParameters(reportPath, parameters);
      }

      return (warnings ?? new Warning[0]).Count(w => !(w.Code == WarnDataSourceNotPublished && rebound.Contains(w.ObjectName)));
    }

    private static Property[] DescriptionProperties(string description)
    {
      return String.IsNullOrEmpty(description) ? null : new[] { new Property { Name = "Description", Value = description } };
    }

    private static string GetExtension(ConnectionType conType)
    {
      switch (conType)
      {
        case ConnectionType.OleDb: return "OLEDB";
        case ConnectionType.Oracle: return "ORACLE";
        case ConnectionType.Odbc: return "ODBC";
        case ConnectionType.Xml: return "XML";
        default: return "SQL";
      }
    }
  }
}
