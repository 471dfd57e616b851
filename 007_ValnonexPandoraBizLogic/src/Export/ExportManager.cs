/*
 * Turns selected objects, fragments and query results into export payloads: XML datasets
 * serialized from a DataSet, XML delete requests or SQL delete scripts, and XLSX or CSV
 * spreadsheets. Export picks the payload by format. PrepareExportToken stores its result under a
 * new key in a static cache shared by all instances, and the token carries that key so the
 * token-taking Export overload can return the result later. Dataset exports run through
 * LoadObject, LoadType or LoadClass and the export repository. RemoveData, SetSystemAttribute and
 * SetPartnerCustomizationAttribute then post-process the tables, so CustomizationProjectContext
 * must be set beforehand. DetectConflicts scans an exported DataSet for GUID references that point
 * outside it.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Security.Authentication;
using System.Security.Claims;
using System.Text;
using Valnonex.Auth.Contracts.ApiToken;
using Valnonex.Common;
using Valnonex.Common.Collections;
using Valnonex.Contracts.Common.Security;
using Valnonex.Pandora.BizLogic.ConfigurationProject.DataChanges.Exporter;
using Valnonex.Pandora.Contracts;
using Valnonex.Pandora.Contracts.DataQuery;
using Valnonex.Pandora.Contracts.DataQuery.Filter;
using Valnonex.Pandora.Contracts.Export;
using Valnonex.Pandora.Contracts.CustomFilterExpression;
using Valnonex.Pandora.Contracts.ConfigurationProject;
using Valnonex.Pandora.Contracts.ExportEntity;
using Valnonex.Pandora.Persistence.Contracts;
using Valnonex.Pandora.Persistence.Contracts.ConfigurationProject;
using Valnonex.Persistence.Contracts;
using Valnonex.Resources;
using Valnonex.Services.Description.Contracts;
using talnerex.SPS.DataLayer.Schema.Internal;
using talnerex.SPS.Utility.Export;

using Valnonex.Pandora.Contracts.Entity;
namespace Valnonex.Pandora.BizLogic.Export
{
    public class ExportManager : IExportManager
    {
        private readonly IConfigurationProvider _configurationProvider;
        private readonly ISchemaService _schemaService;
        private readonly IExportRepository _exportRepository;
        private readonly IDataQueryService _dataQueryService;
        private readonly IContentWidgetListService _contentWidgetListService;
        private readonly IAudienceManager _audienceManager;
        private readonly IExportConflictsRepository _exportConflictsRepository;
        private readonly IConfigurationProjectRepository _configurationProjectRepository;
        private readonly IApiTokenService _apiTokenService;
        private readonly ITokenAuthenticationValidator _tokenAuthenticationValidator;
        private readonly IContentWidgetCommonService _contentWidgetCommonService;
        private readonly IPandoraUserProfile _userProfile;
        private readonly ICustomFilterExpressionService _customFilterExpressionService;

        /// <summary>
        /// Delete-request item template: {0} is the object id and {1} the schema type id;
        /// MakeDelete uses it when an object has no skip condition.
        /// </summary>
        private const string DeleteItem = "\t\t<DeleteObjectRequestItem>\r\n\t\t\t<ObjectId>{0}</ObjectId>\r\n\t\t\t<TypeId>{1}</TypeId>\r\n\t\t</DeleteObjectRequestItem>";

        /// <summary>
        /// Same item with a SkipCondition element. The placeholders appear in the text as {0}, {2},
        /// {1}, so the third format argument lands between ObjectId and TypeId.
        /// </summary>
        private const string DeleteItemWithCondition = "\t\t<DeleteObjectRequestItem>\r\n\t\t\t<ObjectId>{0}</ObjectId>\r\n\t\t\t<SkipCondition>{2}</SkipCondition>\r\n\t\t\t<TypeId>{1}</TypeId>\r\n\t\t</DeleteObjectRequestItem>";

        /// <summary>
        /// Envelope of the delete request; {0} receives all items joined by CRLF.
        /// </summary>
        private const string DeleteTpl = "<?xml version=\"1.0\" encoding=\"utf-8\"?>\r\n<DeleteObjectRequest xmlns:i=\"http://www.w3.org/2001/XMLSchema-instance\">\r\n\t<Items>\r\n{0}\r\n\t</Items>\r\n</DeleteObjectRequest>";

        /// <summary>
        /// One SQL statement per row: {0} is the bracket-escaped table name and {1} the row id.
        /// </summary>
        private const string DeleteFragmentsItem = "DELETE FROM [{0}] WHERE ID = '{1}';";

        /// <summary>
        /// Deletes many-to-many link rows: {0} is the link table and {1} the class table joined on
        /// its ID. {2} is the link column pointing at that class row, {3} the link column holding
        /// the related id, {4} the owning object id matched against Expression-ObjectID, and {5}
        /// the related id.
        /// </summary>
        private const string DeleteRelationsItem = "DELETE nm FROM [{0}] nm \r\n INNER JOIN [{1}] c ON c.ID = nm.[{2}] AND c.[Expression-ObjectID] ='{4}' WHERE nm.[{3}]  ='{5}';";

        /// <summary>
        /// Columns starting with this prefix, in any case, are treated as package-owned GUIDs
        /// during conflict detection.
        /// </summary>
        private const string UsedInTypePrefix = "UsedInType";

        private const string IdString = "ID";

        private const string TypeIdString = "TypeID";

        private const string TypeString = "Type";

        /// <summary>
        /// Static, so entries stored by PrepareExportToken through one instance can be read by
        /// Export(string) through another.
        /// </summary>
        private static ICollectionCache<Guid, ExportResult> _exportCache;
        /// <summary>
        /// Passed to EnsureHasAudience before every export-all request, so only export-all is gated
        /// by this audience check.
        /// </summary>
        private readonly Guid _exportAllId = Guid.Parse("7b896232-b696-c615-f659-08d6a7065414");

        /// <summary>
        /// Read from configuration on every access; a missing or unparsable value falls back to
        /// 30000. ExportXls compares its computed complexity against this limit.
        /// </summary>
        private int MaxXlsxComplexity => Valnonex.Common.ConvertHelper.ParseInt(_configurationProvider["talnerex.SPS.BizLayer.Export-MaxXlsxComplexity"], 30000);
        /// <summary>
        /// Defaults to 100000. Export-all requests ask for a page one row smaller, which is 99999
        /// by default.
        /// </summary>
        private int MaxRowSize => Valnonex.Common.ConvertHelper.ParseInt(_configurationProvider["talnerex.SPS.BizLayer.Export-MaxRowSize"], 100000);

        /// <summary>
        /// Server offset in minutes, computed as UTC minus local time: a server at UTC+2 gives -120
        /// and one at UTC-5 gives 300. The int cast truncates any fractional minutes.
        /// </summary>
        private static int LocalTimeOffset => (int)(DateTime.UtcNow - DateTime.Now).TotalMinutes;

        /// <summary>
        /// When true, RemoveData also strips owner and publishing-user columns plus the caller's
        /// extra columns, and SetPartnerCustomizationAttribute sets partner flags. Set it before
        /// calling the dataset exports.
        /// </summary>
        public bool CustomizationProjectContext { get; set; }

        /// <summary>
        /// ID and any UsedInType* column hold GUIDs that belong to the exported package itself.
        /// GetProjectRelatedGuids collects them, and the comparisons ignore case.
        /// </summary>
        private static bool ShouldExcludeFromConflictDetection(DataColumn column) => column.ColumnName.Equals(IdString, StringComparison.OrdinalIgnoreCase) || column.ColumnName.StartsWith(UsedInTypePrefix, StringComparison.OrdinalIgnoreCase);

        /// <summary>
        /// Columns skipped when looking for external references: the package-owned ones above plus
        /// TypeID and Type.
        /// </summary>
        private static bool ShouldIgnoreOnConflictDetection(DataColumn column) => column.ColumnName.Equals(TypeIdString, StringComparison.OrdinalIgnoreCase) || column.ColumnName.Equals(TypeString, StringComparison.OrdinalIgnoreCase) || ShouldExcludeFromConflictDetection(column);

        public ExportManager(
            IConfigurationProvider configurationProvider,
            ISchemaService schemaService,
            IExportRepository exportRepository,
            IDataQueryService dataQueryService,
            IContentWidgetCommonService contentWidgetCommonService,
            IContentWidgetListService contentWidgetListService,
            IAudienceManager audienceManager,
            IExportConflictsRepository exportConflictsRepository,
            IConfigurationProjectRepository configurationProjectRepository,
            ICacheProvider cacheProvider,
            IApiTokenService apiTokenService,
            ITokenAuthenticationValidator tokenAuthenticationValidator,
            IPandoraUserProfile user,
            ICustomFilterExpressionService customFilterExpressionService)
        {
            _configurationProvider = configurationProvider;
            _schemaService = schemaService;
            _exportRepository = exportRepository;
            _dataQueryService = dataQueryService;
            _contentWidgetListService = contentWidgetListService;
            _audienceManager = audienceManager;
            _exportConflictsRepository = exportConflictsRepository;
            _configurationProjectRepository = configurationProjectRepository;
            _contentWidgetCommonService = contentWidgetCommonService;
            _apiTokenService = apiTokenService;
            _tokenAuthenticationValidator = tokenAuthenticationValidator;
            _userProfile = user;
            _customFilterExpressionService = customFilterExpressionService;
            // ??= keeps the cache made by the first constructor that created one; every later
            // instance reuses it.
            _exportCache ??= cacheProvider?.Create<Guid, ExportResult>("ObjectsExportCache", 30);
        }

        public ExportResult Export(ExportData exportData, string userAgent)
        {
            // Without export-all, at least one selected object is required; otherwise no file is
            // produced and null is returned.
            if (!exportData.ExportAllRows && (exportData.SelectedObjects == null || exportData.SelectedObjects.Length == 0))
            {
                return null;
            }

            if (exportData.ExportAllRows)
            {
                _audienceManager.EnsureHasAudience(_exportAllId);
            }

            // Formats other than SPS, CSV and XLS produce a delete payload. If the first selected
            // object's type name is a schema type, the XML delete request is built for all
            // objects; otherwise SQL delete statements against fragment tables are built for all
            // objects.
            return exportData.ExportFormatType switch
            {
                (int)ExportFormatType.SPS => ExportXmlResult(exportData.SelectedObjects, exportData.ExportMnRelations),
                (int)ExportFormatType.CSV => ExportXls(exportData, userAgent, ExportFormatType.CSV),
                (int)ExportFormatType.XLS => ExportXls(exportData, userAgent, ExportFormatType.XLS),
                _ => _schemaService.TypeExists(exportData.SelectedObjects[0].TypeName)
                                    ? MakeDelete(exportData.SelectedObjects, "DeleteObjects.del")
                                    : MakeDeleteFragments(exportData.SelectedObjects, "DeleteFragments.post")
            };
        }

        public string PrepareExportToken(ExportData exportData, string userAgent)
        {
            // The export runs now and only its result is cached, so redeeming the token later
            // returns this snapshot.
            var entry = Export(exportData, userAgent);
            var key = Guid.NewGuid();
            // The random key is the only link between the cached result and the token built below.
            _exportCache.AddEntry(key, entry);

            Claim[] claims =
            {
                new("ExportId", key.ToString())
            };
            string token = _apiTokenService.CreateToken(claims, 1);

            return token;
        }

        public ExportResult Export(string exportToken)
        {
            // A null validation result also fails the property pattern, so both unauthenticated
            // and missing results throw AuthenticationException.
            var validationResult = _tokenAuthenticationValidator.ValidateJwtTokenForClaimsIdentity(exportToken, null);

            if (validationResult is not { IsAuthenticated: true })
            {
                throw new AuthenticationException();
            }

            // The claim type is compared with string.Equals, which is ordinal and case-sensitive.
            var claim = validationResult.Claims.FirstOrDefault(x => x.Type.Equals("ExportId"));

            // Null when the claim is missing, when its value is not a GUID, or when the cache no
            // longer holds that key.
            return Guid.TryParse(claim?.Value, out var exportId) ? _exportCache.TryGetEntry(exportId, out var result) ? result : null : null;
        }

        public ExportResult ExportObjectRelations(DataQueryRelationInfo relationInfo, string userAgent)
        {
            // Resolves to a stored filter expression or a widget-path filter, or null when neither
            // applies.
            var filter = GetParameterizedFilter(relationInfo.FilterExpression);

            var data = _dataQueryService.GetDataForRelation(relationInfo, out var queryId, filter);

            // A data query reported for the relation supplies the columns; without one, the single
            // DisplayString fallback column is used.
            var columns = queryId.HasValue ? _dataQueryService.Get(queryId.Value, userAgent, null)?.Columns : GetDefaultColumns();
            // An empty column string keeps every named Regular column; a comma list keeps only
            // those names, compared case-insensitively.
            columns = string.IsNullOrEmpty(relationInfo.columns) ? FilterAllColumns(columns) : FilterCustomColumns(columns, relationInfo.columns);

            // Always XLSX here, with no complexity check. The new ExportData carries only the
            // client time offset and the column list.
            return ExportXls(data, columns, ExportFormatType.XLS, new ExportData { ClientTimeOffset = relationInfo.ClientTimeOffset, Columns = relationInfo.columns });
        }

        public ExportResult ExportObjectFragments(ExportFragmentsRequest request, string userAgent)
        {
            // The widget filter template is used only when both the widget id and the source id
            // are set. OrderBy is a comma list of 'column [desc]' entries: 'Name desc,Created'
            // becomes Name descending and Created ascending. Only an exact lowercase 'desc' after
            // a single space gives descending, so 'Name DESC' or 'Name  desc' sort ascending.
            // Blank entries are dropped.
            var dataQueryRequestInfo = new DataQueryRequestInfo
            {
                DataQueryId = request.DataQueryId,
                FilterExpression = request.WidgetId != Guid.Empty && request.SourceId != Guid.Empty
                    ? _contentWidgetCommonService.GetFilterTemplateDetails(request.WidgetId, request.SourceId).FilterExpression
                    : null,
                CustomFilters = request.ActiveFilter,
                Search = request.Keyword,
                OrderBy = request.OrderBy?.Split(',')
                    .Where(o => !string.IsNullOrWhiteSpace(o))
                    .Select(o =>
                    {
                        string[] parts = o.Split(' ');

                        return new Order { Column = parts[0], Type = parts.Length == 2 && parts[1] == "desc" ? OrderType.Descending : OrderType.Ascending };
                    })
                    .ToArray()
            };

            // Rows are fetched for the object named in the request; columns are then read from the
            // same DataQueryId.
            var data = _dataQueryService.GetData(dataQueryRequestInfo, request.ObjectId, false);

            var columns = _dataQueryService.Get(request.DataQueryId, userAgent, null)?.Columns;
            columns = string.IsNullOrEmpty(request.Columns) ? FilterAllColumns(columns) : FilterCustomColumns(columns, request.Columns);

            return ExportXls(data, columns, ExportFormatType.XLS, new() { ClientTimeOffset = request.ClientTimeOffset, Columns = request.Columns });
        }

        /// <summary>
        /// Builds the XML delete request. Each object's TypeName is looked up in the schema to get
        /// its type id.
        /// </summary>
        public byte[] MakeDelete(EntityObject[] selectedObjects)
        {
            // Each item's SkipCondition is XML-escaped before it is inserted into the XML.
            // The type id comes from the schema by TypeName.
            var deleteItems = selectedObjects.Select(s => string.IsNullOrEmpty(s.SkipCondition)
                                                            ? string.Format(DeleteItem, s.ObjectId, _schemaService.GetTypeByName(s.TypeName).Id)
                                                            : string.Format(DeleteItemWithCondition, s.ObjectId, _schemaService.GetTypeByName(s.TypeName).Id, System.Security.SecurityElement.Escape(s.SkipCondition)));
            // Items are joined with CRLF inside the Items element; an empty selection gives an
            // envelope with an empty Items element.
            var export = string.Format(DeleteTpl, string.Join("\r\n", deleteItems));

            // Encoding.UTF8.GetBytes writes no byte-order mark, and the encoding matches the utf-8
            // declared in the header.
            return Encoding.UTF8.GetBytes(export);
        }

        /// <summary>
        /// Fallback when a relation has no data query: one Regular string column named
        /// DisplayString with a localized title. It passes FilterAllColumns because it is named and
        /// Regular.
        /// </summary>
        private static DataQueryColumn[] GetDefaultColumns() => new[]
        {
            new DataQueryColumn
            {
                ValueType = ColumnType.ccString,
                DisplayType = DataQueryColumnDisplayType.Regular,
                Width = "200",
                Name = "DisplayString",
                Expression = "DisplayString",
                Title = GRM.GetString(typeof(ExportManager), "DisplayString")
            }
        };

        /// <summary>
        /// Wraps the XML delete bytes as a text/xml download with the given file name.
        /// </summary>
        private ExportResult MakeDelete(EntityObject[] selectedObjects, string fileName) => new()
        {
            ContentType = "text/xml",
            FileName = fileName,
            Content = MakeDelete(selectedObjects)
        };

        /// <summary>
        /// Emits one DELETE per object by its id, using the type name as the table name.
        /// </summary>
        public byte[] MakeDeleteFragments(EntityObject[] selectedObjects)
        {
            // Example: TypeName 'My]Table' with id g becomes DELETE FROM [My]]Table] WHERE ID =
            // 'g'. Statements are separated by CRLF, and an empty array gives zero bytes.
            var export = string.Join("\r\n", selectedObjects.Select(s => string.Format(DeleteFragmentsItem, EscapeBracketIdentifier(s.TypeName), s.ObjectId)));

            return Encoding.UTF8.GetBytes(export);
        }

        /// <summary>
        /// Builds SQL that deletes the chosen fragment rows and the many-to-many links named in
        /// includeRelations.
        /// </summary>
        public byte[] MakeDeleteFragments(EntityObject entityObject, EntityFragment[] selectedFragments, Dictionary<string, Guid[]> includeRelations)
        {
            string export = string.Empty;

            if (selectedFragments.Any())
            {
                // Fragment statements come first and have no leading line break.
                export += string.Join("\r\n", selectedFragments.Select(s => string.Format(DeleteFragmentsItem, EscapeBracketIdentifier(s.EntityType), s.Id)));
            }

            // Each key has the form 'ClassTable.Attribute'. For each related id, every class table
            // of the entity's structure is scanned for a many-to-many reference column whose
            // 'Table.Key' equals the key, ignoring case, and one link delete is emitted per match.
            if (includeRelations.Any())
            {
                foreach (var relation in includeRelations)
                {
                    foreach (var guid in relation.Value)
                    {
                        var tables = _schemaService.GetEntityStructure(entityObject.TypeName).Tables;

                        foreach (var table in tables)
                        {
                            var tableInfo = _schemaService.GetClassStucture(table.Name);

                            foreach (var attribute in tableInfo.Columns)
                            {
                                if (attribute is ReferenceColumn migAttribute && migAttribute.IsManyToMany &&
                                    relation.Key.Equals($"{tableInfo.Name}.{attribute.Key}", StringComparison.InvariantCultureIgnoreCase))
                                {
                                    // Each relation statement gets a leading CRLF, so the script
                                    // starts with a line break when no fragments were given.
                                    // Example: key 'A.B' with two ids and one matching column adds
                                    // two statements.
                                    export += $"\r\n{string.Format(DeleteRelationsItem, migAttribute.MmTableName, tableInfo.Name, migAttribute.Key, migAttribute.ReferenceAttributeName, entityObject.ObjectId, guid)}";
                                }
                            }
                        }
                    }
                }
            }

            // Empty selections and keys without a matching column both leave the string empty,
            // which gives null rather than an empty array.
            return export == string.Empty ? null : Encoding.UTF8.GetBytes(export);
        }

        /// <summary>
        /// Doubles closing brackets so the name stays inside its [ ] delimiters: 'a]b' becomes
        /// 'a]]b'. Null stays null.
        /// </summary>
        private static string EscapeBracketIdentifier(string name) => name?.Replace("]", "]]");

        /// <summary>
        /// Wraps the SQL script as a text/plain download.
        /// </summary>
        private ExportResult MakeDeleteFragments(EntityObject[] selectedObjects, string fileName) => new()
        {
            ContentType = "text/plain",
            FileName = fileName,
            Content = MakeDeleteFragments(selectedObjects)
        };

        /// <summary>
        /// These convenience overloads pass on ExportOptions.None, no column removal and no
        /// relation restriction.
        /// </summary>
        public byte[] ExportXml(EntityFragment[] fragments) => ExportXml(fragments, ExportOptions.None);
        public byte[] ExportXml(EntityObject[] selected, ExportOptions options, bool loadTemplate) => ExportXml(selected, options, loadTemplate, null);
        public byte[] ExportXml(EntityObject[] selected, ExportOptions options, bool loadTemplate, string[] removeDataColumns) => ExportXml(selected, options, loadTemplate, removeDataColumns, null);

        public byte[] ExportXml(EntityFragment[] fragments, ExportOptions options)
        {
            // Null when ExportToDataSet found nothing to export; otherwise the DataSet serialized
            // by ToSortedBytesArray.
            var ds = ExportToDataSet(fragments, options);

            return ds?.ToSortedBytesArray();
        }

        /// <summary>
        /// removeDataColumns takes effect only in a customization project context; see RemoveData.
        /// </summary>
        public byte[] ExportXml(EntityFragment[] fragments, ExportOptions options, string[] removeDataColumns)
        {
            var ds = ExportToDataSet(fragments, options, removeDataColumns);

            return ds?.ToSortedBytesArray();
        }

        public byte[] ExportXml(EntityObject[] selected, ExportOptions options, bool loadTemplate, string[] removeDataColumns, Dictionary<string, Guid[]> includeRelations)
        {
            var ds = ExportToDataSet(selected, options, loadTemplate, removeDataColumns, includeRelations);
            return ds?.ToSortedBytesArray();
        }

        public byte[] ExportXml(EntityObject[] selected, ExportOptions options, bool loadTemplate, string[] removeDataColumns, Dictionary<string, Guid[]> includeRelations, Guid projectId)
        {
            // After the dataset is built, references that the project marked ApplyHide are
            // cleared, then empty values of the listed custom properties are marked. Both steps
            // accept a null dataset, so null still comes back when nothing was exported. Because
            // marking runs second, a reference cleared to DBNull in a listed property column also
            // receives the marker.
            var ds = ExportToDataSet(selected, options, loadTemplate, removeDataColumns, includeRelations, projectId);
            ResolveExternalReferences(ds, projectId);
            PreserveEmptyCustomPropertyEntries(selected, ds);
            return ds?.ToSortedBytesArray();
        }

        /// <summary>
        /// Exports single fragments and relation links of one object. includeRelations is rewritten
        /// in place: afterwards each key maps to the ids for which no link row was found, or to an
        /// empty array when the key had no ids.
        /// </summary>
        public byte[] ExportXml(EntityObject entityObject, EntityFragment[] selected, ExportOptions options, Dictionary<string, Guid[]> includeRelations)
        {
            var (ds, selectedFragments) = ExportToDataSet(entityObject, selected, options, includeRelations);

            includeRelations.Clear();
            foreach (var selectedFragment in selectedFragments)
            {
                includeRelations[selectedFragment.Key] = selectedFragment.Value;
            }

            return ds?.ToSortedBytesArray();
        }

        /// <summary>
        /// Loads the '&lt;class&gt;-CI' rows whose Owner is one of the ID values already loaded for
        /// the class; class 'PDRAudienceClass' reads 'PDRAudienceClass-CI'. It reads
        /// ds.Tables[className], so it is called only after that class's rows have been loaded.
        /// </summary>
        private void LoadClassLocalization(DataSet ds, string className)
        {
            if (ds == null || string.IsNullOrWhiteSpace(className))
            {
                return;
            }

            var classTableCI = className + "-CI";

            // Classes without a '-CI' companion are skipped without error.
            if (!_schemaService.ClassExists(classTableCI))
            {
                return;
            }

            var ownerIds = ds.Tables[className].Select().Select(r => r[IdString].ToString()).ToArray();

            // No loaded owner ids means no query is run.
            if (ownerIds.Any())
            {
                _exportRepository.LoadRows(ds, classTableCI,
                    AsqlHelper.BuildInCondition("Owner", ownerIds), null, false);
            }
        }

        public DataSet ExportToDataSet(EntityFragment[] fragments, ExportOptions exportOptions) => ExportToDataSet(fragments, exportOptions, null);

        /// <summary>
        /// Emptiness is decided by serialized size rather than by row counts. The empty DataSet's
        /// byte length is measured first, and the dataset is returned only if it grew after loading
        /// and post-processing.
        /// </summary>
        private (DataSet dataSet, Dictionary<string, Guid[]> selectedFragments) ExportToDataSet(EntityObject entityObject, EntityFragment[] fragments, ExportOptions options, Dictionary<string, Guid[]> includeRelations)
        {
            var dataSet = new DataSet();

            int dsSize = dataSet.ToSortedBytesArray().Length;

            var dsFill = false;

            foreach (var f in fragments)
            {
                _exportRepository.LoadRows(dataSet, f.EntityType, IdString, new[] { f.Id });

                if (options == ExportOptions.XmlWithLocalization)
                {
                    LoadClassLocalization(dataSet, f.EntityType);
                }

                dsFill = dsFill || (dataSet.Tables.Contains(f.EntityType) && dataSet.Tables[f.EntityType].Rows.Count > 0);
            }

            // Starts as a copy so values can be replaced while the original dictionary is being
            // iterated.
            var selectedFragments = new Dictionary<string, Guid[]>(includeRelations);

            foreach (var relation in includeRelations)
            {
                var selectedIds = new List<Guid>();

                // Each explicit id is tried against every structure table until LoadNmRow reports
                // a link. Ids with no link anywhere are collected and become the key's new value.
                // Example: ids {a, b} where only a has a link row leaves [b].
                if (relation.Value?.Any() == true)
                {
                    foreach (var id in relation.Value.ToList())
                    {
                        var con = false;
                        foreach (var table in _schemaService.GetEntityStructure(entityObject.TypeName).Tables)
                        {
                            con = _exportRepository.LoadNmRow(dataSet, entityObject.ObjectId, id, table.Name, relation.Key);

                            if (con)
                            {
                                break;
                            }
                        }

                        if (!con)
                        {
                            selectedIds.Add(id);
                        }
                    }

                    selectedFragments[relation.Key] = selectedIds.ToArray();
                }
                else
                {
                    // A key with no ids loads all of its link rows from every structure table and
                    // records an empty array.
                    foreach (var table in _schemaService.GetEntityStructure(entityObject.TypeName).Tables)
                    {
                        _exportRepository.LoadNmRows(dataSet, entityObject.ObjectId, table, new[] { relation.Key });
                    }

                    selectedFragments[relation.Key] = Array.Empty<Guid>();
                }
            }

            // Column removal and system flags run before the size check, with no extra columns
            // from the caller.
            RemoveData(dataSet.Tables);
            SetSystemAttribute(dataSet.Tables);

            return (dataSet.ToSortedBytesArray().Length > dsSize ? dataSet : null, selectedFragments);
        }

        /// <summary>
        /// Exports fragments by their ID values. Link rows are loaded after column removal and
        /// system flagging, so neither step touches link tables added later.
        /// </summary>
        private DataSet ExportToDataSet(EntityFragment[] fragments, ExportOptions exportOptions, string[] removeDataColumns)
        {
            var ds = new DataSet();

            bool dsFill = false;

            foreach (var f in fragments)
            {
                _exportRepository.LoadRows(ds, f.EntityType, IdString, new[] { f.Id });

                if (exportOptions == ExportOptions.XmlWithLocalization)
                {
                    LoadClassLocalization(ds, f.EntityType);
                }

                // dsFill becomes true once any fragment's table holds rows, and then stays true.
                dsFill = dsFill || (ds.Tables.Contains(f.EntityType) && ds.Tables[f.EntityType].Rows.Count > 0);
            }

            RemoveData(ds.Tables, removeDataColumns);
            SetSystemAttribute(ds.Tables);

            // Link rows are loaded for every fragment. The class schema is checked only while
            // nothing has been found yet, to see whether a many-to-many table of that class now
            // holds rows.
            foreach (var f in fragments)
            {
                _exportRepository.LoadNmRows(ds, f.Id, f.EntityType, null);

                if (dsFill)
                {
                    continue;
                }

                var classInfo = _schemaService.GetClassStucture(f.EntityType);

                // && binds tighter than ||, so the fold is true if any MmTableName table exists in
                // the dataset with at least one row.
                dsFill = classInfo.Columns.Select(a => a as ReferenceColumn).Where(a => a != null).Aggregate(false, (current, attribute) => current || ds.Tables.Contains(attribute.MmTableName) && ds.Tables[attribute.MmTableName].Rows.Count > 0);
            }

            // Null when neither fragment rows nor link rows were loaded.
            if (!dsFill)
            {
                return null;
            }

            SetPartnerCustomizationAttribute(ds.Tables);

            return ds;
        }

        public DataSet ExportToDataSet(EntityObject[] selected, ExportOptions options, bool loadTemplate, string[] removeDataColumns, Dictionary<string, Guid[]> includeRelations) => ExportToDataSet(selected, options, loadTemplate, removeDataColumns, includeRelations, Guid.Empty);

        /// <summary>
        /// Loads each selected object, then removes columns and sets flags. With
        /// XmlWithoutMetaAttributes, only the SchemaRelation tables remain.
        /// </summary>
        public DataSet ExportToDataSet(EntityObject[] selected, ExportOptions options, bool loadTemplate, string[] removeDataColumns, Dictionary<string, Guid[]> includeRelations, Guid projectId)
        {
            DataSet ds = new();
            bool dsFill = false;

            foreach (EntityObject item in selected)
            {
                bool loadObject = LoadObject(ds, item, options, loadTemplate, includeRelations);
                // The non-short-circuit |= still loads every remaining item after the first
                // success; the flag only records whether any item was found.
                dsFill |= loadObject;
            }

            if (!dsFill)
            {
                return null;
            }

            RemoveData(ds.Tables, removeDataColumns);

            SetSystemAttribute(ds.Tables);

            if (options == ExportOptions.XmlWithoutMetaAttributes)
            {
                // Keeps only tables whose names start with 'SchemaRelation-', compared
                // case-sensitively.
                List<string> tablesToRemove = ds.Tables.Cast<DataTable>().Select(t => t.TableName).Where(t => !t.StartsWith("SchemaRelation-")).ToList();

                tablesToRemove.ForEach(t => ds.Tables.Remove(t));

                // Names are copied first because the loop removes and re-adds tables. Each table
                // is taken out, then dropped if empty or replaced by a distinct-rows copy from
                // DefaultView.ToTable(true) under the same name; removing it first frees that name
                // for the copy.
                var tables = ds.Tables.Cast<DataTable>().Select(t => t.TableName).ToArray();

                foreach (var table in tables.Select(tableName => ds.Tables[tableName]))
                {
                    ds.Tables.Remove(table);

                    if (table.Rows.Count == 0)
                    {
                        continue;
                    }

                    ds.Tables.Add(table.DefaultView.ToTable(true));
                }
            }

            // Also null when the filter above left no tables.
            if (ds.Tables.Count == 0)
            {
                return null;
            }

            SetPartnerCustomizationAttribute(ds.Tables);
            return ds;
        }

        /// <summary>
        /// Clears reference values in the DataSet that match the project's conflict actions
        /// marked as ApplyHide, so the objects themselves still remain exportable.
        /// </summary>
        private void ResolveExternalReferences(DataSet dataSet, Guid projectId)
        {
            // Guid.Empty means no project, so no conflict actions are looked up.
            if (dataSet == null
                || dataSet.Tables.Count == 0
                || projectId == Guid.Empty)
            {
                return;
            }

            // Only ApplyHide actions matter; other operations leave values untouched.
            var conflictApplyHideActions = _configurationProjectRepository
                .GetConflictActions(projectId)
                .Where(action => action.Operation == ConflictExportOperation.ApplyHide)
                .ToArray();

            foreach (DataTable dataTable in dataSet.Tables)
            {
                var tableName = dataTable.TableName;

                // Actions match a table by ExportedObjectSchemaName, ignoring case.
                var matchingReferences = conflictApplyHideActions
                    .Where(action => string.Equals(action.ExportedObjectSchemaName, tableName, StringComparison.OrdinalIgnoreCase));

                foreach (var reference in matchingReferences)
                {
                    foreach (DataRow row in dataTable.Rows)
                    {
                        // A row is left as it is when its ID is not a GUID, when the table lacks
                        // the action's attribute, or when that cell is not a GUID.
                        if (!Guid.TryParse(row[IdString].ToString(), out var exportedObjectId))
                        {
                            continue;
                        }

                        if (!dataTable.Columns.Contains(reference.ConflictingAttribute)
                            || !Guid.TryParse(row[reference.ConflictingAttribute].ToString(), out var conflictingId))
                        {
                            continue;
                        }

                        // The candidate copies the action and overrides the exported id,
                        // referenced id and schema name with this row's values; IsReferenceEqual
                        // then decides whether the action covers this row.
                        var candidateConflict = new ExternalReference(reference)
                        {
                            ExportedObjectId = exportedObjectId,
                            ExternalReferenceId = conflictingId,
                            ExportedObjectSchemaName = tableName
                        };

                        if (reference.IsReferenceEqual(candidateConflict))
                        {
                            // Only this cell is cleared, so the row itself stays in the export.
                            row[reference.ConflictingAttribute] = DBNull.Value;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Marks null or empty values of the selected property entries with the
        /// __KEEP_EMPTY_STRING__ marker so they are kept as empty values.
        /// </summary>
        private static void PreserveEmptyCustomPropertyEntries(EntityObject[] entities, DataSet ds)
        {
            if (ds?.Tables == null || entities == null)
                return;

            // Properties holds (table, attribute) pairs; entities that are not property objects or
            // have no pairs are skipped.
            foreach (EntityObject entity in entities)
            {
                if (entity is not EntityPropertyObject propObj
                    || propObj.Properties == null
                    || propObj.Properties.Length <= 0)
                    continue;

                foreach ((string tableName, string attrName) in propObj.Properties)
                {
                    if (!ds.Tables.Contains(tableName))
                        continue;

                    DataTable dataTable = ds.Tables[tableName];
                    if (!dataTable.Columns.Contains(attrName))
                        continue;

                    DataColumn column = dataTable.Columns[attrName];
                    // Every row of the table is scanned, not only the entity's own row, so any
                    // DBNull or empty string in that column gets the marker.
                    foreach (DataRow row in dataTable.Rows)
                    {
                        object val = row[column];
                        if (val == DBNull.Value || (val is string sv && string.IsNullOrEmpty(sv)))
                            row[column] = "__KEEP_EMPTY_STRING__";
                    }
                }
            }
        }

        /// <summary>
        /// GUIDs owned by the package are gathered from all tables first. Every other GUID column
        /// that points elsewhere then becomes a conflict, labelled with the change's display name
        /// and build number (0 when unset).
        /// </summary>
        public IEnumerable<ExternalReference> DetectConflicts(DataSet ds, Guid projectObjectId, IConfigurationProjectChange change)
        {
            if (ds == null
                || ds.Tables.Count == 0
                || change == null)
            {
                return Array.Empty<ExternalReference>();
            }

            var tables = ds.Tables.Cast<DataTable>().ToList();
            var changeName = _schemaService.GetConfigurationItemByName(change.SchemaName).DisplayName;
            var changeOrder = change.SchemaScriptBuild ?? 0;

            // Built across all tables, so a reference from one table to an object in another table
            // of the same package is not reported.
            var projectRelatedObjects = new HashSet<Guid>(
                tables.SelectMany(GetProjectRelatedGuids));

            var conflicts = new ConflictSet();

            foreach (var table in tables)
            {
                conflicts.AddRange(GetExternalReferences(table, projectRelatedObjects)
                                        .Select(c => new ExternalReference(c)
                                        {
                                            ChangeName = changeName,
                                            ChangeOrder = changeOrder
                                        }));
            }

            // Repository filtering removes conflicts first, then stored user actions are merged
            // into what remains, and the result is ordered by ChangeOrder.
            RemoveReferenceSchemaConflicts(conflicts);
            ApplyUserConflictActions(projectObjectId, conflicts);

            return conflicts.Objects.OrderBy(c => c.ChangeOrder);
        }

        /// <summary>
        /// A stored filter id takes priority over a widget path. A path counts only when it is
        /// non-null and its WidgetId is set; for a null Path the first test is true and the null
        /// check excludes it. Null in every other case, including a null expression.
        /// </summary>
        public string GetParameterizedFilter(DataQueryFilterExpression filterExpression)
        {
            if (filterExpression == null)
                return null;

            if (filterExpression.Id != Guid.Empty)
                return _customFilterExpressionService.GetFilterExpression(filterExpression.Id);

            if (filterExpression.Path?.WidgetId != Guid.Empty && filterExpression.Path != null)
                return _contentWidgetCommonService.GetFilterExpression(filterExpression.Path, true);

            return null;
        }

        /// <summary>
        /// Keeps named Regular columns; a null sequence gives an empty array.
        /// </summary>
        private static DataQueryColumn[] FilterAllColumns(IEnumerable<DataQueryColumn> columns)
        {
            return columns?.Where(c => !string.IsNullOrEmpty(c.Name))
                .Where(c => c.DisplayType == DataQueryColumnDisplayType.Regular)
                .ToArray() ?? Array.Empty<DataQueryColumn>();
        }

        /// <summary>
        /// Both sides are lowercased, so matching ignores case, but spaces are kept: 'Name, Title'
        /// matches Name and not Title. Null columns give an empty array. Callers check that the CSV
        /// is non-empty before calling.
        /// </summary>
        private static DataQueryColumn[] FilterCustomColumns(IEnumerable<DataQueryColumn> allColumns, string customColumnsCsv)
        {
            var customColumns = customColumnsCsv.ToLower().Split(',');
            return allColumns?.Where(c => !string.IsNullOrEmpty(c.Name))
                .Where(c => customColumns.Contains(c.Name.ToLower()))
                .ToArray() ?? Array.Empty<DataQueryColumn>();
        }

        // Identify GUIDs that are defined within the import package itself and must not be flagged as external dependency.
        public IEnumerable<Guid> GetProjectRelatedGuids(DataTable table)
        {
            if (table == null || table.Rows.Count == 0)
            {
                return Array.Empty<Guid>();
            }

            // GUID columns that point INTO the project:
            //  - Id: the object's own primary key
            //  - UsedInType*: object is attached to a schema item
            var guidColumns = table.Columns.Cast<DataColumn>()
                .Where(c => c.DataType == typeof(Guid) && ShouldExcludeFromConflictDetection(c))
                .ToArray();

            // Only Guid-typed columns count and DBNull cells are skipped. The set collapses
            // repeats, so a GUID used as both ID and UsedInType appears once.
            var selfReferencedGuids = new HashSet<Guid>();

            foreach (DataRow row in table.Rows)
            {
                foreach (var column in guidColumns)
                {
                    if (row[column] != DBNull.Value)
                        selfReferencedGuids.Add((Guid)row[column]);
                }
            }

            return selfReferencedGuids;
        }

        /// <summary>
        /// Yields one entry per non-null GUID cell that is not the row's own key, not TypeID, Type
        /// or UsedInType*, and not in excludeSet. An empty excludeSet returns nothing at all.
        /// </summary>
        public IEnumerable<ExternalReference> GetExternalReferences(DataTable table, HashSet<Guid> excludeSet)
        {
            if (table == null || table.Rows.Count == 0 || excludeSet == null || excludeSet.Count == 0)
            {
                return Array.Empty<ExternalReference>();
            }

            // get columns that are GUIDs and are not skipped from comparison
            var guidColumns = table.Columns.Cast<DataColumn>()
                .Where(c => c.DataType == typeof(Guid) && !ShouldIgnoreOnConflictDetection(c))
                .ToArray();

            // The table's own key must be a Guid-typed ID column; without it no references are
            // reported.
            var idColumn = table.Columns.Cast<DataColumn>().FirstOrDefault(c => c.DataType == typeof(Guid) && c.ColumnName.Equals(IdString, StringComparison.OrdinalIgnoreCase));

            if (idColumn == null || guidColumns.Length == 0)
            {
                return Array.Empty<ExternalReference>();
            }

            // The table's schema definition maps each column name to its attribute below.
            var dataDefinition = _schemaService.GetDataDefinitionByName(table.TableName);

            var referencedObjects = new List<ExternalReference>(table.Rows.Count * guidColumns.Length);

            foreach (DataRow row in table.Rows)
            {
                if (row[idColumn] == DBNull.Value)
                {
                    continue;
                }

                var exportedObjectId = (Guid)row[idColumn];

                foreach (DataColumn column in guidColumns)
                {
                    if (row[column] == DBNull.Value)
                    {
                        continue;
                    }

                    var attr = dataDefinition.AttributeTable[column.ColumnName];
                    // The referenced table is the attribute's own class main table when no
                    // relation is implemented; otherwise it is the main table of the class of the
                    // relation's left attribute.
                    var referencedExternallyTableName = attr.ImplementedRelation == null
                        ? attr.BelongsToSchemaObjectClass.MainTableName
                        : attr.ImplementedRelation.LeftAttribute.BelongsToSchemaObjectClass.MainTableName;
                    // IsNotMandatory is the inverse of IsPartOfMandatoryRelation.
                    var isReferenceOptional = !IsPartOfMandatoryRelation(attr);

                    var referencedId = (Guid)row[column];

                    // check if the object referenced is also part of the imported change
                    // then this is not an external reference
                    if (excludeSet.Contains(referencedId))
                    {
                        continue;
                    }

                    // Each new reference starts as Resolve; DetectConflicts later merges stored
                    // user actions over it.
                    referencedObjects.Add(new ExternalReference
                    {
                        ExportedObjectId = exportedObjectId,
                        ExportedObjectSchemaName = table.TableName,
                        ExternalReferenceId = referencedId,
                        ExternalReferenceSchemaName = referencedExternallyTableName,
                        ConflictingAttribute = column.ColumnName,
                        Operation = ConflictExportOperation.Resolve,
                        IsNotMandatory = isReferenceOptional
                    });
                }
            }
            return referencedObjects;
        }

        /// <summary>
        /// Removes the conflicts that the export-conflicts repository returns from its
        /// reference-schema filter.
        /// </summary>
        private void RemoveReferenceSchemaConflicts(ConflictSet conflicts)
        {
            var loadedByStorageLayer = _exportConflictsRepository.FilterByReferenceSchema(conflicts.Objects);
            conflicts.RemoveConflicts(loadedByStorageLayer);
        }

        /// <summary>
        /// True when attr's class table appears among the single- or multi-mandatory related
        /// classes of a configuration item. That item is reached through the relation's right
        /// attribute and the first UsedInTypeTable entry of its class. Members are read through
        /// dynamic, so lookups happen at runtime. A null along the chain gives false, and table
        /// names compare ignoring case.
        /// </summary>
        private static bool IsPartOfMandatoryRelation(IAttribute attr)
        {
            if (attr == null) return false;

            var tableName = attr.BelongsToSchemaObjectClass.MainTableName;
            var relatedDefinedItem = attr.ImplementedRelation?.RightAttribute?.BelongsToSchemaObjectClass.UsedInTypeTable.FirstOrDefault()?.BaseDataDefinition?.DefinedConfigurationItem;

            IEnumerable<dynamic> mandatoryClasses = relatedDefinedItem?.RelatedClassesSingleMandatory?
                .Concat<object>(relatedDefinedItem.RelatedClassesMultiMandatory ?? Enumerable.Empty<object>());

            if (mandatoryClasses == null) return false;

            return mandatoryClasses.Any(cls => cls?.MainTableName.Equals(tableName, StringComparison.OrdinalIgnoreCase) == true);
        }

        private void ApplyUserConflictActions(Guid projectObjectId, ConflictSet conflicts)
        {
            // Stored actions for the project are wrapped in a ConflictSet and merged into the
            // detected conflicts.
            var userActions = new ConflictSet(_configurationProjectRepository.GetConflictActions(projectObjectId));

            conflicts.MergeOperations(userActions);
        }

        private void SetSystemAttribute(DataTableCollection tables)
        {
            // Runs only in development mode; otherwise the tables are left untouched.
            if (tables == null || tables.Count == 0 || !_userProfile.IsDevelopmentMode)
            {
                return;
            }

            var dataQueryFilterClasses = new[]
            {
                "PDRDataQueryFilterClassBase"
            };

            // For the table named exactly 'PDRDataQueryFilterClassBase' (ordinal match) that has a
            // System column, every row gets System = 1.
            foreach (DataTable d in tables)
            {
                foreach (var i in dataQueryFilterClasses)
                {
                    if (string.CompareOrdinal(i, d.TableName) != 0 || !d.Columns.Contains("System"))
                    {
                        continue;
                    }

                    foreach (DataRow row in d.Rows)
                    {
                        row["System"] = 1;
                    }
                }
            }
        }

        private void SetPartnerCustomizationAttribute(DataTableCollection tables)
        {
            if (tables == null || tables.Count == 0 || !CustomizationProjectContext)
            {
                return;
            }

            // Entries have the form 'Table.Column'; in each listed table that has the column,
            // every row gets 1.
            var tableColumns = new List<string>
            {
                "PDRContentWidgetTemplateView.PartnerCustomization", "PDRContentWidgetTemplateClassViewCustom.PartnerCustomization"
            };

            foreach (DataTable dt in tables)
            {
                foreach (string tc in tableColumns)
                {
                    var items = tc.Split('.');
                    string tableName = items[0];
                    string columnName = items[1];

                    if (string.CompareOrdinal(tableName, dt.TableName) != 0 || !dt.Columns.Contains(columnName))
                    {
                        continue;
                    }

                    foreach (DataRow r in dt.Rows)
                    {
                        r[columnName] = 1;
                    }
                }
            }
        }

        /// <summary>
        /// Despite the list's name, these are the columns that get removed. Timestamp and
        /// Expression-ObjectID are dropped from every table that has them. In a customization
        /// project context, owner and publishing-user columns of specific tables and the caller's
        /// dataColumns are dropped too; outside that context dataColumns is ignored.
        /// </summary>
        private void RemoveData(DataTableCollection tables, string[] dataColumns = null)
        {
            var forbidRemove = new List<string>
            {
                "Timestamp", "Expression-ObjectID"
            };

            if (CustomizationProjectContext)
            {
                forbidRemove.AddRange(new[]
                {
                    "PDRContentWidgetTemplateCustom.Owner", "PDRContentWidgetTemplateView.Owner", "PDRContentWidgetTemplateClassViewCustom.Owner", "SPSContentClassGridLayoutBase.GridlayoutOwner", "SPSContentClassObjectDialogTab.PublishingUser"
                });

                if (dataColumns != null)
                {
                    forbidRemove.AddRange(dataColumns);
                }
            }

            if (tables == null || tables.Count == 0)
            {
                return;
            }

            foreach (DataTable dataTable in tables)
            {
                foreach (var columnInfo in forbidRemove)
                {
                    // An entry without a dot applies to all tables; 'Table.Column' applies only to
                    // the table with that exact name. 'PDRContentWidgetTemplateView.Owner' removes
                    // Owner only there, while 'Timestamp' removes it everywhere. Parts after a
                    // second dot are ignored.
                    var infos = columnInfo.Split('.');
                    string tableName = string.Empty;
                    string columnName = infos[0];

                    if (infos.Length > 1)
                    {
                        tableName = infos[0];
                        columnName = infos[1];
                    }

                    if (!(string.IsNullOrWhiteSpace(tableName) || string.CompareOrdinal(tableName, dataTable.TableName) == 0) || !dataTable.Columns.Contains(columnName))
                    {
                        continue;
                    }

                    dataTable.Columns.Remove(columnName);
                }
            }
        }

        /// <summary>
        /// SPS format loads templates. Requesting MN relations uses the Xml option, which adds link
        /// rows; otherwise None skips them.
        /// </summary>
        private ExportResult ExportXmlResult(EntityObject[] selected, bool exportMnRelations) => new()
        {
            Content = ExportXml(selected, exportMnRelations ? ExportOptions.Xml : ExportOptions.None, true),
            FileName = "Objects.dat",
            ContentType = "text/xml"
        };

        private bool LoadObject(DataSet ds, EntityObject entityObject, ExportOptions options, bool loadTemplate, Dictionary<string, Guid[]> includeRelations)
        {
            // Evaluates as (type exists and loads) or (class exists and loads), so a type name
            // whose structure row is missing can still be loaded as a class of that name.
            return (_schemaService.TypeExists(entityObject.TypeName) && LoadType(ds, entityObject, options, loadTemplate, includeRelations)) || _schemaService.ClassExists(entityObject.TypeName) && LoadClass(ds, entityObject, options);
        }

        private bool LoadClass(DataSet ds, EntityObject entityObject, ExportOptions options)
        {
            // Loads the single row by ID and its localization when asked, then reports whether the
            // class table now holds rows.
            _exportRepository.LoadRows(ds, entityObject.TypeName, IdString, new[] { entityObject.ObjectId });

            if (options == ExportOptions.XmlWithLocalization)
            {
                LoadClassLocalization(ds, entityObject.TypeName);
            }

            return ds.Tables[entityObject.TypeName].Rows.Count > 0;
        }

        private void LoadTemplateDataset(DataSet ds, DataSet templateDs, string classTable, Dictionary<string, Guid[]> includeRelations)
        {
            // Reads the non-null Template ids from the separate class dataset; returns early when
            // there are none.
            Guid[] templateIds = templateDs.Tables[classTable].Rows.Cast<DataRow>().Select(dr => dr["Template"]).Where(w => w != DBNull.Value).Select(s => (Guid)s).ToArray();

            if (templateIds.Length == 0)
            {
                return;
            }

            // The repository returns template types with their view ids. Each is loaded as
            // PDRContentWidgetTemplateType or PDRContentWidgetTemplateViewType with
            // ExportOptions.None and loadTemplate false, which stops template loading from
            // recursing and skips link rows for them.
            var views = _exportRepository.LoadTemplates(ds, templateIds);

            foreach (var viewType in views)
            {
                LoadObject(ds, new EntityObject { ObjectId = viewType.Key, TypeName = "PDRContentWidgetTemplateType" }, ExportOptions.None, false, includeRelations);

                foreach (var view in viewType.Value)
                {
                    LoadObject(ds, new EntityObject { ObjectId = view, TypeName = "PDRContentWidgetTemplateViewType" }, ExportOptions.None, false, includeRelations);
                }
            }
        }

        /// <summary>
        /// Loads a type object: its structure row for non-simple types, then rows of each related
        /// class keyed by Expression-ObjectID, then templates when requested, then link rows for
        /// most options. Returns false only when the structure row is missing.
        /// </summary>
        private bool LoadType(DataSet ds, EntityObject entityObject, ExportOptions options, bool loadTemplate, Dictionary<string, Guid[]> includeRelations)
        {
            var schema = _schemaService.GetType(entityObject.TypeName);

            if (!schema.IsSimpleType)
            {
                var structureTableName = schema.InternalName;
                _exportRepository.LoadRows(ds, structureTableName, IdString, new[] { entityObject.ObjectId });

                if (ds.Tables[structureTableName].Rows.Count == 0)
                {
                    return false;
                }
            }

            var fixedOrderClasses = new List<string>
            {
                "PDRAudienceClass"
            };

            // OrderByDescending ranks unlisted classes at int.MaxValue, so they come first in
            // their original order because the sort is stable, and PDRAudienceClass (index 0)
            // comes last. Example: [PDRAudienceClass, A, B] loads A, B, then PDRAudienceClass.
            var orderedClasses = schema.RelatedClasses?.Select(s => s.InternalName).OrderByDescending(o => fixedOrderClasses.IndexOf(o) == -1 ? int.MaxValue : fixedOrderClasses.IndexOf(o)).ToArray()
                ?? Array.Empty<string>();

            foreach (var relatedClassName in orderedClasses)
            {
                // With loadTemplate, the widget base class loads into a separate DataSet so its
                // Template ids can be read before it is merged into ds.
                var handleTemplateClass = relatedClassName == "PDRContentWidgetClassBase" & loadTemplate;
                DataSet loadInDataSet = handleTemplateClass ? new DataSet() : ds;

                // Installed-object and installed-property exports of an EntityPropertyObject load
                // only the requested columns and relations instead of whole related-class rows.
                if ((options == ExportOptions.XmlForInstalledObject || options == ExportOptions.XmlForInstalledProperty)
                    && entityObject is EntityPropertyObject property)
                {
                    var classInfo = _schemaService.GetClassByName(relatedClassName);
                    ExtractClassProperties(relatedClassName, property, classInfo, out var columnClassProperties, out var relationClassProperties);

                    if (columnClassProperties.Any())
                    {
                        LoadConcreteProperties(ds, "Expression-ObjectID", entityObject.ObjectId, relatedClassName, columnClassProperties);
                    }

                    if (relationClassProperties.Any())
                    {
                        LoadRelationProperties(ds, entityObject, relatedClassName, relationClassProperties);
                    }

                    // Listed fragment ids load those rows by ID; a null or empty list loads all
                    // rows for the object by Expression-ObjectID.
                    if (property.Fragments.TryGetValue(relatedClassName, out var ids))
                    {
                        var tableId = ids is not null && ids.Any() ? IdString : "Expression-ObjectID";
                        var idList = ids is not null && ids.Any() ? ids : new[] { entityObject.ObjectId};
                        _exportRepository.LoadRows(ds, relatedClassName, tableId, idList, Array.Empty<string>());
                    }
                }
                else
                {
                    _exportRepository.LoadRows(loadInDataSet, relatedClassName, "Expression-ObjectID", new[] { entityObject.ObjectId });
                    LoadClassLocalization(loadInDataSet, relatedClassName);

                    // For ordinary classes loadInDataSet is ds itself, so continue skips the
                    // merge.
                    if (!handleTemplateClass)
                    {
                        continue;
                    }

                    LoadTemplateDataset(ds, loadInDataSet, relatedClassName, includeRelations);
                }
                // Merging with preserveChanges true and MissingSchemaAction.Add brings the tables
                // and columns of the separate dataset into ds.
                ds.Merge(loadInDataSet, true, MissingSchemaAction.Add);
            }

            // Link rows are skipped for None and XmlForInstalledObject. Otherwise each structure
            // table is queried, limited to the includeRelations keys when any are given.
            if (options != ExportOptions.None && options != ExportOptions.XmlForInstalledObject)
            {
                var structureTables = _schemaService.GetEntityStructure(entityObject.TypeName).Tables;

                foreach (var table in structureTables)
                {
                    _exportRepository.LoadNmRows(ds, entityObject.ObjectId, table, includeRelations?.Keys.ToArray());
                }
            }

            return true;
        }

        private void LoadConcreteProperties(DataSet ds, string keyAttribute, Guid keyValue, string tableName, List<string> columnsToExport)
        {
            // Restricts the load to the named columns; Id is always added and duplicates are
            // dropped.
            _exportRepository.LoadRows(ds, tableName, keyAttribute, [keyValue], columnsToExport.Concat(new[] { "Id" }).Distinct().ToList(), true);
        }
        /// <summary>
        /// Finds the related-class row ids that this object uses through its used-in-type column.
        /// For each such id and each requested virtual property, it loads the rows of the
        /// relation's right-hand table whose right attribute equals that id, reading only that
        /// attribute.
        /// </summary>
        private void LoadRelationProperties(DataSet ds, EntityObject entityObject, string relatedClassName, List<string> relationClassProperties)
        {
            var tempDs = new DataSet();

            var classInfo = _schemaService.GetClassByName(relatedClassName);
            var attributesByName = classInfo.AttributeTable.ToDictionary(attr => attr.Name, attr => attr);
            var usedInColumn = classInfo.GetUsedInTypeColumnName(_schemaService.GetConfigurationItemByName(entityObject.TypeName));

            LoadConcreteProperties(tempDs, usedInColumn, entityObject.ObjectId, relatedClassName, new List<string>(1) { "Id" });

            // Nothing is resolved when no related row was loaded or the table has no Id column
            // (matched ignoring case).
            if (!tempDs.Tables.Contains(relatedClassName))
                return;

            var relatedTable = tempDs.Tables[relatedClassName];
            var idColumn = relatedTable.Columns.Cast<DataColumn>().FirstOrDefault(c => c.ColumnName.Equals("Id", StringComparison.OrdinalIgnoreCase));

            if (idColumn == null)
                return;

            foreach (DataRow row in relatedTable.Rows)
            {
                if (row[idColumn] == DBNull.Value)
                    continue;
                if (!Guid.TryParse(row[idColumn].ToString(), out var usedInGuid))
                    continue;

                foreach (var prop in relationClassProperties)
                {
                    // Unknown property names and attributes without an implemented relation are
                    // skipped.
                    if (!attributesByName.TryGetValue(prop, out var attr))
                        continue;
                    if (attr.ImplementedRelation == null)
                        continue;

                    var relation = attr.ImplementedRelation;
                    var refTableName = relation.RightClass.MainTableName;
                    var refAttrName = relation.RightAttribute.Name;

                    LoadConcreteProperties(ds, refAttrName, usedInGuid, refTableName, new List<string>(1) { refAttrName });
                }
            }

            // The related-class Id rows from the temporary dataset are merged into ds as well.
            ds.Merge(tempDs, true, MissingSchemaAction.Add);
        }

        private static void ExtractClassProperties(string classTable,
            EntityPropertyObject entityPropertyObject,
            ObjectClass classInfo,
            out List<string> columnClassProperties,
            out List<string> relationClassProperties)
        {
            // Lookup of attributes by name
            var attributeLookup = classInfo.AttributeTable.ToDictionary(attr => attr.Name, attr => attr);

            // Properties that belong to the given class table
            var classProperties = entityPropertyObject.Properties
                .Where(tuple => string.Equals(tuple.Item1, classTable, StringComparison.OrdinalIgnoreCase))
                .ToList();

            // Classify properties as column-based or relation-based
            columnClassProperties = classProperties
                .Where(tuple => attributeLookup.TryGetValue(tuple.Item2, out var attr) && !attr.IsVirtual)
                .Select(tuple => tuple.Item2)
                .ToList();

            // A property listed for this class but missing from its attributes lands in neither
            // list. Attribute names match exactly, while table names match ignoring case.
            relationClassProperties = classProperties
                .Where(tuple => attributeLookup.TryGetValue(tuple.Item2, out var attr) && attr.IsVirtual)
                .Select(tuple => tuple.Item2)
                .ToList();
        }

        private ExportResult ExportXls(ExportData exportData, string userAgent, ExportFormatType exportType)
        {
            DataQueryRequestInfo levelRequest;
            // Export-all uses the widget list's query with the caller's columns, comma-joined
            // filters, order, search and a page size of MaxRowSize - 1.
            if (exportData.ExportAllRows)
            {
                var request = new DataQueryRequest
                {
                    columns = exportData.Columns,
                    filters = exportData.Filters == null ? null : string.Join(",", exportData.Filters),
                    orderBy = exportData.OrderBy,
                    search = exportData.Keyword,
                    pageSize = MaxRowSize - 1
                };
                levelRequest = _contentWidgetListService.GetQueryInfo(exportData.DatasetViewId, request, exportData.ActiveFilter, null, exportData.StructureNodeId);
                levelRequest.CustomFilters = exportData.ActiveFilter;
            }
            else
            {
                var selectedObjects = exportData.SelectedObjects;

                if (selectedObjects == null || selectedObjects.Length == 0)
                {
                    return null;
                }

                // The first object's type decides type versus class handling for the whole
                // selection.
                var selectedObjectType = selectedObjects[0].TypeName;
                var isType = _schemaService.TypeExists(selectedObjectType);
                levelRequest = _contentWidgetListService.GetQueryInfo(exportData.DatasetViewId, new DataQueryRelationInfo { columns = exportData.Columns }, null, null, null);

                // A single selected object whose type is not among the query's entity types is
                // exported through its own class-level data query instead. That is the main class
                // for simple types, the base class for other types, or the name itself for a
                // class. Every named Regular column of that query is used.
                if (selectedObjects.Length == 1 && Array.TrueForAll(levelRequest.EntityTypes, e => e != selectedObjectType))
                {
                    var objectLevel = isType
                        ? _schemaService.GetType(selectedObjectType).IsSimpleType
                            ? _schemaService.GetType(selectedObjectType).MainClass.InternalName
                            : _schemaService.GetType(selectedObjectType).BaseClass.InternalName
                        : selectedObjectType;

                    var objectTypeLevel = _dataQueryService.GetByClassName(objectLevel, userAgent, null);

                    var objectLevelRequest = new DataQueryRequestInfo
                    {
                        DataQueryId = objectTypeLevel.Id,
                        EntityTypes = new[] { selectedObjectType },
                        CustomFilters = SelectAllRestructonsFilter(isType, new[] { selectedObjects[0].ObjectId })
                    };

                    return ExportXls(_dataQueryService.GetData(objectLevelRequest, Guid.Empty, false), FilterAllColumns(objectTypeLevel.Columns), exportType, exportData);
                }
                // Types match the selected ids against [Expression-ObjectID], classes against Id.
                levelRequest.CustomFilters = SelectAllRestructonsFilter(isType, selectedObjects.Select(s => s.ObjectId));
            }

            var columns = _dataQueryService.Get(levelRequest.DataQueryId, userAgent, null).Columns;

            // levelRequest.Columns decides the column set; an empty list means every named Regular
            // column.
            columns = levelRequest.Columns.Length == 0 ? FilterAllColumns(columns) : FilterCustomColumns(columns, string.Join(",", levelRequest.Columns));

            var data = _dataQueryService.GetData(levelRequest, Guid.Empty, true);

            if (exportType == ExportFormatType.XLS)
            {
                int customColumnsCount = columns.Length;
                // Example: 10 columns and 10000 rows give (1240 + 13250) / 100000 * 10000 + 1000 =
                // 2449, under the default limit of 30000. 30 columns and 99999 rows give about
                // 41990, so the export is switched to CSV.
                double complexity = (1240 + 1325 * customColumnsCount) / 100000.0 * data.Data.Rows.Count + 1000;
                if (complexity > MaxXlsxComplexity)
                    exportType = ExportFormatType.CSV;
            }

            if (string.IsNullOrEmpty(exportData.Columns))
            {
                // Writes every column name into the caller's ExportData when none were given, so
                // later column inclusion checks see the full list.
                exportData.Columns = string.Join(",", columns.Select(c => c.Name));
            }
            return ExportXls(data, columns, exportType, exportData);
        }

        /// <summary>
        /// Writes the result rows as XLSX or CSV. Returns null when there are no rows, because the
        /// table is reached through its first row.
        /// </summary>
        private static ExportResult ExportXls(DataQueryRequestResult data, DataQueryColumn[] columns, ExportFormatType exportType, ExportData exportData)
        {
            string[] columnsToInclude = exportData.Columns?.Split(',');
            var columnsHashSet = new HashSet<string>(columnsToInclude ?? Array.Empty<string>());
            var exportDataTable = data.Data.AsEnumerable().FirstOrDefault()?.Table;

            if (exportDataTable == null)
            {
                return null;
            }

            // Dates shift only when the client offset is known and differs from the server's. The
            // correction is the server offset minus the client offset, both as UTC minus local:
            // server -120 and client 60 give -180, which moves 12:00 to 09:00. Only DateTime
            // columns in the requested list, or all when there is none, are shifted in place.
            if (exportData.ClientTimeOffset != null && exportData.ClientTimeOffset != LocalTimeOffset)
            {
                var datetimeFields = columns
                                       .Where(c => c.ValueType == ColumnType.ccDateTime && (columnsToInclude == null || columnsToInclude.Contains(c.Name)))
                                       .Select(c => c.Name)
                                       .ToArray();

                var correction = LocalTimeOffset - exportData.ClientTimeOffset.Value;

                foreach (DataRow row in exportDataTable.Rows)
                {
                    foreach (var field in datetimeFields)
                    {
                        if (row[field] != DBNull.Value)
                        {
                            row[field] = ((DateTime)row[field]).AddMinutes(correction);
                        }
                    }
                }
            }

            byte[] content;
            string contentType;

            if (exportType == ExportFormatType.XLS)
            {
                // Columns go to the writer in reverse order together with their Position. A column
                // is hidden only when an explicit column list exists and its name is not in it
                // (case-sensitive).
                var columnExports = columns.AsEnumerable()
                                        .Reverse()
                                        .Select(column => new ColumnExport
                                        {
                                            Name = column.Name,
                                            Title = column.Title,
                                            Width = column.Width,
                                            DataType = TypeToOpenXml(column.ValueType),
                                            Format = column.Format,
                                            Hidden = !string.IsNullOrEmpty(exportData.Columns) && !columnsHashSet.Contains(column.Name),
                                            Position = column.Position
                                        });


                var xlsx = ExcelWriter.Transform(exportDataTable, columnExports.ToArray());
                content = xlsx.ToArray();
                contentType = "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet";
            }
            else
            {
                // CSV goes through the GenericCSV.xslt transform with the column definitions.
                content = TransformHelper.Transform(exportDataTable, columns, null, "GenericCSV.xslt");
                contentType = "application/vnd.ms-excel";
            }

            // The file name follows the final format, which may have switched from XLS to CSV
            // above.
            return new ExportResult
            {
                Content = content,
                FileName = exportType == ExportFormatType.CSV ? "ExportData.csv" : "ExportData.xlsx",
                ContentType = contentType
            };
        }

        /// <summary>
        /// Builds a single AND group with one expression condition: an IN list of the ids over the
        /// chosen column, labelled 'Expression by ids'.
        /// </summary>
        internal static QueryFilterGroup SelectAllRestructonsFilter(bool isType, IEnumerable<Guid> ids)
        {
            var column = isType ? "[Expression-ObjectID]" : "Id";

            return new QueryFilterGroup
            {
                Conditions = new[]
                {
                    new QueryFilterCondition
                    {
                        Value = new [] {AsqlHelper.BuildInCondition(column, ids), "Expression by ids"},
                        IsExpression = true
                    }
                },
                LogicalOperator = QueryFilterLogicalOperator.and
            };
        }

        /// <summary>
        /// Maps column types to the writer's type names: DateTime to System.DateTime; string,
        /// reference and list-of-values to System.String; any other type to an empty string.
        /// </summary>
        internal static string TypeToOpenXml(ColumnType rawDataType)
        {
            if (rawDataType == ColumnType.ccDateTime)
            {
                return "System.DateTime";
            }

            return rawDataType switch
            {
                ColumnType.ccString or ColumnType.ccReference or ColumnType.ccListOfValues => "System.String",
                _ => "",
            };
        }
    }
}
