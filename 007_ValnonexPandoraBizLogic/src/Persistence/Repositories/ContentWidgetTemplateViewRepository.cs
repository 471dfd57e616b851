/*
 * Applies the view part of a template update. Deleted views lose their customizations, then their
 * class row, then their type row. Added views get a type row and a class row pointing at
 * updateInfo.ObjectId before their columns are written; updated views are only written. Write
 * overwrites every column of the class row. When the view carries customization lists, Write
 * deletes first and then inserts or replaces, storing each customization under the template being
 * updated.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Valnonex.Common.Json;
using Valnonex.Pandora.BizLogic.ContentWidget.Customization;
using Valnonex.Pandora.Contracts;
using Valnonex.Pandora.Persistence.Contracts;
using Valnonex.Persistence.Contracts;

namespace Valnonex.Pandora.Persistence
{
    /// <summary>
    /// Views of templates: objects of type PDRContentWidgetTemplateViewType with a PDRContentWidgetTemplateViewClassBase
    /// row (main fragment = object ID) naming the template object; their customizations in PDRContentWidgetTemplateViewCustomClass.
    /// </summary>
    public class ContentWidgetTemplateViewRepository : RepositoryBase, IContentWidgetTemplateViewRepository
    {
        private const string ViewClass = "PDRContentWidgetTemplateViewClassBase";

        public ContentWidgetTemplateViewRepository(IDbProvider dbProvider) : base(dbProvider)
        {
        }

        /// <summary>
        /// updateInfo.Views is dereferenced without a null check, so it must be set; each of its
        /// lists may be null and then counts as empty.
        /// </summary>
        public void UpdateViews(UpdateTemplateInfo updateInfo)
        {
            var views = updateInfo.Views;
            foreach (var view in views.ForDelete ?? new List<ContentWidgetViewInfo>())
            {
                // Customization rows go first, then the class row, and the type row last, the
                // reverse of the insert order below.
                Sql("DELETE FROM PDRContentWidgetTemplateViewCustomClass WHERE [View] = @id", ("@id", view.Id));
                Sql($"DELETE FROM {ViewClass} WHERE [Expression-ObjectID] = @id", ("@id", view.Id));
                Sql("DELETE FROM PDRContentWidgetTemplateViewType WHERE ID = @id", ("@id", view.Id));
            }
            foreach (var view in views.ForAdd ?? new List<ContentWidgetViewInfo>())
            {
                // An empty ID gets a new GUID, written back onto the caller's view. The type row
                // ID and both class row keys use that GUID.
                if (view.Id == Guid.Empty) view.Id = Guid.NewGuid();
                Sql("INSERT INTO PDRContentWidgetTemplateViewType (ID) VALUES (@id)", ("@id", view.Id));
                // Only the keys and the template are inserted. Write then fills the other columns
                // by object ID, so this insert must come first.
                Sql($"INSERT INTO {ViewClass} (ID, [Expression-ObjectID], Template) VALUES (@id, @id, @template)", ("@id", view.Id), ("@template", updateInfo.ObjectId));
                Write(view, updateInfo.ObjectId);
            }
            foreach (var view in views.ForUpdate ?? new List<ContentWidgetViewInfo>())
            {
                Write(view, updateInfo.ObjectId);
            }
        }

        /// <summary>Writes the view's row and its customizations (kept with the template being updated).</summary>
        private void Write(ContentWidgetViewInfo view, Guid templateId)
        {
            // Every column is overwritten, so a null Title or Template in the input clears the
            // stored value; Template is stored as JSON, or NULL when absent.
            Sql($"UPDATE {ViewClass} SET Title = @title, Header = @header, Description = @description, Type = @type, Position = @position, [Key] = @key, " +
                "System = @system, Owner = @owner, Published = @published, Content = @content WHERE [Expression-ObjectID] = @id",
                ("@title", view.Title), ("@header", view.Header), ("@description", view.Description), ("@type", view.Type), ("@position", view.Position), ("@key", view.Key),
                ("@system", view.System), ("@owner", view.Owner), ("@published", view.Published), ("@content", view.Template?.ToJson()), ("@id", view.Id));
            // Only views passed as UpdateTemplateViewInfo carry customizations; other views stop
            // after the row update.
            var customizations = (view as UpdateTemplateViewInfo)?.TemplateViewCustomizations;
            if (customizations == null) return;
            foreach (var c in customizations.ForDelete ?? new List<TemplateViewCustomization>())
                Sql("DELETE FROM PDRContentWidgetTemplateViewCustomClass WHERE ID = @id", ("@id", c.Id));
            foreach (var c in (customizations.ForAdd ?? new List<TemplateViewCustomization>()).Concat(customizations.ForUpdate ?? new List<TemplateViewCustomization>()))
            {
                // An empty ID is replaced by a new GUID on the caller's customization object
                // before it is written.
                if (c.Id == Guid.Empty) c.Id = Guid.NewGuid();
                // @view fills both [Expression-ObjectID] and [View], and Template takes the
                // templateId passed to Write, not a value from the customization. A row whose key
                // conflicts is replaced.
                Sql("INSERT OR REPLACE INTO PDRContentWidgetTemplateViewCustomClass (ID, [Expression-ObjectID], [View], Template, TemplateDiff, DataModelExtentionDiff, Published, Owner, Position, [Order], PartnerCustomization) " +
                    "VALUES (@id, @view, @view, @template, @diff, @dm, @published, @owner, @position, @order, @partner)",
                    ("@id", c.Id), ("@view", view.Id), ("@template", templateId), ("@diff", c.TemplateDiff), ("@dm", c.DataModelExtentionDiff), ("@published", c.Published),
                    ("@owner", c.Owner), ("@position", c.Position), ("@order", c.Order), ("@partner", c.PartnerCustomization));
            }
        }
    }
}
