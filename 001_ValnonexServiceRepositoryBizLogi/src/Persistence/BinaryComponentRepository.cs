/*
 * Serves binary components from the database. The repository is bound at construction to the type
 * id of PLSLBinaryComponentType, and it adds the assembly, implementation and execution columns of
 * PLSLBinaryComponentClassBase to the base component columns. Each query combines those columns
 * with the category columns and a where expression built from the search criteria, then passes
 * both to the base Get method.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Valnonex.Common;
using Valnonex.ServiceRepository.BizLogic.Components.Repositories;
using Valnonex.ServiceRepository.Contracts.Components;
using Valnonex.ServiceRepository.Contracts.DataContracts;
using Valnonex.Persistence.Contracts;

namespace Valnonex.ServiceRepository.BizLogic.Persistence
{
    public class BinaryComponentRepository : ComponentRepository<BinaryComponentRecord>, IBinaryComponentRepository
    {
        public static System.String PLSLBinaryComponentClassBase = "PLSLBinaryComponentClassBase";
        public static System.String PLSLBinaryComponentType = "PLSLBinaryComponentType";

        /// <summary>
        /// The type id is looked up by name once, here, and passed to the base class, so the
        /// provider must already know PLSLBinaryComponentType when the repository is built.
        /// </summary>
        public BinaryComponentRepository(Contracts.Components.IUserProvider userProvider, Contracts.Components.IDbProvider dbProvider)
            : base(userProvider, dbProvider, dbProvider.TypeGetIdFromName(PLSLBinaryComponentType))
        {
        }

        protected override void OnAdd(BinaryComponentRecord item)
        {
        }

        public BinaryComponentRecord GetNew(BehaviorActionContext context)
        {
            throw new NotImplementedException();
        }

        public bool Has(Guid componentId)
        {
            // Requests the value "1" for this id under the repository's type; any non-null result
            // counts as the component being present.
            return DbProvider.GetValue(TypeId, componentId, "1") != null;
        }

        public BinaryComponentRecord GetNew()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Appends five aliased columns to the base list. The aliases, such as AssemblyId and
        /// ImplementationType, name the fields that the result rows carry.
        /// </summary>
        protected override List<ColumnInfo> GetComponentBaseColumns()
        {
            var columns = base.GetComponentBaseColumns();
            columns.AddRange(new ColumnInfo[]
            {
				new ColumnInfo("T("+PLSLBinaryComponentClassBase+").Assembly", "AssemblyId"),
				new ColumnInfo("T("+PLSLBinaryComponentClassBase+").Assembly.Name", "AssemblyName"),
				new ColumnInfo("T("+PLSLBinaryComponentClassBase+").ExecuteOnServer", "ExecuteOnServer"),
				new ColumnInfo("T("+PLSLBinaryComponentClassBase+").Type", "ImplementationType"),
				new ColumnInfo("T("+PLSLBinaryComponentClassBase+").WorkerCompatible", "WorkerCompatible")
            });

            return columns;
        }

        /// <summary>
        /// Only AdvancedComponentSearchCreteria gets the extra conditions; any other criteria type
        /// gets the base expression unchanged. A condition is joined with AND only when text
        /// already precedes it. For example, with an empty base expression, two assembly ids and
        /// CanBeExecutedOnClient set, the result is the IN condition, then AND, then the
        /// ExecuteOnServer = 0 test.
        /// </summary>
        public override string GetRequestWhereExpression(ComponentSearchCreteria searchCreteria)
        {
            AdvancedComponentSearchCreteria advancedSearchCreteria = searchCreteria as AdvancedComponentSearchCreteria;
            if (advancedSearchCreteria != null)
            {
                StringBuilder whereExpressionBuilder = new StringBuilder(base.GetRequestWhereExpression(searchCreteria));

                // A null or empty AssemblyIds array adds no assembly condition at all.
                if (advancedSearchCreteria.AssemblyIds != null && advancedSearchCreteria.AssemblyIds.Length > 0)
                {
                    if (whereExpressionBuilder.Length > 0)
                    {
                        whereExpressionBuilder.Append(" AND ");
                    }
                    whereExpressionBuilder.Append(AsqlHelper.BuildInCondition("T(" + PLSLBinaryComponentClassBase + ").Assembly", advancedSearchCreteria.AssemblyIds));
                }

                if (!string.IsNullOrEmpty(advancedSearchCreteria.AdditionalFilter))
                {
                    if (whereExpressionBuilder.Length > 0)
                    {
                        whereExpressionBuilder.Append(" AND ");
                    }
                    // The caller's filter is wrapped in parentheses so that an OR inside it cannot
                    // bind across the surrounding AND conditions.
                    whereExpressionBuilder.AppendFormat("({0})", advancedSearchCreteria.AdditionalFilter);
                }

                if (advancedSearchCreteria.CanBeExecutedOnClient)
                {
                    if (whereExpressionBuilder.Length > 0)
                    {
                        whereExpressionBuilder.Append(" AND ");
                    }
                    whereExpressionBuilder.Append("T(PLSLBinaryComponentClassBase).ExecuteOnServer = 0");
                }

                return whereExpressionBuilder.ToString();
            }
            return base.GetRequestWhereExpression(searchCreteria);
        }

        public BinaryComponentInfo[] GetComponents(AdvancedComponentSearchCreteria advancedComponentSearchCreteria)
        {
            // The cast sends the call to the ComponentSearchCreteria overload; without it, this
            // overload would call itself. The advanced conditions still apply there, because
            // GetRequestWhereExpression checks the runtime type of the criteria.
            return GetComponents((ComponentSearchCreteria)advancedComponentSearchCreteria);
        }

        public BinaryComponentInfo[] GetComponents(ComponentSearchCreteria advancedComponentSearchCreteria)
        {
            var columns = new List<ColumnInfo>();
            columns.AddRange(GetComponentBaseColumns());
            // Prefixing each category column name with "Category." reads it through the
            // component's Category reference, while the column keeps its alias.
            columns.AddRange(GetComponentCategoryColumns().Select(x => new ColumnInfo("Category." + x.Name, x.Alias)));
            var result = Get<BinaryComponentInfo>(columns, GetRequestWhereExpression(advancedComponentSearchCreteria));
            return result.ToArray();
        }

        public BinaryComponentInfo GetComponent(Guid componentId)
        {
            var columns = new List<ColumnInfo>();
            columns.AddRange(GetComponentBaseColumns());
            columns.AddRange(GetComponentCategoryColumns().Select(x => new ColumnInfo("Category." + x.Name, x.Alias)));
            return Get<BinaryComponentInfo>(componentId, columns);
        }
    }
}
