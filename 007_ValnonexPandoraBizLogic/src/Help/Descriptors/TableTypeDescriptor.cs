/*
 * Describes a table as a help type and lists its columns as members. GetProperties drops internal
 * columns and asks the table's list operation, when it has one, whether a column's type references
 * another type. Otherwise it uses the column itself, wrapping reference columns in
 * ReferenceColumnDescriptor. Titles of untitled columns in the data query column table are
 * replaced with localized expression text fetched once per call. The static helpers for member
 * fields, resource keys, length and titles are shared with DataObjectTypeDescriptor.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Valnonex.DataLayer.Expression;
using Valnonex.DataLayer.Persistence;
using Valnonex.Persistence.Contracts;
using Valnonex.Services.Description;
using Valnonex.Services.Description.Contracts;
using Valnonex.Pandora.Persistence.Contracts;
using Valnonex.DataLayer.Expression.Common;
using Valnonex.Pandora.Contracts;

namespace Valnonex.Pandora.BizLogic.Help.Descriptors
{
    public class TableTypeDescriptor : TypeDescriptor
    {
        readonly TableInfo _tableInfo;
        private readonly IDataQueryRepository _dataQueryRepository;
        private readonly IServiceManager _serviceManager;
        /// <summary>
        /// Copied from the table definition at construction and written into the description next
        /// to the title.
        /// </summary>
        public bool IsArray { get; }

        /// <summary>
        /// When true, columns keyed Expression-ObjectID are listed and ObjectId columns are
        /// reported as Int instead of ObjectId.
        /// </summary>
        public bool ExposeObjectId { get; set; }


        public TableTypeDescriptor(TableInfo tableInfo, IDataQueryRepository dataQueryRepository, IServiceManager serviceManager)
        {
            _tableInfo = tableInfo;
            _dataQueryRepository = dataQueryRepository;
            _serviceManager = serviceManager;
            Documentation = tableInfo.Documentation;
            Title = tableInfo.Title;

            Type = _tableInfo.Name;
            
            IsArray = tableInfo.IsArray;
        }

        protected override void AddExtraInfoToDescription(Newtonsoft.Json.Linq.JObject type)
        {
            type.Add("Title", Title);
            type.Add("IsArray", IsArray);
        }

        public override IEnumerable<IMemberDescriptor> GetProperties(IDescribeOptions options)
        {
            var info = options.ContractInfo;
            Dictionary<Guid, string> localizations = null;

            // Without an operation id, listOperation is null and the type lookups below receive
            // null.
            var listOperation = _tableInfo.OperationId != Guid.Empty ? _serviceManager.GetOperation(_tableInfo.OperationId) : null;
            var dataType = ServiceUtils.GetMainObjectName(listOperation, null);

            // Localizations are fetched only when there are columns and a repository. Otherwise
            // they stay null and every title comes from the column.
            if (_tableInfo.Columns.Any() && _dataQueryRepository != null)
            {
                // Only untitled columns count, and only when this table is
                // PDRDataQueryClassColumn; otherwise the map is empty. Non-query columns map to an
                // empty expression, and a repeated column Id makes ToDictionary throw.
                var expressions = _tableInfo.Columns.Where(c => _tableInfo.Name == "PDRDataQueryClassColumn" && string.IsNullOrEmpty(c.Title)).ToDictionary(c => c.Id, c =>
                {
                    var expressionColumn = c as QueryColumn;
                    return expressionColumn != null ? expressionColumn.Expression : string.Empty;
                });

                // The first column's Table name stands for the whole table in the lookup.
                localizations = _dataQueryRepository.GetExpressionLocalizations(_tableInfo.Columns.First().Table, expressions);
            }

            // Excluded are keys starting with UsedInType or TimeStamp, Expression-ObjectID keys
            // unless ExposeObjectId is set, and XmlData columns.
            var result = _tableInfo.Columns
                                   .Where(f => !(f.Key.StartsWith("UsedInType")) && !f.Key.StartsWith("TimeStamp") && (ExposeObjectId || !f.Key.StartsWith("Expression-ObjectID"))
                                               && !f.Type.Equals(ColumnType.XmlData))
                                   .Select(columnInfo =>
                                {
                                    var refInType = ServiceUtils.GetType(listOperation, dataType, columnInfo.Key);
                                    
                                    MemberDescriptor member;
                                    ColumnType type;

                                    // A ReferenceTo from the operation's type takes precedence
                                    // over the column's own reference data, and such columns get
                                    // no ReferenceColumnDescriptor.
                                    if (!string.IsNullOrEmpty(refInType?.ReferenceTo))
                                    {
                                        member = GetPropertyMemberDescriptor(columnInfo);
                                        
                                        if(ServiceUtils.ContainsType(listOperation, columnInfo.Key))
                                        {
                                            member.ReferenceTo = refInType.ReferenceTo;
                                            // When the operation also carries the referenced type,
                                            // that type is recorded under the column key in the
                                            // contract's used types.
                                            info.UsedTypes.Add(columnInfo.Key, ServiceUtils.GetUsedTypes(listOperation)[columnInfo.Key]);
                                        }
                                        else
                                        {
                                            member.ReferenceTo = refInType.ReferenceTo;
                                        }
                                        
                                        // An Undefined type from the operation is reported as
                                        // String.
                                        type = refInType.Type.Equals(ColumnType.Undefined) ? ColumnType.String : refInType.Type;
                                    }
                                    else
                                    {
                                        member = GetPropertyMemberDescriptor(columnInfo, columnInfo is ReferenceColumn ? new ReferenceColumnDescriptor((ReferenceColumn)columnInfo) : null);
                                        type = ExposeObjectId && columnInfo.Type == ColumnType.ObjectId ? ColumnType.Int : columnInfo.Type;
                                    }

                                    member.TypeDescriptor = new TypeDescriptor { Type = type.ToString() };
                                    // Set last, overriding the raw Title copied by
                                    // GetPropertyMemberDescriptor.
                                    member.Title = GetTitle(columnInfo, localizations);
                                    return member;
                                });

            return result;
        }


        /// <summary>
        /// Fills either the given descriptor or a new one from the column. ReferenceTo is set only
        /// for reference columns and is null otherwise.
        /// </summary>
        internal static MemberDescriptor GetPropertyMemberDescriptor(ColumnInfo columnInfo, MemberDescriptor member = null)
        {
            if (member == null) member = new MemberDescriptor();

            member.Documentation = columnInfo.Documentation;
            member.Name = columnInfo.Key;
            member.Title = columnInfo.Title;
            member.ReferenceTo = (columnInfo as ReferenceColumn)?.ReferenceTo;
            member.ResourceKey = GetResourceKey(columnInfo);
            member.Required = columnInfo.Required;
            member.MaxLength = GetAttributeMaxLength(columnInfo);
            
            return member;
        }

        private static string GetResourceKey(ColumnInfo columnInfo)
        {

            // With a table, the arguments are Id, Table and "Title", so a column in table Orders
            // yields Orders.[<id>].Title. Without a table, the schema-class template is filled
            // from BelongsToSchemaObjectClass and Key.
            var template = "{1}.[{0}].{2}";
            var argList = new List<object>();

            if (string.IsNullOrEmpty(columnInfo.Table))
            {
                template = "SchemaObjectAttribute.[BelongsToSchemaObjectClass={0};Name={1}].DisplayName";
                argList.Add(columnInfo.BelongsToSchemaObjectClass);
                argList.Add(columnInfo.Key);
            }
            else
            {
                argList.Add(columnInfo.Id);
                argList.Add(columnInfo.Table);
                argList.Add("Title");
            }

            // An empty Id gives no resource key in either branch.
            return columnInfo.Id == Guid.Empty ? null : string.Format(template, argList.ToArray());
        }
        
        private static int? GetAttributeMaxLength(ColumnInfo column)
        {
            // Only String and Blob columns report a maximum length; every other type gets null.
            if (column.Type == ColumnType.String || column.Type == ColumnType.Blob)
            {
                return column.MaxLength;
            }

            return null;
        }

        internal static string GetTitle(ColumnInfo column, Dictionary<Guid,string> localizations)
        {

            // Only untitled columns of the PDRDataQueryClassColumn table are localized. A null map
            // or a missing entry returns the empty Title unchanged.
            if (column.Table == "PDRDataQueryClassColumn" && string.IsNullOrEmpty(column.Title))
            {
                string localizedString;
                return localizations != null && localizations.TryGetValue(column.Id, out localizedString) ? localizedString : column.Title;

            }
            return column.Title;
        }
    }
}
