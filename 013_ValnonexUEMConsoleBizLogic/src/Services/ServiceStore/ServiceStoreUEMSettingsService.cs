/*
 * Loads and saves the single UEM global configuration record through the SPS data layer. Get
 * builds one select list from the static column map, queries the configuration class and maps that
 * row into a UEMSettingsDomain. Update reopens the same object by the ServiceStoreSysObjectId that
 * Get returned, locks it inside a transaction scope, writes the UEM class row and the EWC options
 * row, and saves. Reads use the aliases from the column map, while writes use the raw column names
 * of each row.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;

using Valnonex.Common;
using Valnonex.Persistence.Contracts;
using Valnonex.UEMConsole.Contracts.Services.ServiceStore;
using Valnonex.UEMConsole.Domain.Models;
using Valnonex.UEMConsole.Domain.Models.Empirum;
using Valnonex.UEMConsole.Domain.Models.Enums;

using talnerex.SPS.DataLayer;
using talnerex.SPS.DataLayer.Transaction;

namespace Valnonex.UEMConsole.BizLogic.Services.ServiceStore
{
  public class ServiceStoreUEMSettingsService : IServiceStoreUEMSettingsService
  {
    private IDbProvider _dbProvider;

    /// <summary>
    /// Resolved to a type id when Update builds its object request.
    /// </summary>
    private const string GLOBAL_CONFIGURATION_TYPE = "SPSGlobalConfigurationType";
    private const string UEM_EWC_OPTIONS = "UEMEwcOptions";
    /// <summary>
    /// Serves both as the queried class in Get and as the row key in Update.
    /// </summary>
    private const string UEM_CONFIGURATION_CLASS = "SPSGlobalConfigurationClassUEM";


    /// <summary>
    /// Keys name the aliases that MapRowToUEMSettingsDomain reads; only the values reach the query
    /// text.
    /// </summary>
    private static Dictionary<string, string> columns = new Dictionary<string, string>();

    static ServiceStoreUEMSettingsService()
    {
      columns.Add("ID", "[ID] AS ID");
      columns.Add("SysObjectId", "[Expression-ObjectID] AS SysObjectId");
      columns.Add("MergeDevices", "MergeDevices AS MergeDevices");
      columns.Add("EmpirumEndpointIP", "EmpirumEndpointIP AS EmpirumEndpointIP");
      columns.Add("EmpirumEndpointPort", "EmpirumEndpointPort AS EmpirumEndpointPort");
      columns.Add("EmpirumEndpointProtocol", "EmpirumEndpointProtocol AS EmpirumEndpointProtocol");
      columns.Add("EmpirumEndpointUserName", "EmpirumEndpointUserName AS EmpirumEndpointUserName");
      columns.Add("EmpirumEndpointUserPassword", "EmpirumEndpointUserPassword AS EmpirumEndpointUserPassword");
      // Time zone id and shift come through the EmpirumServerTimeZone reference, while the
      // next-but-one entry reads the stored column itself as an int.
      columns.Add("EmpirumServerTimeZoneId", "EmpirumServerTimeZone.TimeZoneId AS EmpirumServerTimeZoneId");
      columns.Add("EmpirumServerTimeShift", "EmpirumServerTimeZone.TimeShift AS EmpirumServerTimeShift");
      columns.Add("EmpirumServerDST", "EmpirumServerDST AS EmpirumServerDST");
      columns.Add("EmpirumServerTimeZone", "EmpirumServerTimeZone as EmpirumServerTimeZone");

      // EWC option columns are read through a T(UEMEwcOptions) expression, the same name Update
      // uses to fetch the options row.
      columns.Add("EWCOptionsDomain", "T(UEMEwcOptions).Domain as EWCOptionsDomain");
      columns.Add("EWCOptionsLocation", "T(UEMEwcOptions).Location as EWCOptionsLocation");
      columns.Add("EWCOptionsPassword", "T(UEMEwcOptions).Password as EWCOptionsPassword");
      columns.Add("EWCOptionsPasswordStyle", "T(UEMEwcOptions).PasswordStyle as EWCOptionsPasswordStyle");
      columns.Add("EWCOptionsPathToEwc", "T(UEMEwcOptions).PathToEwc as EWCOptionsPathToEwc");
      columns.Add("EWCOptionsProtocol", "T(UEMEwcOptions).Protocol as EWCOptionsProtocol");
      columns.Add("EWCOptionsUsername", "T(UEMEwcOptions).Username as EWCOptionsUsername");
    }

    public ServiceStoreUEMSettingsService(IDbProvider dbProvider)
    {
      _dbProvider = dbProvider;
    }

    private static string Columns
    {
      // Joins the select expressions with commas, e.g. "[ID] AS ID, [Expression-ObjectID] AS
      // SysObjectId, …".
      get { return columns == null ? null : string.Join(", ", columns.Select(x => x.Value)); }
    }

    public UEMSettingsDomain Get()
    {
      var items = _dbProvider.GetData(UEM_CONFIGURATION_CLASS, Columns, "", row => MapRowToUEMSettingsDomain(row));
      // An empty filter returns every record, and Single throws on zero rows or on more than one,
      // so exactly one configuration record must exist.
      return items.Single();
    }

    public void Update(UEMSettingsDomain item)
    {
      // The object is locked for update and opened with no security check.
      var objectRequest = new ObjectRequest(SPSDataEngineSchemaReader.TypeGetIDFromName(GLOBAL_CONFIGURATION_TYPE), item.ServiceStoreSysObjectId)
      {
        IsSecured = talnerex.SPS.DataLayer.Security.IsSecured.None,
        LockForUpdate = true
      };

      // Required joins an ambient transaction if one exists or starts a new one at ReadCommitted.
      using (var transaction = CreateNewTransaction())
      {

        objectRequest.Load();

        SPSObject spsObject = objectRequest.SpsObject;

        if (spsObject == null || spsObject.IsEmpty)
          return;

        DataRow row = spsObject[UEM_CONFIGURATION_CLASS];
        DataRow rowEwc = spsObject[UEM_EWC_OPTIONS];
        // Both rows belong to the one loaded object and are filled before the single Update call.
        MapUEMSettingsDomainToRowForSPSGlobalConfigurationClassUEM(item, row);
        MapUEMSettingsDomainToRowForUEMEwcOptions(item, rowEwc);

        spsObject.Update();

        // Reached only if Update does not throw; an exception skips Complete.
        transaction.Complete();
      }
    }

    private SPSTransactionScope CreateNewTransaction(IsolationLevel isolationLevel = IsolationLevel.ReadCommitted)
    {
      var options = new SPSTransactionOptions(isolationLevel);
      return new SPSTransactionScope(SPSTransactionScopeOption.Required, options);
    }

    /// <summary>
    /// Only Port and the EWC options check for DBNull first; Port becomes null and EWC fields
    /// become null, with PasswordStyle cast from its stored int to the enum.
    /// </summary>
    private UEMSettingsDomain MapRowToUEMSettingsDomain(DataRow row)
    {
      var UEMSetting = new UEMSettingsDomain
      {
        ServiceStoreSysObjectId = row["SysObjectId"].ParseGuid(),
        ServiceStoreBaseId = row["ID"].ParseGuid(),
        IsMerged = row["MergeDevices"].ParseBool(),

        EmpirumSettings = new EmpirumSettingsDomain
        {
          IP = row["EmpirumEndpointIP"].ParseString(),
          Port = row["EmpirumEndpointPort"] == System.DBNull.Value ? (int?)null : row["EmpirumEndpointPort"].ParseInt(),
          Protocol = row["EmpirumEndpointProtocol"].ParseString(),
          UserName = row["EmpirumEndpointUserName"].ParseString(),
          UserPassword = row["EmpirumEndpointUserPassword"].ParseString(),
          EmpirumServerDST = row["EmpirumServerDST"].ParseBool(),
          EmpirumServerTimeZoneId = row["EmpirumServerTimeZoneId"].ParseString(),
          EmpirumServerTimeZoneTimeShift = row["EmpirumServerTimeShift"].ParseDecimal(),
          EmpirumServerTimeZone = row["EmpirumServerTimeZone"].ParseInt()
        },
        EmpirumWebConsoleOptions = new EmpirumWebConsoleOptionsDomain
        {
          Domain = row["EWCOptionsDomain"] == System.DBNull.Value ? null : row["EWCOptionsDomain"].ParseString(),
          Location = row["EWCOptionsLocation"] == System.DBNull.Value ? null : row["EWCOptionsLocation"].ParseString(),
          Password = row["EWCOptionsPassword"] == System.DBNull.Value ? null : row["EWCOptionsPassword"].ParseString(),
          PasswordStyle = row["EWCOptionsPasswordStyle"] == System.DBNull.Value ? null : (UEMEwcPasswordStyleDomain?)row["EWCOptionsPasswordStyle"].ParseInt(), 
          PathToEwc = row["EWCOptionsPathToEwc"] == System.DBNull.Value ? null : row["EWCOptionsPathToEwc"].ParseString(),
          Protocol = row["EWCOptionsProtocol"] == System.DBNull.Value ? null : row["EWCOptionsProtocol"].ParseString(),
          Username = row["EWCOptionsUsername"] == System.DBNull.Value ? null : row["EWCOptionsUsername"].ParseString()
        }
      };

      return UEMSetting;
    }



    /// <summary>
    /// The time zone id and shift read by Get are never written back; only the
    /// EmpirumServerTimeZone value and DST flag are. IsMerged is always written, while the Empirum
    /// fields are left as loaded when EmpirumSettings is null.
    /// </summary>
    private void MapUEMSettingsDomainToRowForSPSGlobalConfigurationClassUEM(UEMSettingsDomain item, DataRow row)
    {
      row["MergeDevices"] = item.IsMerged;

      if (item.EmpirumSettings != null)
      {
        row["EmpirumEndpointIP"] = item.EmpirumSettings.IP;
        // A null Port, like a null Protocol below, is stored as DBNull, while other strings are
        // assigned as they are.
        row["EmpirumEndpointPort"] = item.EmpirumSettings.Port.HasValue ? (object)item.EmpirumSettings.Port.Value : System.DBNull.Value;
        row["EmpirumEndpointProtocol"] = (object)item.EmpirumSettings.Protocol ?? System.DBNull.Value;
        row["EmpirumEndpointUserName"] = item.EmpirumSettings.UserName;
        row["EmpirumEndpointUserPassword"] = item.EmpirumSettings.UserPassword;
        row["EmpirumServerDST"] = item.EmpirumSettings.EmpirumServerDST;
        row["EmpirumServerTimeZone"] = item.EmpirumSettings.EmpirumServerTimeZone;
      }
    }

    /// <summary>
    /// Null strings are stored as "", so Get later returns "" and not null for them, since only
    /// DBNull maps back to null; a null PasswordStyle alone is stored as DBNull.
    /// </summary>
    private void MapUEMSettingsDomainToRowForUEMEwcOptions(UEMSettingsDomain item, DataRow row)
    {
      if (item.EmpirumWebConsoleOptions != null)
      {
        row["Domain"] = item.EmpirumWebConsoleOptions.Domain ?? "";
        row["Location"] = item.EmpirumWebConsoleOptions.Location ?? "";
        row["Password"] = item.EmpirumWebConsoleOptions.Password ?? "";
        row["PasswordStyle"] = item.EmpirumWebConsoleOptions.PasswordStyle.HasValue ? (object)item.EmpirumWebConsoleOptions.PasswordStyle.Value : System.DBNull.Value;
        row["PathToEwc"] = item.EmpirumWebConsoleOptions.PathToEwc ?? ""; 
        row["Protocol"] = item.EmpirumWebConsoleOptions.Protocol ?? "";
        row["Username"] = item.EmpirumWebConsoleOptions.Username ?? "";
      }
    }
  }
}
