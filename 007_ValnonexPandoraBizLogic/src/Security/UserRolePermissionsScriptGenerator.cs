/*
 * Turns a role-permissions diff into text scripts: SQL EXEC lines that update entity access
 * levels, XML rows that add dimension links, and SQL DELETE statements that remove them. Each
 * public method reads one or more sections of the diff's Changes dictionary and round-trips each
 * section through JSON into a typed change object. It then builds one string per changed item. The
 * dimension methods run the same private builder once per dimension type and concatenate the
 * non-empty results. GetDimensionKey picks the Changes key, and the switch statements pick table
 * and column names. No state is kept between calls.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Valnonex.Pandora.Contracts.Security;
using Newtonsoft.Json;
using Valnonex.Common.Json;

namespace Valnonex.Pandora.BizLogic.Security
{
	public class UserRolePermissionsScriptGenerator
	{
		/// <summary>
		/// Selects which Changes key, table name and column names the dimension builders use.
		/// </summary>
		private enum DimensionType
		{
			OrgUnit,
			Location,
			CostCenter
		}

		/// <summary>
		/// Changes key read by GenerateEntitiesUpdateScript; a diff without it yields an empty
		/// string.
		/// </summary>
		private const string EntitiesKey = "Entities";

		#region DIMENSIONS

		/// <summary>
		/// Changes keys for the three dimension sections, chosen per DimensionType by
		/// GetDimensionKey.
		/// </summary>
		private const string OrgUnitsDimensionsKey = "OrgUnitDimensions";
		private const string LocationsDimensionsKey = "LocationDimensions";
		private const string CostCenterDimensionsKey = "CostCenterDimensions";

		#endregion

		/// <summary>
		/// Key inside each modified entity's value that holds its AccessPermission.
		/// </summary>
		private const string PermissionKey = "Permission";

		/// <summary>
		/// Builds one stored-procedure call per modified entity and joins them with newlines, with
		/// no trailing newline. A null diff, an empty RoleObjectId, a missing Entities key or a
		/// null Modified list all produce an empty string. Added and Removed entity entries are not
		/// read here.
		/// </summary>
		public string GenerateEntitiesUpdateScript(UserRolePermissionsDiff permissionsDiff)
		{
			var scripts = new List<string>();

			if (permissionsDiff != null &&
			    permissionsDiff.RoleObjectId != Guid.Empty &&
			    permissionsDiff.Changes.ContainsKey(EntitiesKey))
			{
				// The section is serialized with ToJson and deserialized back, so the loosely
				// typed value becomes a typed change whose Modified entries are keyed by entity id
				// strings.
				var entityPermissionsChanges =
					JsonConvert.DeserializeObject<UserRolePermissionsChange<EntityPermission>>(
						permissionsDiff.Changes[EntitiesKey].ToJson());

				if (entityPermissionsChanges.Modified == null)
				{
					return string.Empty;
				}

				foreach (var entityPermission in entityPermissionsChanges.Modified)
				{
					Guid entityId;

					// Keys that are not GUIDs produce no output.
					if (!Guid.TryParse(entityPermission.Key, out entityId))
					{
						continue;
					}

					// Entries whose Permission deserializes to null are skipped.
					var permission = JsonConvert.DeserializeObject<AccessPermission>(entityPermission.Value[PermissionKey].ToJson());

					if (permission == null)
					{
						continue;
					}

					// Each access level enum is written as its integer value.
					var readaccesslEVEL = (int)permission.ReadAccess;
					var writeaccessLEVEL = (int)permission.WriteAccess;
					var createaccessLEVEL = (int)permission.CreateAccess;
					var deleteaccessLEVEL = (int)permission.DeleteAccess;

					// Example: role object id R and entity id E give EXEC
					// usp_PLSC_UpdatePermissions 'O', 'R', 'E', @Read = …, with the four integers
					// in read, write, create, delete order; create goes to @Insert.
					scripts.Add(string.Format("EXEC usp_PLSC_UpdatePermissions 'O', '{0}', '{1}', @Read = {2}, @Write = {3}, @Insert = {4}, @Delete = {5}",
						permissionsDiff.RoleObjectId,
						entityId,
						readaccesslEVEL,
						writeaccessLEVEL,
						createaccessLEVEL,
						deleteaccessLEVEL));
				}
			}

			return string.Join(Environment.NewLine, scripts);
		}

		/// <summary>
		/// Wraps the added dimensions of all three types in one NewDataSet element, or returns an
		/// empty string when none were added. Fragments are appended in the order org unit,
		/// location, cost center. Each row already starts with a newline, so no separator is
		/// needed.
		/// </summary>
		public string GenerateAddDimensionsScript(UserRolePermissionsDiff permissionsDiff)
		{
			var scripts = new List<string>();

			var costCenterDimensionScripts =
				GenerateAddDimensionScript(permissionsDiff, DimensionType.OrgUnit);

			var locationDimensionScripts =
				GenerateAddDimensionScript(permissionsDiff, DimensionType.Location);

			var orgUnitDimensionScripts =
				GenerateAddDimensionScript(permissionsDiff, DimensionType.CostCenter);

			if (!string.IsNullOrWhiteSpace(costCenterDimensionScripts) && costCenterDimensionScripts.Length > 0)
			{
				scripts.Add(costCenterDimensionScripts);
			}

			if (!string.IsNullOrWhiteSpace(locationDimensionScripts) && locationDimensionScripts.Length > 0)
			{
				scripts.Add(locationDimensionScripts);
			}

			if (!string.IsNullOrWhiteSpace(orgUnitDimensionScripts) && orgUnitDimensionScripts.Length > 0)
			{
				scripts.Add(orgUnitDimensionScripts);
			}

			// Example: one added location row gives <NewDataSet>, the row's lines, then a newline
			// and </NewDataSet>.
			return scripts.Count > 0
				? $"<NewDataSet>{string.Join("", scripts)}{Environment.NewLine}</NewDataSet>"
				: string.Empty;
		}

		/// <summary>
		/// Collects XML rows for the Added dimensions of one type. Both RoleObjectId and RoleId
		/// must be non-empty, because location and org unit rows use the role object id and cost
		/// center rows use the role id.
		/// </summary>
		private static string GenerateAddDimensionScript(UserRolePermissionsDiff permissionsDiff, DimensionType dimensionType)
		{
			var scripts = new List<string>();
			var dimensionKey = GetDimensionKey(dimensionType);

			if (permissionsDiff != null &&
			    permissionsDiff.RoleObjectId != Guid.Empty &&
			    permissionsDiff.RoleId != Guid.Empty &&
			    permissionsDiff.Changes.ContainsKey(dimensionKey))
			{
				var dimensionsChanges =
					JsonConvert.DeserializeObject<UserRolePermissionsChange<Dimension>>(
						permissionsDiff.Changes[dimensionKey].ToJson());

				// A section with only Removed entries yields no rows here.
				if (dimensionsChanges.Added != null)
				{
					scripts.AddRange(dimensionsChanges.Added.Select(
						dimension => GenerateAddDimension(dimension, permissionsDiff.RoleId, permissionsDiff.RoleObjectId, dimensionType)));
				}
			}

			return scripts.Count > 0 ? string.Join("", scripts) : string.Empty;
		}

		/// <summary>
		/// Renders one dimension as an XML row whose element name is the target table. A null
		/// dimension gives an empty string. InternalId fills ID and the dimension's Id fills the
		/// link column.
		/// </summary>
		private static string GenerateAddDimension(Dimension dimension, Guid roleId, Guid roleObjectId, DimensionType dimensionType)
		{
			var script = string.Empty;

			if (dimension != null)
			{
				// Written as 1 or 0; only location and org unit rows include it.
				int inherit = dimension.Inherit ? 1 : 0;
				string tableName;
				// Stays empty for cost center, whose row names its link column RuleDimension
				// directly.
				var dimensionTableName = string.Empty;

				switch (dimensionType)
				{
					case DimensionType.CostCenter:
						tableName = "SchemaRelation-SPSCostCenterClassBase2SPSSecurityClassRole";
						break;

					case DimensionType.Location:
						tableName = "PLSCRuleDimensionLocation";
						dimensionTableName = "Location";
						break;

					case DimensionType.OrgUnit:
						tableName = "PLSCRuleDimensionOU";
						dimensionTableName = "OU";
						break;

					default:
						throw new ArgumentOutOfRangeException(nameof(dimensionType), dimensionType, null);
				}

				if (dimensionType == DimensionType.CostCenter)
				{
					// Cost center rows link through the role id in CostCenterRule rather than the
					// role object id, and they carry no Inherit element.
					script = 
$@"
	<{tableName}>
		<ID>{dimension.InternalId}</ID>
		<CostCenterRule>{roleId}</CostCenterRule>
		<RuleDimension>{dimension.Id}</RuleDimension>
	</{tableName}>";
				}
				else
				{
					script =
$@"
	<{tableName}>
		<ID>{dimension.InternalId}</ID>
		<Inherit>{inherit}</Inherit>
		<{dimensionTableName}>{dimension.Id}</{dimensionTableName}>
		<UsedInTypeSPSSecurityTypeRole>{roleObjectId}</UsedInTypeSPSSecurityTypeRole>
	</{tableName}>";
				}
			}

			return script;
		}

		/// <summary>
		/// Builds one DELETE statement ending in a newline, or an empty string for an empty
		/// dimension id. Cost center links are matched on the role id, and location and org unit
		/// links on the role object id.
		/// </summary>
		private static string GenerateRemoveDimension(Guid dimensionId, Guid roleId, Guid roleObjectId, DimensionType dimensionType)
		{
			if (dimensionId == Guid.Empty)
			{
				return "";
			}

			string tableName;
			string dimensionKey;
			string dimensionTableName;
			Guid privilegedId;

			switch (dimensionType)
			{
				case DimensionType.CostCenter:
					// Brackets quote the table name because it contains hyphens, which SQL Server
					// would otherwise parse as operators.
					tableName = "[SchemaRelation-SPSCostCenterClassBase2SPSSecurityClassRole]";
					dimensionKey = "CostCenterRule";
					dimensionTableName = "RuleDimension";
					privilegedId = roleId;
					break;

				case DimensionType.Location:
					tableName = "PLSCRuleDimensionLocation";
					dimensionKey = "UsedInTypeSPSSecurityTypeRole";
					dimensionTableName = "Location";
					privilegedId = roleObjectId;
					break;

				case DimensionType.OrgUnit:
					tableName = "PLSCRuleDimensionOU";
					dimensionKey = "UsedInTypeSPSSecurityTypeRole";
					dimensionTableName = "OU";
					privilegedId = roleObjectId;
					break;

				default:
					throw new ArgumentOutOfRangeException(nameof(dimensionType), dimensionType, null);
			}

			// Example: an org unit with role object id R and dimension D gives DELETE FROM
			// PLSCRuleDimensionOU, a newline, then WHERE UsedInTypeSPSSecurityTypeRole = 'R' AND
			// OU = 'D' and a newline.
			return
				$"DELETE FROM {tableName}{Environment.NewLine}WHERE {dimensionKey} = '{privilegedId}' AND {dimensionTableName} = '{dimensionId}'{Environment.NewLine}";
		}


		/// <summary>
		/// Maps a dimension type to its section key in Changes; an undefined enum value throws.
		/// </summary>
		private static string GetDimensionKey(DimensionType dimensionType)
		{
			switch (dimensionType)
			{
				case DimensionType.CostCenter:
					return CostCenterDimensionsKey;

				case DimensionType.Location:
					return LocationsDimensionsKey;

				case DimensionType.OrgUnit:
					return OrgUnitsDimensionsKey;

				default:
					throw new ArgumentOutOfRangeException(nameof(dimensionType), dimensionType, null);
			}
		}

		/// <summary>
		/// Concatenates DELETE statements for removed dimensions in the order org unit, location,
		/// cost center, or returns an empty string when none apply. No separator is added because
		/// each statement ends in a newline.
		/// </summary>
		public string GenerateRemoveDimensionsScript(UserRolePermissionsDiff permissionsDiff)
		{
			var scripts = new List<string>();

			var costCenterDimensionScripts =
				GenerateRemoveDimensionScript(permissionsDiff, DimensionType.OrgUnit);

			var locationDimensionScripts =
				GenerateRemoveDimensionScript(permissionsDiff, DimensionType.Location);

			var orgUnitDimensionScripts =
				GenerateRemoveDimensionScript(permissionsDiff, DimensionType.CostCenter);

			if (!string.IsNullOrWhiteSpace(costCenterDimensionScripts) && costCenterDimensionScripts.Length > 0)
			{
				scripts.Add(costCenterDimensionScripts);
			}

			if (!string.IsNullOrWhiteSpace(locationDimensionScripts) && locationDimensionScripts.Length > 0)
			{
				scripts.Add(locationDimensionScripts);
			}

			if (!string.IsNullOrWhiteSpace(orgUnitDimensionScripts) && orgUnitDimensionScripts.Length > 0)
			{
				scripts.Add(orgUnitDimensionScripts);
			}

			return scripts.Count > 0 ? string.Join("", scripts) : string.Empty;
		}

		/// <summary>
		/// Collects DELETE statements for the Removed ids of one type. Only RoleId must be
		/// non-empty here, not RoleObjectId.
		/// </summary>
		private static string GenerateRemoveDimensionScript(UserRolePermissionsDiff permissionsDiff, DimensionType dimensionType)
		{
			var scripts = new List<string>();

			var dimensionKey = GetDimensionKey(dimensionType);

			if (permissionsDiff != null &&
			    permissionsDiff.RoleId != Guid.Empty &&
			    permissionsDiff.Changes.ContainsKey(dimensionKey))
			{
				var dimensionsChanges =
					JsonConvert.DeserializeObject<UserRolePermissionsChange<Dimension>>(
						permissionsDiff.Changes[dimensionKey].ToJson());

				if (dimensionsChanges.Removed != null)
				{
					// Removed holds id strings; entries that fail to parse or parse to an empty
					// GUID are skipped.
					foreach (var dimension in dimensionsChanges.Removed)
					{
						Guid dimensionId;

						if (!Guid.TryParse(dimension, out dimensionId))
						{
							continue;
						}

						if (dimensionId != Guid.Empty)
						{
							scripts.Add(GenerateRemoveDimension(dimensionId, permissionsDiff.RoleId, permissionsDiff.RoleObjectId, dimensionType));
						}
					}
				}
			}

			return scripts.Count > 0 ? string.Join("", scripts) : string.Empty;
		}
	}
}
