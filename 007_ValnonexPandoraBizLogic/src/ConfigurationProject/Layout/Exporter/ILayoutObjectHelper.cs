/*
 * Declares the lookups the layout exporter needs about widgets: an object's export rules, whether
 * a view may be exported, customized fragments of views or of a template, a view's template, and
 * relation items.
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
    public interface ILayoutObjectHelper
    {
        WidgetExportInfo GetWidgetExportInfo(Guid objectId, string schemaName);
        bool WidgetViewCanBeExported(ContentWidgetViewInfo view, string typeName);
        /// <summary>
        /// LayoutExporter passes view IDs here and treats a null result as having no fragments.
        /// </summary>
        Contracts.EntityFragment[] GetLayoutViewsRelatedCustomizedViewsFragments([CanBeNull] Guid[] viewsObjectId);
        Contracts.EntityFragment[] GetLayoutTemplateCustomizedFragments(Guid templateId);
        (ContentWidgetViewInfo view, Guid templateId) GetTemplateViewInfo(Guid viewObjectId);
        RelationSchema[] GetRelationItems([NotNull] RelationSchema relation, Guid relationFragmentId);
    }
}
