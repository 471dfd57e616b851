/*
 * Reads and writes content widget templates, keyed by the template object's ID. GetTemplate
 * assembles one template from several queries: its class row, the widget that points at it, its
 * views ordered by Position, and both kinds of customizations ordered by Order. Create adds the
 * type row when it is missing, then a class row whose ID equals the object ID. AddNewTemplate
 * calls Create with a fresh ID and then stores the data model extensions. Update rewrites the
 * layout and extension columns, then deletes customizations before it inserts or replaces the
 * rest. Private helpers map NULL cells to Guid.Empty, 0, false or a null layout.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Valnonex.Common.Json;
using Valnonex.Pandora.Contracts;
using Valnonex.Pandora.Persistence.Contracts;
using Valnonex.Persistence.Contracts;

namespace Valnonex.Pandora.Persistence
{
    /// <summary>
    /// Templates of content widgets: a template object (type PDRContentWidgetTemplateType) with its row in
    /// PDRContentWidgetTemplateClassBase (NonVisualControls as layout JSON, DataModelExtensions JSON), its views
    /// (objects with a PDRContentWidgetTemplateViewClassBase row naming the template object, layout JSON in Content),
    /// template customizations (PDRContentWidgetTemplateCustom rows of the template object) and view
    /// customizations (PDRContentWidgetTemplateViewCustomClass rows naming the view and the template).
    /// </summary>
    public partial class ContentWidgetTemplateRepository : RepositoryBase, IContentWidgetTemplateRepository
    {
        /// <summary>
        /// Class table holding the layout JSON (NonVisualControls) and the extension JSON; every
        /// lookup matches on its [Expression-ObjectID].
        /// </summary>
        private const string TemplateClass = "PDRContentWidgetTemplateClassBase";
        /// <summary>
        /// Type table keyed by the object ID; Create inserts here before the class row.
        /// </summary>
        private const string TemplateType = "PDRContentWidgetTemplateType";

        public ContentWidgetTemplateRepository(IDbProvider dbProvider) : base(dbProvider)
        {
        }

        /// <summary>
        /// Returns null when no class row has this object ID; otherwise all parts are read with the
        /// same id parameter. TemplateId comes from the class row's ID, which Create sets equal to
        /// the object ID.
        /// </summary>
        public ContentWidgetTemplateInfo GetTemplate(Guid id)
        {
            // If several class rows share the object ID, only the first returned is used.
            var row = Sql($"SELECT ID, NonVisualControls, DataModelExtensions FROM {TemplateClass} WHERE [Expression-ObjectID] = @id", ("@id", id)).Rows.Cast<DataRow>().FirstOrDefault();
            if (row == null) return null;
            // Only the first widget whose Template column names this template is reported.
            // WidgetId stays Guid.Empty when none does, e.g. after Create and before
            // LinkTemplateToWidget.
            var widget = Sql("SELECT ID FROM PDRContentWidgetClassBase WHERE Template = @id", ("@id", id)).Rows.Cast<DataRow>().FirstOrDefault();
            // NULL cells map differently by field. A view's Owner and a view customization's
            // Position stay null. A template customization's Owner becomes Guid.Empty, and NULL
            // numbers become 0.
            return new ContentWidgetTemplateInfo
            {
                Id = id,
                TemplateId = GuidOf(row, "ID"),
                WidgetId = widget == null ? Guid.Empty : GuidOf(widget, "ID"),
                NonVisualControls = Layout(row["NonVisualControls"] as string),
                DataModelExtensions = row["DataModelExtensions"] as string,
                Views = Sql("SELECT [Expression-ObjectID] AS ID, Title, Header, Description, Type, Position, [Key], System, Owner, Published, Content " +
                            "FROM PDRContentWidgetTemplateViewClassBase WHERE Template = @id ORDER BY Position", ("@id", id)).Rows.Cast<DataRow>()
                    .Select(v => new ContentWidgetViewInfo
                    {
                        Id = GuidOf(v, "ID"), Title = v["Title"] as string, Header = v["Header"] as string, Description = v["Description"] as string,
                        Type = IntOf(v, "Type"), Position = IntOf(v, "Position"), Key = v["Key"] as string, System = FlagOf(v, "System"),
                        Owner = v.IsNull("Owner") ? (Guid?)null : GuidOf(v, "Owner"), Published = FlagOf(v, "Published"), Template = Layout(v["Content"] as string),
                    }).ToArray(),
                TemplateCustomizations = Sql("SELECT ID, NonVisualControlsDiff, DataModelExtentionDiff, Published, Owner, [Order], PartnerCustomization " +
                                             "FROM PDRContentWidgetTemplateCustom WHERE [Expression-ObjectID] = @id ORDER BY [Order]", ("@id", id)).Rows.Cast<DataRow>()
                    .Select(c => new TemplateCustomization
                    {
                        Id = GuidOf(c, "ID"), NonVisualControlsDiff = c["NonVisualControlsDiff"] as string, DataModelExtentionDiff = c["DataModelExtentionDiff"] as string,
                        Published = FlagOf(c, "Published"), Owner = GuidOf(c, "Owner"), Order = IntOf(c, "Order"), PartnerCustomization = FlagOf(c, "PartnerCustomization"),
                    }).ToArray(),
                Customizations = Sql("SELECT ID, [View], TemplateDiff, DataModelExtentionDiff, Published, Owner, Position, [Order], PartnerCustomization " +
                                     "FROM PDRContentWidgetTemplateViewCustomClass WHERE Template = @id ORDER BY [Order]", ("@id", id)).Rows.Cast<DataRow>()
                    .Select(c => new TemplateViewCustomization
                    {
                        Id = GuidOf(c, "ID"), ViewId = GuidOf(c, "View"), TemplateId = id, TemplateDiff = c["TemplateDiff"] as string,
                        DataModelExtentionDiff = c["DataModelExtentionDiff"] as string, Published = FlagOf(c, "Published"), Owner = GuidOf(c, "Owner"),
                        Position = c.IsNull("Position") ? (int?)null : IntOf(c, "Position"), Order = IntOf(c, "Order"), PartnerCustomization = FlagOf(c, "PartnerCustomization"),
                    }).ToArray(),
            };
        }

        /// <summary>Adds the template row of a template object that has none (the main fragment gets the object's ID).</summary>
        public ContentWidgetTemplateInfo Create(Guid objectId)
        {
            // The type row is inserted only when COUNT(1) is zero, so an object that already has
            // its type row gets just the class row. The `is var n` pattern always matches and only
            // binds the scalar.
            if (Sql($"SELECT COUNT(1) FROM [{TemplateType}] WHERE ID = @id", ("@id", objectId)).Rows[0][0] is var n && Convert.ToInt32(n) == 0)
                Sql($"INSERT INTO [{TemplateType}] (ID) VALUES (@id)", ("@id", objectId));
            // Both keys get objectId. Layout and extension columns stay NULL, so GetTemplate
            // reports null for both until Update or UpdateDataModelExtensions writes them.
            Sql($"INSERT INTO {TemplateClass} (ID, [Expression-ObjectID]) VALUES (@id, @id)", ("@id", objectId));
            // The returned info carries only the two IDs; views and customizations are left unset.
            return new ContentWidgetTemplateInfo { Id = objectId, TemplateId = objectId };
        }

        /// <summary>
        /// Sets the widget row's Template column, the column GetTemplate searches to fill WidgetId.
        /// An unknown widget ID changes no row.
        /// </summary>
        public void LinkTemplateToWidget(Guid widgetId, Guid templateId) =>
            Sql("UPDATE PDRContentWidgetClassBase SET Template = @template WHERE ID = @id", ("@template", templateId), ("@id", widgetId));

        /// <summary>Writes the template row and its template customizations.</summary>
        public void Update(UpdateTemplateInfo updateInfo)
        {
            // Matched by object ID, so nothing is written if Create has not run for
            // updateInfo.ObjectId.
            Sql($"UPDATE {TemplateClass} SET NonVisualControls = @n, DataModelExtensions = @d WHERE [Expression-ObjectID] = @id",
                ("@n", updateInfo.NonVisualControls), ("@d", updateInfo.DataModelExtensions), ("@id", updateInfo.ObjectId));
            var customizations = updateInfo.TemplateCustomizations;
            // Deletes run before the add/update loop. A null TemplateCustomizations or a null list
            // counts as empty.
            foreach (var c in customizations?.ForDelete ?? new List<TemplateCustomization>())
                Sql("DELETE FROM PDRContentWidgetTemplateCustom WHERE ID = @id", ("@id", c.Id));
            // Added and updated items share one statement. INSERT OR REPLACE writes a new row, or
            // replaces the row whose key conflicts with the given ID.
            foreach (var c in (customizations?.ForAdd ?? new List<TemplateCustomization>()).Concat(customizations?.ForUpdate ?? new List<TemplateCustomization>()))
            {
                // An empty ID is replaced by a new GUID on the caller's object, so the caller sees
                // the stored ID afterwards.
                if (c.Id == Guid.Empty) c.Id = Guid.NewGuid();
                // Every row is tied to updateInfo.ObjectId, whatever template the customization
                // object came from.
                Sql("INSERT OR REPLACE INTO PDRContentWidgetTemplateCustom (ID, [Expression-ObjectID], NonVisualControlsDiff, DataModelExtentionDiff, Published, Owner, [Order], PartnerCustomization) " +
                    "VALUES (@id, @t, @n, @d, @p, @o, @order, @partner)", ("@id", c.Id), ("@t", updateInfo.ObjectId), ("@n", c.NonVisualControlsDiff), ("@d", c.DataModelExtentionDiff),
                    ("@p", c.Published), ("@o", c.Owner), ("@order", c.Order), ("@partner", c.PartnerCustomization));
            }
        }

        /// <summary>
        /// Creates a template under a new random object ID and stores the extension JSON on its
        /// class row; returns that object ID.
        /// </summary>
        public Guid AddNewTemplate(string dataModelExtension)
        {
            var id = Create(Guid.NewGuid()).Id;
            UpdateDataModelExtensions(id, dataModelExtension);
            return id;
        }

        /// <summary>
        /// Returns null both when no class row exists and when the column is NULL.
        /// </summary>
        public string GetDataModelExtensions(Guid templateId) =>
            Sql($"SELECT DataModelExtensions FROM {TemplateClass} WHERE [Expression-ObjectID] = @id", ("@id", templateId)).Rows.Cast<DataRow>().FirstOrDefault()?["DataModelExtensions"] as string;

        /// <summary>
        /// Has no effect when no class row has this object ID.
        /// </summary>
        public void UpdateDataModelExtensions(Guid templateId, string dataModelExtensions) =>
            Sql($"UPDATE {TemplateClass} SET DataModelExtensions = @d WHERE [Expression-ObjectID] = @id", ("@d", dataModelExtensions), ("@id", templateId));

        /// <summary>
        /// Null or empty text gives a null layout without attempting deserialization.
        /// </summary>
        private static LayoutItem Layout(string json) => string.IsNullOrEmpty(json) ? null : JsonExtensions.FromJson<LayoutItem>(json);

        /// <summary>
        /// NULL becomes Guid.Empty, and a cell already typed as Guid is used as is. Other values
        /// are parsed from their text, and Guid.Parse throws on text that is not a GUID.
        /// </summary>
        private static Guid GuidOf(DataRow r, string column) => r.IsNull(column) ? Guid.Empty : r[column] is Guid g ? g : Guid.Parse(r[column].ToString());

        /// <summary>
        /// NULL becomes 0; other values go through Convert.ToInt32.
        /// </summary>
        private static int IntOf(DataRow r, string column) => r.IsNull(column) ? 0 : Convert.ToInt32(r[column]);

        /// <summary>
        /// NULL reads as false; other values go through Convert.ToBoolean.
        /// </summary>
        private static bool FlagOf(DataRow r, string column) => !r.IsNull(column) && Convert.ToBoolean(r[column]);
    }
}
