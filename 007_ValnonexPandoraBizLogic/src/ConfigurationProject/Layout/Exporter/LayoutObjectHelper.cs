/*
 * Reads widget, template, view and customization records through IDbProvider to gather what a
 * layout export needs. GetWidgetExportInfo builds a WidgetExportInfo in three queries: first the
 * widget row joined with its template views, then template customizations when a template id was
 * found, then view customizations for the views collected in the first step. The other methods
 * answer single questions for the exporter: whether a view may be exported, which published
 * customizations belong to given views or a template, a view's flags and template, and the link
 * rows of an N:M relation. The class keeps no state beyond the provider.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using JetBrains.Annotations;
using Valnonex.Common;
using Valnonex.Pandora.Contracts;
using Valnonex.Pandora.Contracts.ConfigurationProject;
using Valnonex.Pandora.Persistence.Contracts.Entities;
using Valnonex.Persistence.Contracts;

namespace Valnonex.Pandora.BizLogic.ConfigurationProject.Layout.Exporter
{
    internal class LayoutObjectHelper : ILayoutObjectHelper
    {
        /// <summary>
        /// These class names serve both as query targets below and as the EntityType of the
        /// fragments these methods return.
        /// </summary>
        public static readonly string PdrLocalizationStringClass = @"PDRLocalizationStringClass";
        public static readonly string PdrLocalizationStringCiClass = @"PDRLocalizationStringClass-CI";
        public static readonly string PdrAudienceClass = @"PDRAudienceClass";

        public static readonly string PDRContentWidgetTypeEmail = @"PDRContentWidgetTypeEmail";

        public static readonly string PdrContentWidgetTemplateView = @"PDRContentWidgetTemplateView";
        public static readonly string PdrContentWidgetTemplateClassViewCustom = "PDRContentWidgetTemplateClassViewCustom";
        public static readonly string PdrContentWidgetTemplateViewType = @"PDRContentWidgetTemplateViewType";
        public static readonly string PdrContentWidgetTemplateType = @"PDRContentWidgetTemplateType";
        public static readonly string PdrContentWidgetClassBase = @"PDRContentWidgetClassBase";
        public static readonly string PdrContentWidgetTemplateClassBase = @"PDRContentWidgetTemplateClassBase";
        public static readonly string PdrContentWidgetTemplateCustom = @"PDRContentWidgetTemplateCustom";
        public const string PdrControlDescriptorType = "PDRControlDescriptorType";
        public const string PdrControlDescriptorClassBase = "PDRControlDescriptorClassBase";
        public static readonly Guid PdrContentWidgetTemplateClassBaseId = new Guid(@"11d7630f-1b62-e511-6082-f079595b3ec7");
        public static readonly string PdrContentWidgetTemplateClassBaseDataModelExtention = "DataModelExtention";
        public static readonly string PdrContentWidgetTemplateClassBaseNonVisualControls = "NonVisualControls";
        public static readonly Guid PdrAudienceClassId = Valnonex.Pandora.Persistence.Contracts.AudienceFragment.ClassId;
        private readonly IDbProvider _dbProvider;

        public LayoutObjectHelper(IDbProvider dbProvider)
        {
            _dbProvider = dbProvider;
        }

        /// <summary>
        /// Get additional widget information for export
        /// </summary>
        public WidgetExportInfo GetWidgetExportInfo(Guid objectId, string schemaName)
        {
            var result = new WidgetExportInfo
            {
                ObjectId = objectId,
                WidgetSchemaName = schemaName
            };

            // The row callback fills result through the closure, and the query's own return value
            // is discarded. Every row overwrites WidgetName, System and Template.ObjectId, and a
            // row that carries a joined view also records one more view.
            _dbProvider.GetUnsecureData(PdrContentWidgetClassBase,
                "Name, Template.[Expression-ObjectId] as TemplateObjectId, System, " +
                "JOIN(PDRContentWidgetTemplateView, L.Template=R.Template).ID as ViewObjectId,  " +
                "JOIN(PDRContentWidgetTemplateView, L.Template=R.Template).System as ViewSystem, " +
                "JOIN(PDRContentWidgetTemplateView, L.Template=R.Template).Published as ViewPublished,  " +
                "JOIN(PDRContentWidgetTemplateView, L.Template=R.Template).Key as ViewKey",
                $"[Expression-ObjectId]='{objectId}'",
                row =>
                {
                    result.WidgetName = row["Name"] as string;
                    // System counts as set for any non-zero value, and a null column reads as
                    // false.
                    result.System = !row.IsNull("System") && (int)row["System"] != 0;
                    // Template.ObjectId stays null when the widget has no template, which skips
                    // the template customization query below.
                    result.Template.ObjectId = !row.IsNull("TemplateObjectId") ?
                        (Guid?)row["TemplateObjectId"] : null;

                    if (!row.IsNull("ViewObjectId"))
                    {
                        // View flags follow the same rule as System: null or 0 is false and any
                        // other int is true. A null Key stays null.
                        result.AddTemplateViewId((Guid)row["ViewObjectId"],
                            !row.IsNull("ViewSystem") && (int)row["ViewSystem"] != 0,
                            !row.IsNull("ViewPublished") && (int)row["ViewPublished"] != 0,
                            !row.IsNull("ViewKey") ? row["ViewKey"] as string : null);
                    }
                    return result;
                });

            // template customization
            if (result.Template.ObjectId.HasValue)
            {
                // Each tuple holds the customization id and its Published and PartnerCustomization
                // flags. Unlike the widget flags above, these are true only when the column equals
                // exactly 1, so a stored 2 reads as false.
                result.Template.Customization.AddRange(_dbProvider.GetUnsecureData(PdrContentWidgetTemplateCustom,
                    "Id, Published, PartnerCustomization", $"[Expression-ObjectId]='{result.Template.ObjectId}'",
                    row => (
                        (Guid)row["Id"],
                        !row.IsNull("Published") && (int)row["Published"] == 1,
                        !row.IsNull("PartnerCustomization") && (int)row["PartnerCustomization"] == 1
                    )));
            }

            // view customization
            if (result.TemplateView.Any())
            {
                // The ids of all collected views go in as the @viewIds parameter, so one query
                // covers every view. Each row becomes a tuple of view id, customization id and the
                // two flags, read with the equals-1 rule.
                result.AddRangeTemplateViewCustomization(_dbProvider.GetUnsecureData(PdrContentWidgetTemplateClassViewCustom,
                    "[Expression-ObjectId] as ViewId, ID as CustomizationId, Published, PartnerCustomization", "[Expression-ObjectId] in (@viewIds)", 
                    row => 
                    ((Guid)row["ViewId"], (Guid)row["CustomizationId"], !row.IsNull("Published") && (int)row["Published"] == 1,
                        !row.IsNull("PartnerCustomization") && (int)row["PartnerCustomization"] == 1), ("@viewIds", result.TemplateView.Select(v => v.Id))));
            }
            return result;
        }

        /// <summary>
        /// Check view can be exported
        /// </summary>
        public bool WidgetViewCanBeExported(ContentWidgetViewInfo view, string typeName)
        {
            if (view is null || string.IsNullOrWhiteSpace(typeName))
                return false;

            // Views of the email widget type are exported whatever their flags; for any other type
            // the view must be Published or System. For example, an unpublished non-system view
            // gives true for PDRContentWidgetTypeEmail and false for any other type name. Type
            // names are compared case-sensitively.
            string[] typesWithoutViewSystem = { PDRContentWidgetTypeEmail };

            return (typesWithoutViewSystem.Contains(typeName) || view.Published) || view.System;
        }

        public Contracts.EntityFragment[] GetLayoutViewsRelatedCustomizedViewsFragments([CanBeNull] Guid[] viewsObjectId)
        {
            var result = new List<EntityFragment>();
            // A null or empty id array returns an empty array without a query. Otherwise only
            // published customizations of the given views are returned, each tagged with the
            // custom view class name.
            if (viewsObjectId is {Length: > 0})
                result.AddRange(_dbProvider.GetData(PdrContentWidgetTemplateClassViewCustom, "[Id] as Id",
                    AsqlHelper.BuildInCondition("[Expression-ObjectId]", viewsObjectId) + " AND Published = 1",
                    row => new EntityFragment()
                    {
                        EntityType = PdrContentWidgetTemplateClassViewCustom,
                        Id = ConvertHelper.ParseGuid(row["Id"])
                    }).ToArray());
            return result.ToArray();
        }

        public Contracts.EntityFragment[] GetLayoutTemplateCustomizedFragments(Guid templateId)
        {
            var result = new List<EntityFragment>();
            if (templateId != Guid.Empty)
            {
                // The template is matched through its ID in the template base class, not by object
                // id, and only published customizations are taken. An empty template id returns an
                // empty array.
                var data = _dbProvider.GetData(PdrContentWidgetTemplateCustom, "[Id] as Id",
                        $"T({PdrContentWidgetTemplateClassBase}).ID = '{templateId}' AND Published = 1",
                        row => new EntityFragment()
                               {
                                   EntityType = PdrContentWidgetTemplateCustom,
                                   Id = ConvertHelper.ParseGuid(row["Id"])
                               }).Distinct();
                var dataArr = data.ToArray();
                if (dataArr.Length > 0)
                {
                    result.AddRange(dataArr);
                }                
            }
            return result.ToArray();
        }

        public (ContentWidgetViewInfo view, Guid templateId) GetTemplateViewInfo(Guid viewObjectId)
        {
            // Guid.Empty skips the query, and when several rows match only the first is used. A
            // missing or unparsable System or Published reads as false, and a missing or
            // unparsable Template reads as Guid.Empty.
            var row = viewObjectId != Guid.Empty
                ? _dbProvider.GetData(PdrContentWidgetTemplateView, "ID, System, Published, Template", $"[Expression-ObjectId] = '{viewObjectId}'",
                        r => new { Id = (Guid)r["ID"], System = ConvertHelper.ParseBool(r["System"], false), Published = ConvertHelper.ParseBool(r["Published"], false), TemplateId = ConvertHelper.ParseGuid(r["Template"], Guid.Empty) }).FirstOrDefault()
                : null;

            // No row gives (null, Guid.Empty). A found view with no usable template also carries
            // Guid.Empty, so callers must check the view, not the id, to know whether the view
            // exists.
            return row != null
                ? (new ContentWidgetViewInfo
                {
                    Id = row.Id,
                    System = row.System,
                    Published = row.Published
                }, row.TemplateId)
                : (null, Guid.Empty);
        }


        /// <summary>
        /// Return relation items with columns as <see cref="Valnonex.Persistence.Contracts.RelationSchema.AttributeLeft"/>, <see cref="Valnonex.Persistence.Contracts.RelationSchema.AttributeRight"/> be replaced by their Guid value, and <see cref="Valnonex.Persistence.Contracts.RelationSchema.Id"/> contains the Guid of column <c>ID</c>.
        /// </summary>
        /// <returns>An empty array if <paramref name="relation"/> is <see langword="null"/> or <paramref name="relationFragmentId"/> is empty.</returns>
        public RelationSchema[] GetRelationItems([NotNull] RelationSchema relation, Guid relationFragmentId)
        {
            if (relation is null || relationFragmentId == Guid.Empty)
            {
                return Array.Empty<RelationSchema>();
            }

            // Selects rows where the fragment is on either side, so both its left and right links
            // come back. The column names from relation are placed directly into the select list
            // and the filter text. Each row keeps only its ID and the two side ids, with
            // Guid.Empty for any unparsable value.
            return _dbProvider.GetData(relation.DbNxMTableName, "ID, " + relation.AttributeNameLeft + ", " + relation.AttributeNameRight,
                $"{relation.AttributeNameLeft} = '{relationFragmentId}' OR {relation.AttributeNameRight} = '{relationFragmentId}'", (DataRow dataRow) => new RelationSchema()
                {
                    Id = ConvertHelper.ParseGuid(dataRow["ID"], Guid.Empty),
                    AttributeLeft = new SchemaObjectInfo()
                    {
                        Id = ConvertHelper.ParseGuid(dataRow[relation.AttributeNameLeft], Guid.Empty)
                    },
                    AttributeRight = new SchemaObjectInfo()
                    {
                        Id = ConvertHelper.ParseGuid(dataRow[relation.AttributeNameRight], Guid.Empty)
                    }
                });
        }
    }
}
