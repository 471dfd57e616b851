/*
 * Builds a text record of a user role's permission changes plus a summary of its dimensions, then
 * stores it as a new tracking object. LogPermissionsChange builds the dimension text from the
 * current permissions. It then turns each diff entry into one-letter access codes by comparing
 * with the original permissions, and passes both texts to Save. Any exception along the way is
 * logged and nothing is saved.
 */
namespace Valnonex.Pandora.BizLogic.PermissionsTracking
{
  using System;
  using System.Collections.Generic;
  using System.Data;
  using System.Linq;
  using System.Text;
  using Valnonex.Pandora.Contracts.PermissionsTracking;
  using Valnonex.Pandora.Contracts.Security;
  using Valnonex.Common;
  using Valnonex.Common.Json;
  using Valnonex.Pandora.Contracts;
  using Newtonsoft.Json;
  using Newtonsoft.Json.Linq;
  using talnerex.SPS.DataLayer;
  using Valnonex.Persistence.Contracts;
  using Valnonex.Contracts.Common.Security;

  /// <summary>
  /// Target shape for each diff entry; Modified is keyed by the entity type ID as a string.
  /// </summary>
  public class UserRolePermissionChange
  {
    public Dictionary<string, EntityPermissionChangeItem> Modified { get; set; }
  }

  public class EntityPermissionChangeItem
  {
    public PermissionChangeDetail Permission { get; set; }
  }

  public class PermissionChangeDetail
  {
    public string InternalId { get; set; }
    /// <summary>
    /// JsonExtensionData gathers every property other than InternalId, such as ReadAccess, into
    /// this dictionary.
    /// </summary>
    [JsonExtensionData]
    public Dictionary<string, JToken> AccessRights { get; set; }
  }

  public class UserRolePermissionsTracker : IUserRolePermissionsTracker
  {
    /// <summary>
    /// Type of the object that Save creates for each tracking record.
    /// </summary>
    private static readonly Guid PermissionsTrackingTypeId = new Guid("4e0837ca-7932-f011-5aa6-74782784e884");
    private readonly ILog _logger;
    private readonly IPandoraUserProfile _userProfile;
    private readonly Valnonex.Hosting.Contracts.IDependencyResolver _resolver;
    private readonly List<(string FullAccess, string ShortAccess)> _accessMap;
    public UserRolePermissionsTracker(
      ILog logger,
      IPandoraUserProfile userProfile,
      Valnonex.Hosting.Contracts.IDependencyResolver resolver)
    {
      _logger = logger;
      _userProfile = userProfile;
      _resolver = resolver;
      // Pairs each access property with its log code; this order is the order the codes appear per
      // entity.
      _accessMap = new List<(string, string)>
        {
          ("ReadAccess", "R"),
          ("WriteAccess", "W"),
          ("CreateAccess", "C"),
          ("DeleteAccess", "D")
        };
    }

    public void LogPermissionsChange(
      UserRolePermissionsDiff diff, 
      UserRolePermissions originalPermissions,
      UserRolePermissions currentPermissions
      )
    {
      // A null diff, or one without changes, is logged and skipped.
      if (diff == null || !diff.HasChanges)
      {
        _logger.Info("User role permissions diff does not contain changes to be tracked.");
        return;
      }
      try
      {
        StringBuilder sb = new StringBuilder(),
          sbDimension = new StringBuilder();

        ProcessDimensionsLog(currentPermissions, sbDimension);
        foreach (var kvp in diff.Changes)
        {
          // Each change value is converted to JSON and read back as UserRolePermissionChange. All
          // entries append to one builder, so they form one log.
          var model = JsonConvert.DeserializeObject<UserRolePermissionChange>(kvp.Value.ToJson());
          ProcessPermissionsLog(originalPermissions, model, sb);
        }
        Save(diff.RoleObjectId, sb.ToString(), sbDimension.ToString());
      }
      catch (Exception ex)
      {
        // Errors are only logged, so a failure never reaches the caller that changed the
        // permissions.
        _logger.Error($"Failed to track user role permissions change due to {ex.Message}");
      }
    }

    private string ProcessDimensionsLog(UserRolePermissions currentPermissions, StringBuilder sb)
    {
      // Null dimension lists are treated as empty.
      var orgUnits = string.Join(", ", (currentPermissions.OrgUnitDimensions ?? Enumerable.Empty<Dimension>()).Select(x => x.Name));
      var locations = string.Join(", ", (currentPermissions.LocationDimensions ?? Enumerable.Empty<Dimension>()).Select(x => x.Name));
      var costCenters = string.Join(", ", (currentPermissions.CostCenterDimensions ?? Enumerable.Empty<Dimension>()).Select(x => x.Name));

      // Empty lists are written as "All". For example, org units A and B with no locations give
      // "Org Units: A, B, Locations: All, Const Centers: All".
      sb.Append("Org Units: " + (orgUnits.Length > 0 ? orgUnits : "All") + ", ");
      sb.Append("Locations: " + (locations.Length > 0 ? locations : "All") + ", ");
      sb.Append("Const Centers: " + (costCenters.Length > 0 ? costCenters : "All"));
      return sb.ToString().Trim().TrimEnd(',');
    }

    private void ProcessPermissionsLog(UserRolePermissions originalPermissions, UserRolePermissionChange model, StringBuilder sb)
    {
      if (model.Modified == null || model.Modified.Count == 0) return;
       
      foreach (var kvp in model.Modified)
      {
        // Keys must parse as Guid; a bad key throws and is caught in LogPermissionsChange.
        Guid entityTypeId = Guid.Parse(kvp.Key);
        string entityTypeName = SPSDataEngineSchemaReader.TypeGetNameFromID(entityTypeId);

        var permissionChanged = kvp.Value.Permission; 
        // Separates entity entries. The entity name is written even if none of its codes qualify.
        if (sb.Length > 0)
        {
          sb.Append(", ");
        }
        sb.Append(entityTypeName + ": ");
        // Codes: "+" when the new value is above zero and the original was not FULL; "*" when it
        // is zero or less and the original was not UNDEFINED; "-" when the key is absent and the
        // original was not NONE. For example, original Read NONE with ReadAccess 1 gives "R+".
        foreach (var (fullAccessKey, shortAccessKey) in _accessMap)
        {
          bool isActiveAccess;
          if (permissionChanged.AccessRights != null && permissionChanged.AccessRights.TryGetValue(fullAccessKey, out var accessLevel))
          {
            int value = accessLevel.Value<int>();
            isActiveAccess = value > 0;
            if (isActiveAccess && IsPermissionChanged(permissionChanged, originalPermissions, fullAccessKey, AccessLevel.FULL))
            {
              sb.Append(shortAccessKey + "+");
            }
            else if (!isActiveAccess && IsPermissionChanged(permissionChanged, originalPermissions, fullAccessKey, AccessLevel.UNDEFINED))
            {
              sb.Append(shortAccessKey + "*");
            }
            else
            {
              continue;
            }
          }
          else if (IsPermissionChanged(permissionChanged, originalPermissions, fullAccessKey, AccessLevel.NONE))
          {
            sb.Append(shortAccessKey + "-");
          }
        }
      }
    }

    private static bool IsPermissionChanged(
      PermissionChangeDetail permissionChanged,
      UserRolePermissions originalPermissions,
      string fullAccessKey,
      AccessLevel accessLevel)
    {
      // An unparseable InternalId, or no matching original entity, counts as unchanged, so no code
      // is written.
      if (!Guid.TryParse(permissionChanged.InternalId, out var internalId))
        return false;

      var originalEntity = originalPermissions.Entities
        .Where(x => x.Permission.InternalId == internalId)
        .Select(x => x.Permission)
        .FirstOrDefault();

      if (originalEntity is null) return false;

      // Only the original flag named by fullAccessKey is compared with the given level.
      if (originalEntity.ReadAccess != accessLevel && "ReadAccess" == fullAccessKey ||
        originalEntity.WriteAccess != accessLevel && "WriteAccess" == fullAccessKey ||
        originalEntity.CreateAccess != accessLevel && "CreateAccess" == fullAccessKey ||
        originalEntity.DeleteAccess != accessLevel && "DeleteAccess" == fullAccessKey)
      {
        return true;
      }
      return false;
    }

    private void Save(Guid roleObjectId, string permissionsLog, string dimensionsLog)
    {
      // A record is stored only when some access code or entity was written; dimension text alone
      // is not enough.
      if (string.IsNullOrWhiteSpace(permissionsLog))
      {
        _logger.Info("User role permissions have no data to be tracked.");
        return;
      }

      var userId = _userProfile.UserId;
      var userInfo = _userProfile.GetInteractiveUserInfo(userId);

      // The object is created and updated inside a security context from the resolver, which is
      // disposed afterwards.
      using (_resolver.Get<IBizLogicSecurityContext>())
      {
        var trackObject = ObjectBroker.CreateObject(PermissionsTrackingTypeId, Guid.NewGuid());
        var trackingFrg = trackObject["DWPUserRolePermissionsTracking"];
        
        trackingFrg["RoleObjectId"] = roleObjectId;
        // Prefers the email. Otherwise it uses "FirstName LastName", or just the last name when
        // the first name is empty.
        trackingFrg["UserEmail"] = !string.IsNullOrEmpty(userInfo.Email) ? userInfo.Email : (string.IsNullOrEmpty(userInfo.FirstName) ? "" : userInfo.FirstName + " ") + userInfo.LastName;
        trackingFrg["DateTime"] = DateTime.UtcNow;
        trackingFrg["Dimensions"] = dimensionsLog;
        trackingFrg["PermissionsChangeLog"] = permissionsLog;

        trackObject.Update();
      }
    }
  }
}
