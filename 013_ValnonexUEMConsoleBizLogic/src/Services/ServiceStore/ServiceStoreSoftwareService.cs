/*
 * Reads software items from the article class base through the injected IDbProvider and maps each
 * returned row to a UEMSoftwareDomain. A static map of column expressions forms the select list,
 * and each read method only varies the where expression passed to GetByWhereExpression. Write
 * methods, single-id Get and OData Get throw NotSupportedException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNet.OData.Query;
using Valnonex.Hosting.Contracts;
using Valnonex.Persistence.Contracts;
using Valnonex.UEMConsole.Contracts.Services.Empirum;
using Valnonex.UEMConsole.Domain.Models;
using Valnonex.Common;

namespace Valnonex.UEMConsole.BizLogic.Services.ServiceStore
{
	public class ServiceStoreSoftwareService : IServiceStoreSoftwareService
	{
		private IDbProvider _dbProvider;
		private const string ARTICLE_CLASS_BASE = "SPSArticleClassBase";
		private const string ARTICLE_TYPE = "UEMGroupAssignmentType";

		/// <summary>
		/// Keys are the column names ConvertRowToUEMSoftwareDomain reads from each row; values are
		/// the aliased expressions sent as the select list.
		/// </summary>
		private static Dictionary<string, string> columns;
		/// <summary>
		/// Joins every expression with a comma and space, so adding a column needs one Add below
		/// plus a matching read in the converter.
		/// </summary>
		private string Columns
		{
			get
			{
				if (columns == null) return null;
				return string.Join(", ", columns.Select(x => x.Value));
			}
		}

		static ServiceStoreSoftwareService()
		{
			columns = new Dictionary<string, string>();
			columns.Add("SysObjectId", "[Expression-ObjectID] AS SysObjectId");
			columns.Add("ID", "[ID] AS ID");
			columns.Add("Name", "SSPName AS Name");
			columns.Add("EmpirumObjectId", "ServiceForm.T(SVCServiceProvisioningClassBaseInstallSoftware).EmpirumObjectId AS EmpirumObjectId");
		}

		public ServiceStoreSoftwareService(IDependencyResolver resolver)
		{
			_dbProvider = resolver.Get<IDbProvider>();
		}

		public void Delete(IEnumerable<string> id)
		{
			throw new NotSupportedException();
		}

		public void Delete(string id)
		{
			throw new NotSupportedException();
		}

		public UEMSoftwareDomain Get(string id)
		{
			throw new NotSupportedException();
		}

		public IEnumerable<UEMSoftwareDomain> Get(ODataQueryOptions<UEMSoftwareDomain> queryOptions)
		{
			throw new NotSupportedException();
		}

		public IEnumerable<UEMSoftwareDomain> GetAll()
		{
			// Same query as GetByWhereExpression, but with an empty filter string.
			return _dbProvider.GetData(ARTICLE_CLASS_BASE, Columns, string.Empty, row => ConvertRowToUEMSoftwareDomain(row));
		}

		public void Insert(IEnumerable<UEMSoftwareDomain> item)
		{
			throw new NotSupportedException();
		}

		public void Insert(UEMSoftwareDomain item)
		{
			throw new NotSupportedException();
		}

		public void Update(IEnumerable<UEMSoftwareDomain> item)
		{
			throw new NotSupportedException();
		}

		public void Update(UEMSoftwareDomain item)
		{
			throw new NotSupportedException();
		}

		public IEnumerable<UEMSoftwareDomain> GetByWhereExpression(string whereExpression)
		{
			// The expression is passed on unchanged, so callers must escape any values they embed,
			// as GetByGroupId and Get(ids) do.
			return _dbProvider.GetData(ARTICLE_CLASS_BASE, Columns, whereExpression, row => ConvertRowToUEMSoftwareDomain(row));
		}

		private UEMSoftwareDomain ConvertRowToUEMSoftwareDomain(System.Data.DataRow row)
		{
			// EmpirumObjectId is checked for DBNull first, so a missing value becomes null instead
			// of being parsed.
			return new UEMSoftwareDomain()
			{
				ObjectID = ConvertHelper.ParseGuid(row["SysObjectId"]),
				ID = ConvertHelper.ParseGuid(row["ID"]),
				Name = ConvertHelper.ParseString(row["Name"]),
				EmpirumObjectId = row["EmpirumObjectId"] == DBNull.Value ? (Guid?)null : ConvertHelper.ParseGuid(row["EmpirumObjectId"])
			};
		}

		public IEnumerable<UEMSoftwareDomain> GetByGroupId(object groupId)
		{
			// Doubling single quotes keeps a value such as O'Neil inside the literal; a null
			// groupId gives ''.
			return GetByWhereExpression($"GroupAssignments.[Expression-ObjectID] = '{groupId?.ToString()?.Replace("'", "''")}'");
		}

		public IEnumerable<UEMSoftwareDomain> Get(IEnumerable<string> ids)
		{
			// For ids a and b'c this builds [Expression-ObjectID] in ('a','b''c'); an empty list
			// gives in ().
			var whereExpression = $"[Expression-ObjectID] in ({string.Join(",", ids.Select(id => "'" + id?.Replace("'", "''") + "'"))})";
			return GetByWhereExpression(whereExpression);
		}
	}
}
