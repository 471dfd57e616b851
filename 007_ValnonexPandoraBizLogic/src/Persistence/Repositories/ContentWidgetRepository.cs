/*
 * Reads, copies and merges content widgets, mostly through SQL against a SQLite store. Reading
 * queries each known widget type whose table exists and joins the common row to that kind's
 * settings. It builds the typed widget, then fills audiences in one batch and templates one by
 * one. Copying duplicates the widget's object, its template object and each of the template's
 * views under new IDs, then rewires their references. Merging is a pair of calls:
 * GetCustomizationsInfo gathers originals and published diffs, and UpdateMergedCustomizations
 * stores the result and deletes those diffs.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Valnonex.Common;
using Valnonex.Contracts.Common;
using Valnonex.Pandora.Contracts;
using Valnonex.Pandora.Contracts.ContentWidget;
using Valnonex.Pandora.Persistence.Contracts;
using Valnonex.Persistence.Contracts;

namespace Valnonex.Pandora.Persistence
{
    /// <summary>
    /// Content widgets: the common row in PDRContentWidgetClassBase (widget ID = its fragment ID), the
    /// kind given by the object's type table (PDRContentWidgetTypeDialog, ...List, ...ObjectDetails,
    /// ...Wizard, ...LandingPage) and its settings in the kind's class (PDRContentWidgetClassDialog,
    /// ...List, ...Wizard). Templates come from the template repository, audiences from PDRAudienceClass.
    /// </summary>
    public class ContentWidgetRepository : RepositoryBase, IContentWidgetRepository
    {
        /// <summary>
        /// Columns read for every kind. The object ID is aliased ObjectId so Read can key audiences
        /// by it, and ToWidget reads the rest by these names.
        /// </summary>
        private const string BaseColumns = "b.ID, b.[Expression-ObjectID] AS ObjectId, b.Name, b.Description, b.Template, b.System, b.Enabled, b.Tag, b.Applications, " +
                                           "b.VisibleByCondition, b.EnablePersonalization, b.IgnoreWorkspace";

        /// <summary>
        /// Maps each type table to the widget kind built from its rows. Read queries them in this
        /// order, so results come grouped by kind in this order, and Get returns the first match.
        /// </summary>
        private static readonly (string Type, ContentWidgetType Kind)[] Kinds =
        {
            ("PDRContentWidgetTypeDialog", ContentWidgetType.Dialog),
            ("PDRContentWidgetTypeList", ContentWidgetType.List),
            ("PDRContentWidgetTypeObjectDetails", ContentWidgetType.ObjectDetails),
            ("PDRContentWidgetTypeWizard", ContentWidgetType.Wizard),
            ("PDRContentWidgetTypeLandingPage", ContentWidgetType.LandingPage),
        };

        private readonly IContentWidgetTemplateRepository _templateRepository;
        private readonly IAudienceRepository _audienceRepository;

        public ContentWidgetRepository(IDbProvider dbProvider, IContentWidgetTemplateRepository templateRepository, IAudienceRepository audienceRepository)
            : base(dbProvider)
        {
            _templateRepository = templateRepository;
            _audienceRepository = audienceRepository;
        }

        /// <summary>
        /// A null filter leaves out the WHERE clause, so every widget in every existing type table
        /// is returned.
        /// </summary>
        public ContentWidgetBase[] GetWidgets() => Read(null);

        /// <summary>
        /// Disabled widgets are returned only when enabledOnly is false. For example, a widget with
        /// Enabled 0 asked for with enabledOnly true gives null, and so does an unknown ID.
        /// </summary>
        public ContentWidgetBase Get(Guid widgetId, bool enabledOnly) =>
            Read(("@id", widgetId)).FirstOrDefault(w => w.Enabled || !enabledOnly);

        private ContentWidgetBase[] Read((string Name, object Value)? id)
        {
            // Each pair keeps the object ID beside the widget, because audiences are keyed by
            // object ID, not by widget ID.
            var widgets = new List<(Guid ObjectId, ContentWidgetBase Widget)>();
            // Type tables missing from the database are skipped rather than queried.
            foreach (var (type, kind) in Kinds.Where(k => TableExists(k.Type)))
            {
                // For Dialog this selects the base columns plus d.Entity and the other dialog
                // columns, from the base class joined to the dialog type table and left-joined to
                // its settings class. The inner join on the type table keeps only widgets of this
                // kind.
                var sql = $"SELECT {BaseColumns}{KindColumns(kind)} FROM PDRContentWidgetClassBase b JOIN [{type}] t ON t.ID = b.[Expression-ObjectID]{KindJoin(kind)}" +
                          (id.HasValue ? " WHERE b.ID = @id" : "");
                // Only the filtered query binds @id; the unfiltered one has no parameters.
                var rows = id.HasValue ? Sql(sql, id.Value) : Sql(sql);
                widgets.AddRange(rows.Rows.Cast<DataRow>().Select(r => (Guid(r, "ObjectId"), ToWidget(r, kind))));
            }
            // One audience lookup covers all object IDs, and a widget with no entry in the result
            // gets a null audience.
            var audiences = _audienceRepository.GetAudience(widgets.Select(w => w.ObjectId).ToArray());
            foreach (var (objectId, widget) in widgets)
            {
                widget.Audience = audiences.TryGetValue(objectId, out var audience) ? audience : null;
            }
            return widgets.Select(w => w.Widget).ToArray();
        }

        /// <summary>
        /// Kind-specific columns, each starting with a comma so they append to BaseColumns.
        /// LandingPage adds none, so its widgets are built from base columns only.
        /// </summary>
        private static string KindColumns(ContentWidgetType kind) => kind switch
        {
            ContentWidgetType.Dialog => ", d.Entity, d.VisibilityCondition, d.Priority, d.Service, d.Purpose, d.ShowOwnership, d.IconAdd",
            ContentWidgetType.ObjectDetails => ", d.Entity, d.ShowOwnership",
            ContentWidgetType.List => ", l.DefaultView, l.SchemaTypes, l.FilterExpression, l.GridViewEnabled, l.ListViewEnabled, l.TileViewEnabled, l.CalendarViewEnabled, " +
                                      "l.BoardViewEnabled, l.DataQuery, l.RedFilter, l.YellowFilter, l.GreenFilter",
            ContentWidgetType.Wizard => ", w.FinishTitle, w.Service, w.DataDefinition",
            _ => "",
        };

        /// <summary>
        /// Dialog and ObjectDetails share the dialog settings class. The LEFT JOIN keeps widgets
        /// that have no settings row; their kind columns come back null, and the converters turn
        /// those into defaults.
        /// </summary>
        private static string KindJoin(ContentWidgetType kind) => kind switch
        {
            ContentWidgetType.Dialog or ContentWidgetType.ObjectDetails => " LEFT JOIN PDRContentWidgetClassDialog d ON d.[Expression-ObjectID] = b.[Expression-ObjectID]",
            ContentWidgetType.List => " LEFT JOIN PDRContentWidgetClassList l ON l.[Expression-ObjectID] = b.[Expression-ObjectID]",
            ContentWidgetType.Wizard => " LEFT JOIN PDRContentWidgetClassWizard w ON w.[Expression-ObjectID] = b.[Expression-ObjectID]",
            _ => "",
        };

        /// <summary>
        /// The switch builds the subclass and reads only the columns KindColumns selected for that
        /// kind; any other kind, here LandingPage, becomes a ContentWidgetLandingPage.
        /// </summary>
        private ContentWidgetBase ToWidget(DataRow r, ContentWidgetType kind)
        {
            ContentWidgetBase widget;
            switch (kind)
            {
                case ContentWidgetType.Dialog:
                    widget = new ContentWidgetDialog
                    {
                        Entity = r["Entity"] as string, VisibilityCondition = r["VisibilityCondition"] as string, Priority = Int(r, "Priority"),
                        Service = Guid(r, "Service"), Purpose = Int(r, "Purpose"), ShowOwnership = Flag(r, "ShowOwnership"), IconAdd = r["IconAdd"] as string,
                    };
                    break;
                case ContentWidgetType.ObjectDetails:
                    widget = new ContentWidgetObjectDetails { Entity = r["Entity"] as string, ShowOwnership = Flag(r, "ShowOwnership") };
                    break;
                case ContentWidgetType.List:
                    // A null DefaultView becomes -1, unlike other integers, which become 0.
                    // SchemaTypes is split on commas with empty parts dropped and each name
                    // trimmed: "A, B,,C" gives A, B and C. A null column leaves Entities null.
                    widget = new ContentWidgetList
                    {
                        DefaultView = r.IsNull("DefaultView") ? -1 : Int(r, "DefaultView"), FilterExpression = r["FilterExpression"] as string,
                        GridViewEnabled = Flag(r, "GridViewEnabled"), ListViewEnabled = Flag(r, "ListViewEnabled"), TileViewEnabled = Flag(r, "TileViewEnabled"),
                        CalendarViewEnabled = Flag(r, "CalendarViewEnabled"), BoardViewEnabled = Flag(r, "BoardViewEnabled"), DataQueryId = Guid(r, "DataQuery"),
                        RedFilter = NullableGuid(r, "RedFilter"), YellowFilter = NullableGuid(r, "YellowFilter"), GreenFilter = NullableGuid(r, "GreenFilter"),
                        Entities = (r["SchemaTypes"] as string)?.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries)
                            .Select(t => new ContentWidgetEntity { Name = t.Trim() }).ToArray(),
                    };
                    break;
                case ContentWidgetType.Wizard:
                    widget = new ContentWidgetWizard { FinishTitle = r["FinishTitle"] as string, Service = Guid(r, "Service"), DataDefinition = r["DataDefinition"] as string };
                    break;
                default:
                    widget = new ContentWidgetLandingPage();
                    break;
            }
            // Common columns are set after the switch, so every kind gets them the same way.
            widget.Id = Guid(r, "ID");
            widget.Name = r["Name"] as string;
            widget.Description = r["Description"] as string;
            widget.System = Flag(r, "System");
            widget.Enabled = Flag(r, "Enabled");
            widget.Tag = Guid(r, "Tag");
            widget.Applications = r["Applications"] as string;
            widget.VisibleByCondition = Flag(r, "VisibleByCondition");
            widget.EnablePersonalization = Flag(r, "EnablePersonalization");
            widget.IgnoreWorkspace = Flag(r, "IgnoreWorkspace");
            var templateId = Guid(r, "Template");
            // An empty template ID skips the lookup. When the ID is empty or the repository
            // returns null, a stub holding just the ID is used instead, so Template is never null.
            widget.Template = (templateId == System.Guid.Empty ? null : _templateRepository.GetTemplate(templateId)) ?? new ContentWidgetTemplateInfo { Id = templateId };
            return widget;
        }

        /// <summary>
        /// An empty ID array returns an empty dictionary without querying. Titles are read from the
        /// filter base class through an IN condition, and a null Title stays null in the map.
        /// </summary>
        public Dictionary<Guid, string> GetQuickFilterTitles(Guid[] filterIds) =>
            filterIds.Length == 0
                ? new Dictionary<Guid, string>()
                : DbProvider.GetUnsecureData("PDRDataQueryFilterClassBase", "ID, Title", AsqlHelper.BuildInCondition("ID", filterIds), r => (Id: Guid(r, "ID"), Title: r["Title"] as string))
                    .ToDictionary(f => f.Id, f => f.Title);

        public Guid[] GetWidgetsByViewIds(Guid[] viewIds) =>
            viewIds.Length == 0
                ? new Guid[0]
                : Sql("SELECT b.ID FROM PDRContentWidgetClassBase b JOIN PDRContentWidgetTemplateViewClassBase v ON v.Template = b.Template WHERE v.[Expression-ObjectID] IN (" +
                      string.Join(", ", viewIds.Select((_, i) => "@v" + i)) + ")", viewIds.Select((v, i) => ("@v" + i, (object)v)).ToArray())
                    .Rows.Cast<DataRow>().Select(r => Guid(r, "ID")).Distinct().ToArray();

        /// <summary>
        /// Copies the widget's object (its rows in the type table and every class of its type) and its template
        /// (template row and views) under new IDs; the copy gets the name, priority and owner given.
        /// </summary>
        public ObjectInfo Copy(Guid widgetId, string name, string typeName, bool isCopyAudience, bool isDisableOriginal, int priority, Guid? ownerId)
        {
            // The copy fails before anything is written when the widget is missing or when any
            // widget, the source included, already has the new name.
            var source = Sql("SELECT [Expression-ObjectID] AS ObjectId, Template FROM PDRContentWidgetClassBase WHERE ID = @id", ("@id", widgetId)).Rows.Cast<DataRow>().FirstOrDefault()
                         ?? throw new PandoraException("WidgetNotFound", "Widget '{0}' not found", widgetId);
            if (Convert.ToInt32(Sql("SELECT COUNT(1) FROM PDRContentWidgetClassBase WHERE Name = @name", ("@name", name)).Rows[0][0]) > 0)
                throw new PandoraException("NotUniqueName", "The name must be unique");
            var objectId = System.Guid.NewGuid();
            // The template is copied first so that its new ID can be written into the copied
            // widget's base row below.
            var templateId = CopyObject(Guid(source, "Template"));
            // The widget's object gets the ID chosen above, which the later statements use to find
            // its rows. Until the next update, its base row still carries the old name, template
            // and System flag.
            CopyObject(Guid(source, "ObjectId"), objectId);
            Sql("UPDATE PDRContentWidgetClassBase SET Name = @name, Template = @template, System = 0 WHERE [Expression-ObjectID] = @id",
                ("@name", name), ("@template", templateId), ("@id", objectId));
            // Priority is written only when the dialog settings table exists; a copy with no row
            // there is left unchanged.
            if (TableExists("PDRContentWidgetClassDialog"))
                Sql("UPDATE PDRContentWidgetClassDialog SET Priority = @priority WHERE [Expression-ObjectID] = @id", ("@priority", priority), ("@id", objectId));
            // The owner is set only when one is given and the base class has an Owner column.
            if (ownerId.HasValue && ColumnExists("PDRContentWidgetClassBase", "Owner"))
                Sql("UPDATE PDRContentWidgetClassBase SET Owner = @owner WHERE [Expression-ObjectID] = @id", ("@owner", ownerId), ("@id", objectId));
            // Views are separate objects that point to a template through their Template column,
            // so copying the template object leaves them behind. Each view is copied and repointed
            // to the new template. The rows are materialized before the loop inserts new view
            // rows.
            foreach (var view in Sql("SELECT [Expression-ObjectID] AS ObjectId FROM PDRContentWidgetTemplateViewClassBase WHERE Template = @t", ("@t", Guid(source, "Template"))).Rows.Cast<DataRow>().ToArray())
            {
                var viewId = CopyObject(Guid(view, "ObjectId"));
                Sql("UPDATE PDRContentWidgetTemplateViewClassBase SET Template = @t WHERE [Expression-ObjectID] = @id", ("@t", templateId), ("@id", viewId));
            }
            // The original is disabled only after the copy is complete.
            if (isDisableOriginal)
                Sql("UPDATE PDRContentWidgetClassBase SET Enabled = 0 WHERE ID = @id", ("@id", widgetId));
            // The new widget ID is read back because CopyObject decides the ID column per class.
            // The returned ObjectInfo pairs that ID with the object ID.
            var copy = Sql("SELECT ID FROM PDRContentWidgetClassBase WHERE [Expression-ObjectID] = @id", ("@id", objectId)).Rows[0];
            return new ObjectInfo { Id = Guid(copy, "ID"), ObjectId = objectId, EntityClassName = "PDRContentWidgetClassBase", DisplayName = name };
        }

        /// <summary>Copies an object's rows of its type table and classes to a new object; the main fragment gets the object's ID.</summary>
        private Guid CopyObject(Guid objectId, Guid? newId = null)
        {
            // newId lets Copy fix the object ID in advance; otherwise a fresh one is made.
            var copyId = newId ?? System.Guid.NewGuid();
            var typeName = GetObjectTypeName(objectId) ?? throw new PandoraException("ObjectNotFound", "Object '{0}' not found", objectId);
            var type = talnerex.SPS.DataLayer.SPSDataEngineSchemaReader.ObjectTypes[typeName];
            // The type table gets a row holding only the ID, so its other columns keep their
            // defaults.
            Sql($"INSERT INTO [{typeName}] (ID) VALUES (@id)", ("@id", copyId));
            // The type's schema lists the classes whose rows belong to the object; classes without
            // a table are skipped.
            foreach (var cls in type.RelatedClasses.Select(c => c.Name).Where(TableExists))
            {
                var main = cls.Equals(type.BaseDataDefinition.Name, StringComparison.OrdinalIgnoreCase);
                // Rows are materialized before new rows are inserted into the same table.
                foreach (var row in Sql($"SELECT * FROM [{cls}] WHERE [Expression-ObjectID] = @id", ("@id", objectId)).Rows.Cast<DataRow>().ToArray())
                {
                    var columns = row.Table.Columns.Cast<DataColumn>().Select(c => c.ColumnName).ToArray();
                    // Every column keeps its value except two. ID becomes the new object ID in the
                    // main class and a fresh GUID in the other classes. Expression-ObjectID
                    // becomes the new object ID. For example, a settings row with ID X and
                    // Expression-ObjectID O is copied with a new ID and with Expression-ObjectID
                    // equal to copyId.
                    var values = columns.Select((c, i) => ("@p" + i, c == "ID" ? (main ? copyId : System.Guid.NewGuid()) : c == "Expression-ObjectID" ? copyId : row[c])).ToArray();
                    // Columns are bracketed and values are bound as @p0, @p1 and so on in column
                    // order, so the insert matches the source row column for column.
                    Sql($"INSERT INTO [{cls}] ({string.Join(", ", columns.Select(c => $"[{c}]"))}) VALUES ({string.Join(", ", values.Select(v => v.Item1))})", values);
                }
            }
            return copyId;
        }

        /// <summary>
        /// A missing widget throws. A widget whose template row is missing still returns, with null
        /// originals. Only published customizations are read, in their Order, and null diffs are
        /// dropped, so the diff arrays can be shorter than the rows read. Each view runs its own
        /// query for its published view diffs.
        /// </summary>
        public MergeCustomizationsInfo GetCustomizationsInfo(Guid widgetId)
        {
            var widget = Sql("SELECT b.System, b.Template, t.NonVisualControls, t.DataModelExtensions FROM PDRContentWidgetClassBase b " +
                             "LEFT JOIN PDRContentWidgetTemplateClassBase t ON t.[Expression-ObjectID] = b.Template WHERE b.ID = @id", ("@id", widgetId)).Rows.Cast<DataRow>().FirstOrDefault()
                         ?? throw new PandoraException("WidgetNotFound", "Widget '{0}' not found", widgetId);
            var templateId = Guid(widget, "Template");
            var customs = Sql("SELECT NonVisualControlsDiff, DataModelExtentionDiff FROM PDRContentWidgetTemplateCustom WHERE [Expression-ObjectID] = @t AND Published = 1 ORDER BY [Order]",
                ("@t", templateId)).Rows.Cast<DataRow>().ToArray();
            var views = Sql("SELECT [Expression-ObjectID] AS ViewId, Content, System FROM PDRContentWidgetTemplateViewClassBase WHERE Template = @t", ("@t", templateId)).Rows.Cast<DataRow>()
                .Select(v => new MergeViewCustomizationsInfo
                {
                    ViewId = Guid(v, "ViewId"),
                    OriginalLayout = v["Content"] as string,
                    IsSystem = Flag(v, "System"),
                    Diffs = Sql("SELECT TemplateDiff FROM PDRContentWidgetTemplateViewCustomClass WHERE [View] = @v AND Published = 1 ORDER BY [Order]", ("@v", Guid(v, "ViewId")))
                        .Rows.Cast<DataRow>().Select(d => d["TemplateDiff"] as string).Where(d => d != null).ToList(),
                }).ToArray();
            return new MergeCustomizationsInfo
            {
                IsSystem = Flag(widget, "System"),
                NonVisualOriginal = widget["NonVisualControls"] as string,
                DataModelOriginal = widget["DataModelExtensions"] as string,
                NonVisualDiffs = customs.Select(c => c["NonVisualControlsDiff"] as string).Where(d => d != null).ToArray(),
                DataModelDiffs = customs.Select(c => c["DataModelExtentionDiff"] as string).Where(d => d != null).ToArray(),
                Views = views,
            };
        }

        /// <summary>
        /// Stores the merge: a widget of the user's own writes the merged layouts into the template and its views;
        /// a system widget keeps its originals and gets the merged diffs as one published customization each.
        /// The published customizations merged are removed.
        /// </summary>
        public void UpdateMergedCustomizations(Guid widgetId, UpdateMergeCustomizationsInfo info)
        {
            // Rows[0] throws for an unknown widget ID, before anything is deleted.
            var templateId = Guid(Sql("SELECT Template FROM PDRContentWidgetClassBase WHERE ID = @id", ("@id", widgetId)).Rows[0], "Template");
            // Published customizations are deleted first in both branches, because the merge
            // result replaces them. Unpublished ones, which GetUsersWithPersonalizations reports
            // as personal, stay.
            Sql("DELETE FROM PDRContentWidgetTemplateCustom WHERE [Expression-ObjectID] = @t AND Published = 1", ("@t", templateId));
            Sql("DELETE FROM PDRContentWidgetTemplateViewCustomClass WHERE Template = @t AND Published = 1", ("@t", templateId));
            // For a widget not marked as system, the merged text overwrites the template's
            // originals and the content of each listed view. A null layout map updates no views.
            if (!info.IsSystem)
            {
                Sql("UPDATE PDRContentWidgetTemplateClassBase SET NonVisualControls = @n, DataModelExtensions = @d WHERE [Expression-ObjectID] = @t",
                    ("@n", info.NewNonVisual), ("@d", info.NewDataModel), ("@t", templateId));
                foreach (var view in info.NewViewLayouts ?? new Dictionary<Guid, string>())
                    Sql("UPDATE PDRContentWidgetTemplateViewClassBase SET Content = @c WHERE [Expression-ObjectID] = @v", ("@c", view.Value), ("@v", view.Key));
                return;
            }
            // A system widget keeps its originals. The merged diffs become one published template
            // customization with Order 0, and each view diff becomes a published view
            // customization whose object ID and View are both the view ID.
            Sql("INSERT INTO PDRContentWidgetTemplateCustom (ID, [Expression-ObjectID], NonVisualControlsDiff, DataModelExtentionDiff, Published, [Order]) VALUES (@id, @t, @n, @d, 1, 0)",
                ("@id", System.Guid.NewGuid()), ("@t", templateId), ("@n", info.NonVisualDiff), ("@d", info.DataModelDiff));
            foreach (var view in info.ViewDiffs ?? new Dictionary<Guid, string>())
                Sql("INSERT INTO PDRContentWidgetTemplateViewCustomClass (ID, [Expression-ObjectID], [View], Template, TemplateDiff, Published, [Order]) VALUES (@id, @v, @v, @t, @diff, 1, 0)",
                    ("@id", System.Guid.NewGuid()), ("@v", view.Key), ("@t", templateId), ("@diff", view.Value));
        }

        /// <summary>
        /// Personalizations are unpublished view customizations that have an owner; each owner
        /// appears once.
        /// </summary>
        public IEnumerable<Guid> GetUsersWithPersonalizations(Guid widgetId) =>
            Sql("SELECT DISTINCT c.Owner FROM PDRContentWidgetTemplateViewCustomClass c JOIN PDRContentWidgetClassBase b ON b.Template = c.Template " +
                "WHERE b.ID = @id AND c.Published = 0 AND c.Owner IS NOT NULL", ("@id", widgetId))
                .Rows.Cast<DataRow>().Select(r => Guid(r, "Owner")).ToArray();

        /// <summary>
        /// Looks the table up in sqlite_master, so these checks assume a SQLite database.
        /// </summary>
        private bool TableExists(string table) => Convert.ToInt32(Sql("SELECT COUNT(1) FROM sqlite_master WHERE type = 'table' AND name = @n", ("@n", table)).Rows[0][0]) > 0;

        private string[] Columns(string table) => Sql($"PRAGMA table_info([{table}])").Rows.Cast<DataRow>().Select(r => r["name"].ToString()).ToArray();

        /// <summary>
        /// Column names are compared case-insensitively.
        /// </summary>
        private bool ColumnExists(string table, string column) => Columns(table).Contains(column, StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Null reads as Guid.Empty. A stored Guid is used as it is, and anything else is parsed
        /// from its text, which throws FormatException when the text is not a GUID.
        /// </summary>
        private static Guid Guid(DataRow r, string column) => r.IsNull(column) ? System.Guid.Empty : r[column] is Guid g ? g : System.Guid.Parse(r[column].ToString());

        /// <summary>
        /// Keeps null apart from an empty GUID, which Guid cannot do.
        /// </summary>
        private static Guid? NullableGuid(DataRow r, string column) => r.IsNull(column) ? (Guid?)null : Guid(r, column);

        /// <summary>
        /// Null reads as 0; other values go through Convert.ToInt32.
        /// </summary>
        private static int Int(DataRow r, string column) => r.IsNull(column) ? 0 : Convert.ToInt32(r[column]);

        /// <summary>
        /// Null reads as false. Otherwise Convert.ToBoolean decides, so a stored integer 1 gives
        /// true and 0 gives false.
        /// </summary>
        private static bool Flag(DataRow r, string column) => !r.IsNull(column) && Convert.ToBoolean(r[column]);
    }
}
