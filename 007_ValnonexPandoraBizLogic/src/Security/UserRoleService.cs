/*
 * Reads and writes a role's security settings through a gateway, and fills in entity metadata and
 * dimension names on read. GetPermissions loads stored settings inside a scoped security context.
 * It then expands them with every non-system entity type and looks up dimension names in one
 * database query. SetPermissions reloads the current state through GetPermissions, diffs it
 * against the incoming permissions, and logs and broadcasts the diff. Only after that does it
 * store the new settings and reset the role's security.
 */
using Valnonex.Common;
using System;
using System.Data;
using System.Linq;
using System.Collections.Generic;
using Valnonex.Persistence.Contracts;
using Valnonex.Pandora.Contracts;
using Valnonex.Pandora.Contracts.Security;
using talnerex.SPS.BizLayer.Database;
using talnerex.SPS.BizLayer.Common.Security;
using Valnonex.Pandora.Contracts.PermissionsTracking;
using Valnonex.Pandora.Contracts.ConfigurationProject;
using Valnonex.Hosting.Contracts;

namespace Valnonex.Pandora.BizLogic.Security
{
	public class UserRoleService : IUserRoleService
	{
		/// <summary>
		/// Class names used in the COALESCE expressions of InitDimensions to read ID and Name from
		/// whichever dimension class a row belongs to.
		/// </summary>
		const string CostCenterClassName = "SPSCostCenterClassBase";
		const string LocationClassName = "SpsLocationClassBase";
		const string OrgUnitClassName = "SpsOrgUnitClassBase";

		private readonly IDbProvider _dbProvider;
		private readonly IDependencyResolver _resolver;
		private readonly IRoleSecurityGateway _roleSecurityGateway;
		/// <summary>
		/// Observers that receive each saved diff through ForEach.
		/// </summary>
		private readonly ISolutionBuilderChangeObserverFabric _changeSessionFabric;

		public UserRoleService(IDbProvider dbProvider, IRoleSecurityGateway roleSecurityGateway, ISolutionBuilderChangeObserverFabric changeSessionFabric, IDependencyResolver resolver)
		{
			this._dbProvider = dbProvider;
			this._roleSecurityGateway = roleSecurityGateway;
			this._changeSessionFabric = changeSessionFabric;
			this._resolver = resolver;
		}

		/// <summary>
		/// Returns null when the gateway has no settings for the role object id. The security
		/// context is disposed right after loading, so InitEntities and InitDimensions run outside
		/// it.
		/// </summary>
		public UserRolePermissions GetPermissions(UserRolePermissionsRequest permissionsRequest)
		{
			RoleSecuritySettings roleSecuritySettings;

			using (_resolver.Get<Valnonex.Persistence.Contracts.IBizLogicSecurityContext>())
			{
				roleSecuritySettings = this._roleSecurityGateway.LoadTypeSettings(permissionsRequest.RoleObjectId, false);
			}

			if (roleSecuritySettings == null)
			{
				return null;
			}

			var result = new UserRolePermissions(roleSecuritySettings);
			InitEntities(result);
			InitDimensions(result);

			return result;
		}

		/// <summary>
		/// The old state must be read before StoreTypeSettings; afterwards GetPermissions would
		/// return the new values and the diff would no longer describe the previous state.
		/// </summary>
		public void SetPermissions(UserRolePermissions rolePermissions)
		{
			var roleSecuritySettings = rolePermissions.ToRoleSecuritySettings();

			var old = this.GetPermissions(new UserRolePermissionsRequest
			{
				RoleObjectId = rolePermissions.RoleObjectId
			});

			// Copies InternalId values from the incoming entities onto the old ones, so matching
			// entities carry the same InternalId when the diff is calculated.
			CopyInternalId(rolePermissions, old);

			var roleSecurityDiffCalculator = new UserRolePermissionsDiffCalculator();
			var diffs = roleSecurityDiffCalculator.CalculateDiff(old, rolePermissions);

			var changes = _resolver.Get<Valnonex.Pandora.Contracts.PermissionsTracking.IUserRolePermissionsTracker>();
			changes.LogPermissionsChange(diffs, old, rolePermissions);

			_changeSessionFabric
				.ForEach(o => o.UpdateRolePermissions(rolePermissions.RoleObjectId, diffs));

			this._roleSecurityGateway.StoreTypeSettings(roleSecuritySettings);
			this._roleSecurityGateway.ResetRoleSecurity(rolePermissions.RoleId, false);
		}

		public ObjectInfo CopySettings(Guid roleObjectId, string name)
		{
			return this._roleSecurityGateway.CopySettings(roleObjectId, name);
		}

		/// <summary>
		/// For each source entity, finds the target entity with the same Entity.Id and overwrites
		/// its permission's InternalId. Unmatched entities and null permissions are left alone, and
		/// a null argument makes this a no-op.
		/// </summary>
		private static void CopyInternalId(UserRolePermissions source, UserRolePermissions target)
		{
			if (source == null || target == null)
			{
				return;
			}

			foreach (var sourceEntity in source.Entities)
			{
				var targetEntity = Array.Find(target.Entities, entity => entity.Entity.Id == sourceEntity.Entity.Id);

				if (targetEntity?.Permission != null
				    && sourceEntity.Permission != null)
				{
					targetEntity.Permission.InternalId = sourceEntity.Permission.InternalId;
				}
			}
		}

		/// <summary>
		/// Types without a stored permission get one with all four levels Inactive. Every
		/// non-system type gets its name, title, description and class flag refreshed. The result
		/// keeps only entities whose id the gateway still reports, sorted by title. Stored
		/// permissions for system types are kept, but their metadata is not refreshed.
		/// </summary>
		private void InitEntities(UserRolePermissions userRolePermissions)
		{
			var permissions = new List<EntityPermission>(userRolePermissions.Entities);

			// The hash set removes duplicate ids and serves the final Contains filter.
			var entityIds = _roleSecurityGateway.GetAllTypesId().ToHashSet();

			foreach (var entityId in entityIds)
			{
				var entityInfo = _roleSecurityGateway.GetTypeInfo(entityId);

				if (SecuritySchemaHelper.IsSystemType(entityInfo.Name))
				{
					continue;
				}

				var permission = permissions.Find(permission => permission.Entity.Id == entityId);

				if (permission == null)
				{
					permission = new EntityPermission
					{
						Entity = new EntityInfo
						{
							Id = entityId
						},
						Permission = new AccessPermission
						{
							ReadAccess = AccessLevel.Inactive,
							CreateAccess = AccessLevel.Inactive,
							DeleteAccess = AccessLevel.Inactive,
							WriteAccess = AccessLevel.Inactive
						}
					};

					permissions.Add(permission);
				}

				permission.Entity.Name = entityInfo.Name;
				permission.Entity.Title = entityInfo.Title;
				permission.Entity.Description = entityInfo.Description;
				permission.Entity.SpsCommonClassBased = entityInfo.SpsCommonClassBased;
			}

			userRolePermissions.Entities =
				permissions.Where(x => entityIds.Contains(x.Entity.Id)).OrderBy(entity => entity.Entity.Title).ToArray();
		}

		/// <summary>
		/// Fills in dimension names with one query over all three dimension lists; nothing is
		/// queried when all the lists are empty.
		/// </summary>
		private void InitDimensions(UserRolePermissions userRolePermissions)
		{
			if (userRolePermissions == null)
			{
				return;
			}

			var dimensionObjectIds = new List<Guid>();

			dimensionObjectIds.AddRange(
				userRolePermissions.CostCenterDimensions.Select(dimension => dimension.Id));
			dimensionObjectIds.AddRange(
				userRolePermissions.LocationDimensions.Select(dimension => dimension.Id));
			dimensionObjectIds.AddRange(
				userRolePermissions.OrgUnitDimensions.Select(dimension => dimension.Id));

			if (dimensionObjectIds.Count <= 0)
			{
				return;
			}

			// COALESCE takes the ID from whichever of the three classes matches, so one condition
			// covers cost centers, locations and org units together.
			var columnByInIdSelector = $"COALESCE(T({CostCenterClassName}).ID, T({LocationClassName}).ID, T({OrgUnitClassName}).ID)";

			string[] columnNames = {
				$"{columnByInIdSelector} as ID",
				$"COALESCE(T({CostCenterClassName}).Name, T({LocationClassName}).Name, T({OrgUnitClassName}).Name) as Name"
			};

			// Rows are keyed by parsed ID, with Guid.Empty and an empty string as parse fallbacks;
			// ToDictionary throws if two rows give the same ID.
			var dimensionNames = _dbProvider.GetUnsecureData("SpsCommonClassBase", string.Join(",", columnNames),
					 AsqlHelper.BuildInCondition(columnByInIdSelector, dimensionObjectIds),
					 (dataRow) => { return dataRow; })
				.ToDictionary(
					dataRow => ConvertHelper.ParseGuid(dataRow["ID"], Guid.Empty),
					dataRow => ConvertHelper.ParseString(dataRow["Name"], string.Empty)
				);

			// Dimensions missing from the result get a null Name, because TryGetValue leaves the
			// out value at its default.
			void ProcessDimensions(IEnumerable<Dimension> dimensions) {
				foreach (var dimension in dimensions) {
					dimensionNames.TryGetValue(dimension.Id, out string dimensionName);
					dimension.Name = dimensionName;
				}
			}

			ProcessDimensions(userRolePermissions.CostCenterDimensions);
			ProcessDimensions(userRolePermissions.LocationDimensions);
			ProcessDimensions(userRolePermissions.OrgUnitDimensions);
		}
	}
}
