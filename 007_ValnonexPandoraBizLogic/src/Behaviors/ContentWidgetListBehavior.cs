/*
 * Validates a list widget before it is saved and tidies up the records that refer to it. The save
 * checks run in a fixed order: the name is set and not used by another widget, the default view
 * matches the template, the linked data query agrees with the entity class, the data definition
 * and configuration item are set, the filter expression is valid and at least one view is on. Any
 * failed check throws a PandoraException. After the checks pass, filter rows tied to a different
 * data query are detached. On removal, navigation items that point at this widget are switched to
 * another implementation type.
 */
using System;
using Valnonex.Hosting.Contracts;
using Valnonex.Common;
using Valnonex.Persistence.Contracts;
using Valnonex.Pandora.Contracts;
using Valnonex.Pandora.Persistence.Contracts;
using System.Linq;

namespace Valnonex.Pandora.BizLogic.Behaviors
{
    public class ContentWidgetListBehavior : ContentWidgetBaseBehavior<ContentWidgetListRecord>
    {
        public ContentWidgetListBehavior(IDependencyResolver resolver) : base(resolver)
        {
        }

        public override void OnSaving(ContentWidgetListRecord dbRecord, BehaviorActionContext context)
        {
            // The base checks run first, so a failure there stops the save before any of the
            // checks or updates below.
            base.OnSaving(dbRecord, context);

            var baseFragment = dbRecord.ContentWidgetBase;
            var listFragment = dbRecord.ContentWidgetList;

            if (string.IsNullOrEmpty(baseFragment.Name))
            {
                throw new PandoraException(true, "NameNotSet", "`Name` not set.");
            }

            var dbProvider = DependencyResolver.Get<IDbProvider>();

            // The selector `r => true` gives one true for each row that has the same name on a
            // different object, and FirstOrDefault turns no rows into false. Single quotes are
            // doubled so the name stays a literal: a name like it's becomes 'it''s' in the
            // condition.
            var nameIsBusy = dbProvider.GetUnsecureData<bool>("PDRContentWidgetClassBase", "Name as Name",
                    $"Name = '{baseFragment.Name.Replace("'", "''")}' AND [Expression-ObjectID] <> '{dbRecord.Id}'",
                    r => true)
                .FirstOrDefault();

            if (nameIsBusy)
            {
                throw new PandoraException(true, "NameIsBusy", "'Name' = '{0}' is busy.", baseFragment.Name);
            }

            // Grid, Calendar and Tile are accepted without a lookup, and so is any value while
            // modifying. For example, a DefaultView of 5 on a new record passes only if this
            // widget's template has a template view of type 5. In that case DefaultView is set to
            // the value found, which equals the one queried.
            if (listFragment.DefaultView != (int)ContentWidgetType.Grid &&
                listFragment.DefaultView != (int)ContentWidgetType.Calendar &&
                listFragment.DefaultView != (int)ContentWidgetType.Tile &&
                context.Action != BehaviorAction.Modifying)
            {
                var allowedTypes = dbProvider.GetUnsecureData<int>("PDRContentWidgetTemplateView",
                    "Type as type",
                    $"Type = {listFragment.DefaultView} AND Exists(SubQuery(PDRContentWidgetClassBase as w, w.ID, " +
                    $"w.Template = base.Template AND w.[Expression-ObjectID] = '{dbRecord.Id}'))",
                    r => (int)r[0]);

                if (allowedTypes.Length != 0)
                    listFragment.DefaultView = allowedTypes.FirstOrDefault();
                else
                    throw new PandoraException("IncorrectTemplate", "Incorrect template for default view.");
            }

            var schemaService = DependencyResolver.Get<ISchemaService>();

            // An empty DataQuery skips this block. Otherwise the query row is read by its ID, and
            // the code takes the first row or null.
            if (listFragment.DataQuery != Guid.Empty)
            {
                var dataQuery = dbProvider.GetUnsecureData("PDRDataQueryClassBase", "SchemaClassName, Operation, SQLQuery", $"ID = '{listFragment.DataQuery}'").Rows.Cast<System.Data.DataRow>()
                    .FirstOrDefault();

                // A data query with an Operation or an SQLQuery ends OnSaving here. The name and
                // view checks above have already run, but the later checks and the DatasetView
                // cleanup do not run.
                if (!string.IsNullOrEmpty(dataQuery?["Operation"].ToString()) ||
                    !string.IsNullOrEmpty(dataQuery?["SQLQuery"].ToString()))
                {
                    return;
                }

                // An unknown data query id (null row) and a SchemaClassName that differs from
                // EntityClass both throw the same error.
                if (dataQuery == null || dataQuery["SchemaClassName"].ToString() != listFragment.EntityClass)
                {
                    throw new PandoraException("ColumnsSettingsDiffers",
                        "`Data Definition` in `Columns Settings` differs from selected `Data Definition`.");
                }
            }

            if (string.IsNullOrEmpty(listFragment.SchemaTypes))
            {
                throw new PandoraException("DataDefinitionNotSet", "`Data Definition` not set.");
            }

            if (string.IsNullOrEmpty(listFragment.EntityClass))
            {
                throw new PandoraException("ConfigurationItemNotSet", "`Configuration Item` not set.");
            }

            if (!string.IsNullOrEmpty(listFragment.FilterExpression))
            {
                var validationResult = schemaService.ValidateCondition(listFragment.EntityClass, listFragment.FilterExpression);
                // An invalid result throws only when it carries an error message; an invalid
                // result with an empty message lets the save go on.
                if (validationResult.IsValid == false)
                {
                    if (!string.IsNullOrEmpty(validationResult.ErrorMessage))
                    {
                        throw new PandoraException("FilterExpressionIsNotValid", "Filter Expression is not valid: {0}", validationResult.ErrorMessage);
                    }
                }
            }


            if (!listFragment.GridViewEnabled &&
                !listFragment.CalendarViewEnabled &&
                !listFragment.TileViewEnabled &&
                !listFragment.ListViewEnabled &&
                !listFragment.BoardViewEnabled)
            {
                throw new PandoraException("OneViewMustBeSelected", "At least one view must be selected.");
            }

            // Clears DatasetView on filter rows that point at this list but belong to another data
            // query. Rows for the current DataQuery keep their link.
            dbProvider.Update("PDRDataQueryFilterClassBase", "DatasetView",
                "NULL as DatasetView",
                $"DatasetView = '{listFragment.Id}' AND DataQuery <> '{listFragment.DataQuery}'");
        }

        public override void OnRemoving(ContentWidgetListRecord dbRecord, BehaviorActionContext context)
        {
            base.OnRemoving(dbRecord, context);

            // The base helper is given the column value ImplementationType = 'N' for navigation
            // items whose Widget is this widget's base id and whose type is currently 'D'.
            UpdateReferencingEntityTable("PDRNavigationItemType", "PDRNavigationItemClassBase",
                new System.Collections.Generic.Dictionary<string, object>
                {
                    {"ImplementationType", "N"}
                }, $"Widget = '{dbRecord.ContentWidgetBase.Id}' AND ImplementationType = 'D'");
        }
    }
}
