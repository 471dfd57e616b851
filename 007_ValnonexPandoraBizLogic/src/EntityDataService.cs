/*
 * Serves entity data to callers: fragment lists and data trees built from a chosen data query with
 * combined filters, enumeration values read from enumeration tables, uniqueness checks, type
 * names, and property updates written through a generic record repository. Filters are assembled
 * from cached sub-filter expressions, the request's own filter, a workspace filter and an optional
 * template before the query reaches IEntityDataRepository. Updates parse each expression into
 * class and attribute, group the values by class, and build one JSON document with escaped keys
 * and values. That document is mapped onto the loaded record, which is saved with Modify.
 */
using System;
using System.Collections.Generic;
using Valnonex.Common;
using Valnonex.Common.Json;
using Valnonex.Contracts.Common.Data;
using Valnonex.Pandora.Contracts;
using Valnonex.Pandora.Contracts.DataQuery;
using Valnonex.Pandora.Contracts.Workspace;
using Valnonex.Pandora.Persistence.Contracts;
using Valnonex.Persistence.Contracts;
using talnerex.SPS.DataLayer.Schema;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace Valnonex.Pandora.BizLogic
{
	public class EntityDataService : IEntityDataService
	{
		private readonly IEntityDataRepository _repository;
		private readonly IEnumerationProvider _enumProvider;
		private readonly IGenericRecordRepositoryProvider _repositoryProvider;
		private readonly ISchemaService _schemaService;
		private readonly IDataQueryService _dataQueryService;
		private readonly IDataLayerSubFilterCache _filterCache;
		private readonly IWorkspaceFilterService _workspaceFilterService;

		public EntityDataService(IEntityDataRepository repository, IEnumerationProvider enumProvider,
			IGenericRecordRepositoryProvider repositoryProvider, ISchemaService schemaService,
			IDataQueryService dataQueryService, IDataLayerSubFilterCache filterCache, 
			IWorkspaceFilterService workspaceFilterService)
		{
			_repository = repository;
			_enumProvider = enumProvider;
			_repositoryProvider = repositoryProvider;
			_schemaService = schemaService;
			_dataQueryService = dataQueryService;
			_filterCache = filterCache;
			_workspaceFilterService = workspaceFilterService;

			// Two fixed sub-filter expressions are registered under constant ids in the shared
			// filter cache so a request can name them by id in SubFilters; this runs each time the
			// service is constructed.
			filterCache.AddCacheItem(new Guid("b5796b5b-4fed-ef3f-fc9e-49a1a48c4909"), 
                "Administrator = CurrentUserId() or Delegators.ID = CurrentUserId()");
            filterCache.AddCacheItem(new Guid("9b148671-91bc-d295-310f-a2e79f8cf87d"), 
                "ImplementationType = 'w'");
        }

        public EntityFragmentResult GetEntityFragments(EntityFragmentRequest request) => GetEntityFragments(request, null);

		/// <summary>
		/// Without a DataQueryName, the query is the first one of the target class (the related
		/// class when RelationName is set) that has a column matching DisplayExpression
		/// case-insensitively. With no display expression the class's first query is taken, and
		/// with no match Array.Find yields null.
		/// </summary>
		public EntityFragmentResult GetEntityFragments(EntityFragmentRequest request, string filterTemplate)
		{
			var displayColumn = request.DisplayExpression?.Trim();
			DataQueryInfo dataQuery;
			if (string.IsNullOrWhiteSpace(request.DataQueryName))
			{
				var className = string.IsNullOrEmpty(request.RelationName)
					? request.EntityClass
					: _schemaService.GetObjectReferenceExpression(request.EntityClass, request.RelationName)
						.EntityClassName;

				var dataQueries = _dataQueryService.GetAllByClassName(className);
				// choose the Data Query
				dataQuery = Array.Find(dataQueries, d =>
				{
					return string.IsNullOrEmpty(displayColumn) || Array.Exists(d.Columns, c => string.Equals(c.Name, displayColumn, StringComparison.OrdinalIgnoreCase));
				});
			}
			else
			{
				dataQuery = _dataQueryService.GetByName(request.DataQueryName, null, null);
			}

            // Example: SubFilters "id1,,id2" with Filter "Age > 3" splits to id1 and id2. Ids that
            // ParseGuid maps to Guid.Empty are dropped, ids absent from the cache become null and
            // drop out, and the rest plus Filter are parenthesised, giving "(f1) and (f2) and (Age
            // > 3)". With nothing left the filter is an empty string.
            string[] subFiltersArray = (request.SubFilters ?? "")
                .Split(new[] {','}, StringSplitOptions.RemoveEmptyEntries);

            var subFiltersStatements = subFiltersArray
				.Select(f => ConvertHelper.ParseGuid(f, Guid.Empty))
				.Where(f => f != Guid.Empty)
				.Select(
					f => { return _filterCache.TryGetCacheItem(f, out string filter) ? filter : null; })
				.Concat(new[] { request.Filter })
				.Where(f => !string.IsNullOrEmpty(f))
				.Select(f => "(" + f + ")");

			// request.Filter is overwritten in place, so the caller's request object carries the
			// combined filter afterwards.
			request.Filter = string.Join(" and ", subFiltersStatements);

			request.Filter = _workspaceFilterService.AddWorkspaceFilter(request.Filter, request.EntityClass, request.RelationName);

			return _repository.GetEntityFragments(request, dataQuery, filterTemplate, false);
		}

		/// <summary>
		/// Mode maps to the provider's discriminator: Normal to false, Independent to true, and
		/// Default or any other value to null. A missing table throws ApplicationException.
		/// </summary>
		public EntityEnumeration GetEnumeration(string name, EntityEnumerationVisibilityMode mode = EntityEnumerationVisibilityMode.Default)
		{
			var discriminator = mode switch
			{
				EntityEnumerationVisibilityMode.Normal => (bool?)false,
				EntityEnumerationVisibilityMode.Independent => (bool?)true,
				_ => null,
			};
			var table = _enumProvider.GetEnumeration(name, discriminator)
				?? throw new ApplicationException($"Entity Enumeration with name '{name}' not found");
			string valueName = "Value";
			// The value column is "Value" when present. Otherwise it is the multi-reference
			// attribute behind the class's first qualifying virtual attribute, and failing that
			// the first int column whose lower-cased name is not position, value, hidden or an
			// object reference attribute. Example: int columns Position and Code with no virtual
			// attribute give Code.
			if (!table.Columns.Contains(valueName))
			{
				var eClass = _schemaService.GetClassByName(name);
				valueName = eClass.AttributeTable.Where(w => w.AttributeValueType == AttributeType.VirtualAttribute &&
															  w.IDForVirtualRelation.AttributeValueType == AttributeType.MultiReferenceAttribute)
					.Select(s => s.IDForVirtualRelation.Name).FirstOrDefault();

				if (string.IsNullOrEmpty(valueName))
				{
					var excludedColumns = eClass.AttributeTable.Filter(f => f.AttributeValueType == AttributeType.ObjectReferenceAttribute)
						.Select(s => s.Name.ToLowerInvariant()).Union(new[] { "position", "value", "hidden" });

					var defaultValues = table.Columns.Cast<System.Data.DataColumn>().Where(clm =>
						clm.DataType == typeof(int) && !excludedColumns.Contains(clm.ColumnName.ToLower())).Select(c => c.ColumnName).ToList();

					if (defaultValues.Count == 0)
					{
						throw new ApplicationException($"Cannot identify Value for Enumeration {name}");
					}

					valueName = defaultValues[0];
				}
			}
			var rows = table.Rows.Cast<System.Data.DataRow>();
			// Rows are materialised once so the Any check and both sorts don't each enumerate the
			// row collection again.
			var enumerable = rows as IList<System.Data.DataRow> ?? rows.ToList();
			// Position counts only if at least one row holds an int there.
			var hasPositionColumn = table.Columns.Contains("Position") && enumerable.Any(row => row["Position"] is int);
			rows = enumerable.OrderBy(row => row["DisplayExpression"].ToString());
			if (hasPositionColumn)
				rows = rows.OrderBy(row => ConvertHelper.ParseInt(row["Position"], int.MaxValue));

			// Every remaining int or string column becomes an extension entry keyed by column
			// name, with ints parsed using default 0 and strings taken via ToString.
			var excludeColumns = new[] { "value", "hidden", "displayexpression", "displaystring" };
			var columns = table.Columns.Cast<System.Data.DataColumn>().Where(clm =>
				(clm.DataType == typeof(int) || clm.DataType == typeof(string)) &&
				!excludeColumns.Contains(clm.ColumnName.ToLower())).ToList();

			var result = new EntityEnumeration
			{
				Name = name,
				Values = rows.Select(row =>
				{
					var value = new EntityEnumerationValue
					{
						Value = (int)row[valueName],
						Hidden = ConvertHelper.ParseInt(row["hidden"], 0) == 1,
						DisplayString = row["DisplayExpression"].ToString(),
						Extentions = columns
							.ToDictionary(clmName => clmName.ColumnName,
								clmName => clmName.DataType == typeof(int)
									? (object)ConvertHelper.ParseInt(row[clmName], 0)
									: row[clmName].ToString())
					};
					return value;
				}).ToArray()
			};

			return result;
		}

		/// <summary>
		/// The data query comes from DataQueryName or, without one, from the entity class; its
		/// primary filter gets the workspace filter added before any combining.
		/// </summary>
		public IEnumerable<EntityWithChildFragment> GetDataTree(EntityTreeData treeData, string filterTemplate)
		{
			var dataQuery = string.IsNullOrEmpty(treeData.DataQueryName)
				? _dataQueryService.GetByClassName(treeData.EntityClass, null, null)
				: _dataQueryService.GetByName(treeData.DataQueryName, null, null);
			var filterString = dataQuery?.PrimaryFilter;

			filterString = _workspaceFilterService.AddWorkspaceFilter(filterString, treeData.EntityClass);

			// A DisplayExpression naming a query column is replaced by that column's expression;
			// with no name, no query or no match it falls back to the class display expression and
			// then to the literal ''.
			if (string.IsNullOrEmpty(treeData.DisplayExpression) || dataQuery == null)
				treeData.DisplayExpression = _schemaService.GetClassDisplayExpression(treeData.EntityClass) ?? "''";
			else
				treeData.DisplayExpression = Array.Find(dataQuery.Columns, c => string.Equals(c.Name, treeData.DisplayExpression, StringComparison.OrdinalIgnoreCase))?.Expression
					?? _schemaService.GetClassDisplayExpression(treeData.EntityClass)
					?? "''";

			// Filters nest with the template outermost: workspace-extended primary filter P,
			// caller filter U and template T give "(T) and ((P) and (U))"; an empty part is left
			// out instead of adding empty parentheses.
			if (!string.IsNullOrWhiteSpace(filterString))
				treeData.Filter = string.IsNullOrWhiteSpace(treeData.Filter) ? filterString : $"({filterString}) and ({treeData.Filter})";

			if (!string.IsNullOrWhiteSpace(filterTemplate))
				treeData.Filter = string.IsNullOrWhiteSpace(treeData.Filter) ? filterTemplate : $"({filterTemplate}) and ({treeData.Filter})";

			return _repository.GetDataTree(treeData);
		}

		public void UpdateProperties(UpdateInfo info)
		{
			// Null info, null Values or an empty array throw NothingToUpdate before anything is
			// loaded.
			if (info?.Values == null || info.Values.Length == 0)
			{
				throw new PandoraException("NothingToUpdate", "Nothing to update");
			}

			var repository = _repositoryProvider.GetRepository<Valnonex.Persistence.Contracts.DbRecord>(info.EntityName);

			// ProcessValues runs before grouping because it fills ClassName and strips the T(...)
			// prefix from each Expression.
			ProcessValues(info);

			var groupedByClassName = info.Values
				.GroupBy(g => g.ClassName)
				.ToList();

			var dbRecord = repository.Get(info.ObjectId);

			// Example: ObjectId X with Name=Ann and Age=3 in class Person, whose fragment id is F,
			// gives {"ID":"X","Person":{"ID":"F","Name":"Ann","Age":"3"}}. Every value is written
			// as a JSON string, and each class object carries the fragment id taken from the
			// loaded record.
			var jsonString = "{" +
							 JsonKeyValue("ID", info.ObjectId.ToString()) + "," +
							 $"{string.Join(",", groupedByClassName.Select(v => JsonKeyValue(v.Key, JsonKeyValue("ID", dbRecord.Adapter.GetFragment(v.Key).Id.ToString()) + "," + string.Join(",", v.Select(a => JsonKeyValue(a.Expression, a.Value))), true)))}" +
							 "}";

			dbRecord.MapFromJson(jsonString);
			repository.Modify(ref dbRecord);
		}

		/// <summary>
		/// The key is always escaped and quoted. With valueIsObject the value is wrapped in braces
		/// as already-built JSON members and left unescaped; otherwise it is escaped and quoted.
		/// </summary>
		private static string JsonKeyValue(string key, string value, bool valueIsObject = false)
		{
			return valueIsObject
				? $"\"{EscapeJsonString(key)}\":{{{value}}}"
				: $"\"{EscapeJsonString(key)}\":\"{EscapeJsonString(value)}\"";
		}

		private static string EscapeJsonString(string text)
		{
			if (string.IsNullOrEmpty(text))
				return text ?? string.Empty;
			var sb = new StringBuilder(text.Length);
			foreach (var c in text)
			{
				switch (c)
				{
					case '"': sb.Append("\\\""); break;
					case '\\': sb.Append("\\\\"); break;
					default:
						if (c < ' ')
							sb.Append("\\u").Append(((int)c).ToString("x4"));
						else
							sb.Append(c);
						break;
				}
			}
			return sb.ToString();
		}

		// Sets class names for update; an expression of the form T(Class).Attribute updates Attribute of Class,
		// any other expression containing a dot is rejected
		private static void ProcessValues(UpdateInfo info)
		{
			foreach (var propertyUpdateInfo in info.Values)
			{
				if (propertyUpdateInfo.Expression.Contains("."))
				{
					// Example: T(Person).Name gives ClassName Person and Expression Name, and
					// t(Person).Name matches too, while a.b or T(A).B.C throws
					// UnsupportedExpression.
					var match = new Regex("^[Tt]{1}\\((\\w+)\\)\\.(\\w+)$").Match(propertyUpdateInfo.Expression);
					if (!match.Success)
					{
						throw new PandoraException("UnsupportedExpression", "Unsupported expression specified: {0}", propertyUpdateInfo.Expression);
					}
					propertyUpdateInfo.ClassName = match.Groups[1].Value;
					propertyUpdateInfo.Expression = match.Groups[2].Value;
				}
				else
				{
					// Expressions without a dot are taken as attributes of the request's base
					// class.
					propertyUpdateInfo.ClassName = info.ExpressionBaseClassName;
				}
			}
		}

		public bool EnsureUniqueData(string entityClass, string attributeName, Guid objectId, string value, string entityType = null)
		{
			// A null or empty value counts as unique without querying the repository.
			return string.IsNullOrEmpty(value) ? true : _repository.EnsureUniqueData(entityClass, attributeName, objectId, value, entityType);
		}

		public string GetObjectTypeName(Guid objectId)
		{
			var typeId = _repository.GetObjectTypeId(objectId);
			// An empty type id yields an empty string, while a type the schema service returns
			// null for yields null.
			if (typeId == Guid.Empty)
				return "";
			var typeInfo = _schemaService.GetTypeById(typeId);
			return typeInfo?.InternalName;
		}
	}
}
