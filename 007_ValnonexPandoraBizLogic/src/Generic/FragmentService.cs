/*
 * Implements create, read, list, update and delete for fragments (data rows of a named data
 * definition) and for the relations between them, on top of a schema service and a fragment
 * repository. Each public method turns the data definition name into a class id through the schema
 * service and then builds a text filter that it passes to the repository. Lists also run the
 * column list through the schema service's validation, and the validation result becomes the typed
 * column metadata of the returned JsonDataTable. Relation calls look up the relation on the class
 * schema: N-to-M links are rows of their own link table, and other relations are set by writing an
 * ID value into a column on one side.
 */
using Valnonex.Common;
using Valnonex.Pandora.Contracts.Generic;
using Valnonex.Pandora.Persistence.Contracts.Generic;
using Valnonex.Persistence.Contracts;
using System;
using System.Data;
using System.Data.Common;
using System.Linq;
using talnerex.SPS.DataLayer.Schema;

using Valnonex.Contracts.Platform.Schema.DataContracts;
using AttributeType = talnerex.SPS.DataLayer.Schema.AttributeType;
using ClassType = Valnonex.Persistence.Contracts.ClassType;
using ColumnType = Valnonex.Services.Description.Contracts.ColumnType;
namespace Valnonex.Pandora.BizLogic.Generic
{
    /// <summary>
    /// Both collaborators are taken in the constructor, and every method works through them without
    /// keeping per-call state.
    /// </summary>
    public class FragmentService : DataService, IFragmentService
    {
        public FragmentService(ILog logger, ISchemaService schemaService, IGenericFragmentRepository repositoryProvider) : base(logger)
        {
            _schemaService = schemaService;
            _repositoryProvider = repositoryProvider;
        }

        #region Service methods

        /// <summary>
        /// Rejects the add unless the definition is an array, is not used in any type, or is a
        /// simple configuration item. Returns the ID the new fragment was stored under.
        /// </summary>
        public Guid Add(string ddName, JsonDataRow fragmentData)
        {
            if (string.IsNullOrEmpty(ddName)) throw new ArgumentNullException("ddName");
            if (fragmentData == null) throw new ArgumentNullException("fragmentData");
            Guid ddId = _schemaService.GetClassIdFromName(ddName);
            bool ddIsArray = _schemaService.GetClassStucture(ddName).IsArray;
            bool isSimpleConfigurationItem = _schemaService.GetClass(ddName).ClassType == ClassType.SimpleConfigurationItem;
            Guid[] relatedToTypesIds = _schemaService.ClassUsedInTypes(ddName);
            if (!ddIsArray && relatedToTypesIds.Length != 0 && !isSimpleConfigurationItem)
            {
                throw new ArgumentException("Unable to add fragment to Data Definition '" + ddName + "'. It has not to be used in any type or to be multi fragment in any type or to be Simple Configuration Item");
            }

            // A caller-supplied ID is kept only if ConvertType gives back a Guid. A missing ID
            // column, or a value that does not convert, gets a fresh Guid instead.
            object idVal = fragmentData.Row.Table.Columns.Contains("ID") ? ConvertType(fragmentData.Row["ID"], typeof(Guid)) : null;
            var fragmentId = idVal is Guid ? (Guid) idVal : Guid.NewGuid();

            var fragment = _repositoryProvider.GetNewFragment(ddId, fragmentId);
            var fragmentNewRow = _repositoryProvider.GetDataRowFromDbFragment(fragment);
            // The timestamp column is removed from the caller's table itself, not from a copy,
            // before the values are copied. The new row therefore never takes the incoming
            // timestamp.
            if (fragmentData.Row.Table.Columns.Contains(TimestampFieldName)) { fragmentData.Row.Table.Columns.Remove(TimestampFieldName); }
            // The copy goes into the row taken from the repository's new fragment, so the
            // adapter's Update on the next line is what writes it.
            UpdateRow(fragmentNewRow, fragmentData.Row);
            fragment.Adapter.Update();
            return fragmentId;
        }

        public void Update(string ddName, JsonDataRow fragmentData)
        {
            // A null allowedColumns is handed on to UpdateFragment unchanged.
            Update(ddName, fragmentData, null);
        }

        public void Update(string ddName, JsonDataRow fragmentData, string[] allowedColumns)
        {
            if (string.IsNullOrEmpty(ddName)) throw new ArgumentNullException("ddName");
            if (fragmentData == null) throw new ArgumentNullException("fragmentData");

            // A missing ID column and a null cell both end here. A DBNull value is not null, so it
            // passes this check.
            object idVal = fragmentData.Row.Table.Columns.Contains("ID") ? fragmentData.Row["ID"] : null;
            if (idVal == null) throw new ArgumentException("FragmentID is not defined");

            var ddId = _schemaService.GetClassIdFromName(ddName);

            // Single quotes in the ID are doubled so that the value stays inside the quoted
            // literal of the filter. The same filter is used for both the lookup and the later
            // write.
            var filter = $"ID = '{idVal.ToString().Replace("'", "''")}'";
            var fragments = _repositoryProvider.Get(ddId, filter);

            // Only the first matching fragment is passed on to UpdateFragment.
            if (fragments.Length == 0) throw new ArgumentException($"Fragment with '{idVal}' does not exists");

            var updated = UpdateFragment(fragments[0], fragmentData.Row, ddName, allowedColumns);
            // A null result from UpdateFragment means there is nothing to write, so the repository
            // is not called.
            if (updated == null) return;

            // Item1 and Item2 go into the same two slots where UpdateNonNmRelation passes a column
            // name and a value expression.
            _repositoryProvider.Update(ddId, updated.Item1, updated.Item2, filter);
        }

        public JsonDataTable GetList(string ddName, FragmentListRequest request)
        {
            if (string.IsNullOrEmpty(ddName)) throw new ArgumentNullException("ddName");
            if (request == null) throw new ArgumentNullException("request");
            string requestOrder = request.Sort;
            string columns = request.Columns;

            string[] order = null;
            if (!string.IsNullOrEmpty(requestOrder))
            {
                // Turns the sort text into flat name and direction pairs, and a missing direction
                // becomes "asc". For example, "Name desc,Code" becomes
                // ["Name","desc","Code","asc"].
                order = requestOrder.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries)
                    .Select(s => s.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
                    .Select(s => s.Length > 1 ? s : new[] { s[0], "asc" })
                    .SelectMany(s => s)
                    .ToArray();
            }
            else if (request.PageSize > 0 || request.PageNumber > 0)
            {
                // Paging with no sort given falls back to ID ascending, so each page follows a
                // fixed order.
                order = new[] { "ID", "asc" };
            }

            string displayExpression = _schemaService.GetClassDisplayExpression(ddName);

            // With no columns requested, the list returns ID plus a DisplayString column.
            // DisplayString is the class display expression, or an empty literal when the class
            // has none, for example "ID,'' as DisplayString".
            columns = (!string.IsNullOrEmpty(columns) ? columns : "ID");
            // The check is a plain substring test, so any column text that contains
            // "DisplayString" is left as it is.
            if (!columns.Contains("DisplayString"))
            {
                columns = string.Join(",", !string.IsNullOrEmpty(columns) ? columns : "ID",
                    !string.IsNullOrEmpty(displayExpression) ? displayExpression + " as DisplayString" : "'' as DisplayString");
            }

            // The token [DisplayExpression] in the where text is replaced by the parenthesized
            // display expression. For example, "[DisplayExpression] like 'A%'" becomes "(expr)
            // like 'A%'".
            string filter = !string.IsNullOrEmpty(request.Where) && request.Where.IndexOf("[DisplayExpression]", StringComparison.Ordinal) != -1 ? request.Where.Replace("[DisplayExpression]", "(" + displayExpression + ")") : request.Where;

            var ddId = _schemaService.GetClassIdFromName(ddName);

            DataRow[] fragments;

            // The same validation result supplies the column metadata in both branches below.
            var validationResult = _schemaService.ValidateColumns(ddName, columns);

            // Only the schema request subtype can ask for localizations. Any other request takes
            // the plain branch.
            if (request is FragmentListRequestSchema schemaRequest && schemaRequest.IncludeLocalizations)
            {
                // Rows to skip are PageNumber times PageSize, so pages are zero-based. For
                // example, page 2 with size 20 skips 40 rows.
                var translatedDataSet = _repositoryProvider.GetIncludeTranslations(ddId, filter, columns,
                    request.PageNumber * request.PageSize, request.PageSize, order);

                fragments = translatedDataSet.Tables[ddName].Rows.Cast<DataRow>().ToArray();

                // The translations sit in a second table named after the definition with "-CI"
                // appended. When that table is missing, both the translation rows and the
                // localized column names stay null.
                var ciTable = translatedDataSet.Tables[ddName + "-CI"];
                // Only string columns of the translation table count as localized.
                var ciColumns = ciTable?.Columns.Cast<DataColumn>().Where(c => c.DataType == typeof(string)).Select(c => c.ColumnName);
                var ciRows = ciTable?.Rows.Cast<DataRow>().ToArray();

                return new JsonDataTable(
                    fragments.Select(s => new JsonDataRow(s)).ToArray(),
                    ciRows?.Select(s => new JsonDataRow(s)).ToArray(),
                    GetColumnsInfo(validationResult, ciColumns)
                );
            }
            else
            {
                fragments = _repositoryProvider.Get(ddId, filter, columns,
                    request.PageNumber * request.PageSize, request.PageSize, order);

                return new JsonDataTable(
                    fragments.Select(s => new JsonDataRow(s)).ToArray(),
                GetColumnsInfo(validationResult)
                );
            }
        }

        public JsonDataTable Get(string ddName, Guid fragmentId)
        {
            if (string.IsNullOrEmpty(ddName)) throw new ArgumentNullException("ddName");

            var ddId = _schemaService.GetClassIdFromName(ddName);

            // The filter matches on ID, and the two zeros are passed as the skip and page-size
            // arguments.
            var fragments = _repositoryProvider.Get(ddId, $"ID = '{fragmentId}'", "", 0, 0);

            // The column list is every attribute except lock-user and blob-file attributes, each
            // in brackets, for example "[Name], [Code]". It is used only to build the column
            // metadata.
            var columns = string.Join(", ", _schemaService.GetDataDefinitionByName(ddName).AttributeTable.Where(w =>
                w.AttributeValueType != AttributeType.LockUser && w.AttributeValueType != AttributeType.BlobFile)
                .Select(a => "[" + a.Name + "]"));

            var validationResult = _schemaService.ValidateColumns(ddName, columns);

            // Returns null rather than an empty table when no fragment has that ID.
            return fragments.Length == 0 ? null : new JsonDataTable(new JsonDataRow(fragments[0]), GetColumnsInfo(validationResult));
        }

        public void Delete(string ddName, Guid fragmentId)
        {
            if (string.IsNullOrEmpty(ddName)) throw new ArgumentNullException("ddName");

            var ddId = _schemaService.GetClassIdFromName(ddName);

            // The delete runs through the same ID filter, with no check that a row was found.
            _repositoryProvider.Delete(ddId, $"ID = '{fragmentId}'");
        }

        public JsonDataTable GetRelationItems(string ddName, Guid fragmentId, string relationName,
            FragmentListRequest request)
        {
            if (string.IsNullOrEmpty(ddName)) throw new ArgumentNullException(nameof(ddName));
            if (string.IsNullOrEmpty(relationName)) throw new ArgumentNullException(nameof(relationName));
            var classInfo = _schemaService.GetClass(ddName);
            if (classInfo == null) throw new ArgumentException("Data Definition with name '" + ddName + "' does not exist.");
            // The relation is looked up by its left attribute name first. The related list then
            // comes from the right class, filtered on the right attribute.
            var relation = classInfo.Relations.FirstOrDefault(r => r.AttributeNameLeft == relationName);
            string className = relation?.AttributeNameRight;
            string listClassName = relation?.ClassRight.InternalName;
            if (relation == null)
            {
                // The fallback accepts the relation seen from its right side, but only when the
                // right class is this definition. The lookup then swaps to the left attribute and
                // the left class.
                relation = classInfo.Relations.FirstOrDefault(r => r.AttributeNameRight == relationName && r.ClassRight.InternalName == classInfo.InternalName);
                className = relation?.AttributeNameLeft;
                listClassName = relation?.ClassLeft.InternalName;
                if(relation == null)
                    throw new ArgumentException("Relation '" + relationName + "' doesn't belong to Data Definition '" + ddName + "'.");
            }

            // Restricts the related class to rows whose relation attribute points at this
            // fragment, for example "Owner.ID = '…'".
            var filter = $"{className}.ID = '{fragmentId}'";

            if (request == null)
            {
                request = new FragmentListRequest { Where = filter };
            }
            else
            {
                // Changes Where on the caller's request object. An existing condition is kept in
                // parentheses after the relation filter, for example "Owner.ID = '…' AND (Status =
                // 1)".
                request.Where = string.IsNullOrEmpty(request.Where)
                    ? filter
                    : filter + " AND (" + request.Where + ")";
            }

            return GetList(listClassName, request);
        }

        public void DeleteRelation(string ddName, Guid fragmentId, string relationName, Guid relationFragmentId)
        {
            if (string.IsNullOrEmpty(ddName)) throw new ArgumentNullException(nameof(ddName));
            if (string.IsNullOrEmpty(relationName)) throw new ArgumentNullException(nameof(relationName));
            var classInfo = _schemaService.GetClass(ddName);
            if (classInfo == null) throw new ArgumentException("Data Definition with name '" + ddName + "' does not exist.");
            // Unlike GetRelationItems, removing a relation only accepts its left attribute name.
            var relation = classInfo.Relations.FirstOrDefault(r => r.AttributeNameLeft == relationName);
            if (relation == null) throw new ArgumentException("Relation '" + relationName + "' doesn't belong to Data Definition '" + ddName + "'.");
      
            if (relation.RelationType == RelationType.NtoM)
            {
                // Deletes the link row that joins both ids. The link table's class id comes from
                // the relation's NxM table name.
                var filter = $"{relation.AttributeNameRight} = '{relationFragmentId}' AND {relation.AttributeNameLeft} = '{fragmentId}'";
                var ddId = _schemaService.GetClassIdFromName(relation.DbNxMTableName);
                _repositoryProvider.Delete(ddId, filter);
            }
            else
            {
                // Non N-to-M relations are undone by writing null into the reference column.
                UpdateNonNmRelation(fragmentId, relationName, relationFragmentId, relation, true);
            }
        }

        public void AddRelation(string ddName, Guid fragmentId, string relationName, Guid relationFragmentId)
        {
            if (string.IsNullOrEmpty(ddName)) throw new ArgumentNullException(nameof(ddName));
            if (string.IsNullOrEmpty(relationName)) throw new ArgumentNullException(nameof(relationName));
            var classInfo = _schemaService.GetClass(ddName);
            if (classInfo == null) throw new ArgumentException("Data Definition with name '" + ddName + "' does not exist.");
            var relation = classInfo.Relations.FirstOrDefault(r => r.AttributeNameLeft == relationName);
            if (relation == null) throw new ArgumentException("Relation '" + relationName + "' doesn't belong to Data Definition '" + ddName + "'.");

            if (relation.RelationType == RelationType.NtoM)
            {
                var ddId = _schemaService.GetClassIdFromName(relation.DbNxMTableName);

                // An N-to-M link is a new row in the link table with its own fresh ID. It holds
                // the related fragment in the right column and this fragment in the left column.
                var fragment = _repositoryProvider.GetNewFragment(ddId, Guid.NewGuid());
                var fragmentNewRow = _repositoryProvider.GetDataRowFromDbFragment(fragment);
                fragmentNewRow[relation.AttributeNameRight] = relationFragmentId;
                fragmentNewRow[relation.AttributeNameLeft] = fragmentId;
                try
                {
                    fragment.Adapter.Update();
                }
                catch (DbException ex)
                {
                    // A database error while inserting the link comes back as an ArgumentException
                    // that carries only the original message.
                    throw new ArgumentException(ex.Message);
                }
            }
            else
            {
                // Non N-to-M relations are set by writing an ID into the reference column on one
                // side.
                UpdateNonNmRelation(fragmentId, relationName, relationFragmentId, relation, false);
            }
        }

        #endregion

        #region Private fields

        /// <summary>
        /// Set once in the constructor and used by every method.
        /// </summary>
        private ISchemaService _schemaService;
        private IGenericFragmentRepository _repositoryProvider;

        #endregion

        #region Private methods

        // The schema check reports query attribute types; the JSON columns carry the description column types.
        private static ColumnType ToColumnType(QueryAttributeType type)
        {
            switch (type)
            {
                case QueryAttributeType.String: return ColumnType.String;
                case QueryAttributeType.Text: return ColumnType.Text;
                case QueryAttributeType.Integer: return ColumnType.Int;
                case QueryAttributeType.LongInteger: return ColumnType.Number;
                case QueryAttributeType.Decimal: return ColumnType.Decimal;
                case QueryAttributeType.Double: return ColumnType.Double;
                case QueryAttributeType.Boolean: return ColumnType.Boolean;
                case QueryAttributeType.DateTime:
                case QueryAttributeType.Date: return ColumnType.Date;
                case QueryAttributeType.ID: return ColumnType.ObjectId;
                case QueryAttributeType.DataDefinitionAttribute: return ColumnType.Table;
                case QueryAttributeType.RelationAttribute: return ColumnType.Reference;
                default: return ColumnType.Undefined;
            }
        }

        /// <summary>
        /// Returns null when there is no validation result. A column counts as localized only if
        /// its mapped type is Text, LongText or Table and its name is in the localized set. The
        /// name match is case-sensitive.
        /// </summary>
        private JsonDataColumn[] GetColumnsInfo(SchemaValidationResult schema, System.Collections.Generic.IEnumerable<string> localizedColumns = null)
        {
            var localized = localizedColumns != null ? new System.Collections.Generic.HashSet<string>(localizedColumns) : new System.Collections.Generic.HashSet<string>();

            return schema?.Columns.Select(c => new JsonDataColumn(c.ColumnName, ToColumnType(c.DataType), (ToColumnType(c.DataType) == Valnonex.Services.Description.Contracts.ColumnType.Text || ToColumnType(c.DataType) ==  Valnonex.Services.Description.Contracts.ColumnType.LongText || ToColumnType(c.DataType) == Valnonex.Services.Description.Contracts.ColumnType.Table) && localized.Contains(c.ColumnName))).ToArray();
        }

        private void UpdateNonNmRelation(Guid fragmentId, string relationName, Guid relationFragmentId, RelationSchema relation, bool setNull)
        {
            // The value is passed as an expression with the alias fragId. It is either null or the
            // quoted related id.
            string setValue = setNull ? "null as fragId" : $"'{relationFragmentId}' as fragId" ;
            string filter = $"ID='{fragmentId}'";
            Guid classId;
            string columnName;
            // When the left attribute is many-to-one, the reference column lives on the right
            // class. Otherwise it lives on the left class.
            if (relation.AttributeDataTypeLeft == DataType.ManyToOne)
            {
                classId = relation.ClassRight.Id;
                columnName = relation.AttributeNameRight;
                // Both callers in this class find the relation by its left attribute name, so this
                // branch always applies to them. The row changed is then the related fragment, and
                // it receives this fragment's id. For example, with ids A (fragment) and B
                // (related), row B gets A in the right-hand column.
                if (relation.AttributeNameLeft == relationName)
                {
                    setValue = setNull ? "null as fragId" : $"'{fragmentId}' as fragId";
                    filter = $"ID='{relationFragmentId}'";
                }
            }
            else
            {
                classId = relation.ClassLeft.Id;
                columnName = relation.AttributeNameLeft;
                // Here the target switches to the related fragment's row, and that row receives
                // this fragment's id.
                if (relation.AttributeNameRight == relationName)
                {
                    setValue = $"'{fragmentId}' as fragId";
                    filter = $"ID='{relationFragmentId}'";
                }
            }

            try
            {
                // A single column in the rows matched by the filter is set to the value
                // expression.
                _repositoryProvider.Update(classId, columnName, setValue, filter);
            }
            catch (DbException ex)
            {
                // As in AddRelation, a database error comes back as an ArgumentException with the
                // same message.
                throw new ArgumentException(ex.Message);
            }
        }

        #endregion
    }
}
