/*
 * Declares the layout export contract. The Generate methods build LayoutChangeData for created,
 * merged, updated or uninstalled layout objects, views, fragments and audiences.
 * ExportLayoutChanges turns any such data into script results. IsAllowedToCreate and
 * FilterAllowedViewsToCreate decide what may be created at all.
 */
using System;
using System.Collections.Generic;
using Valnonex.Pandora.BizLogic.ConfigurationProject.ScriptGeneration;
using Valnonex.Pandora.Contracts;

namespace Valnonex.Pandora.BizLogic.ConfigurationProject.Layout.Exporter
{
    public interface ILayoutExporter
    {
        /// <summary>
        /// In the implementation shown, nested lists are flattened, so results come out in the
        /// order of their changes.
        /// </summary>
        IEnumerable<GenerateScriptResultBase> ExportLayoutChanges(LayoutChangeData change);
        bool IsAllowedToCreate(bool system);
        LayoutChangeData GenerateCreateLayoutObjectChange(IEnumerable<Guid> objectIds, string typeName, WidgetExportInfo widgetInfo);
        LayoutChangeData GenerateFullExportLayoutChange(IEnumerable<Guid> objectIds, string typeName, WidgetExportInfo widgetInfo);
        IEnumerable<LayoutChangeData> GenerateUpdatePropertiesChange(ConfigurationProjectLayoutChange change, ConfigurationProjectChangeDetails[] details);
        /// <summary>
        /// The uninstall methods shown return a list that can hold no changes, not null.
        /// </summary>
        LayoutChangeDataList GenerateUpdatePropertiesUninstallScript(ConfigurationProjectLayoutChange change, ConfigurationProjectChangeDetails[] details);
        (Guid id, string schemaName)[] FilterAllowedViewsToCreate((Guid id, string schemaName)[] views, WidgetExportInfo widgetInfo);
        LayoutChangeDataList GenerateUpdateViewChange(Guid[] viewIds);
        LayoutChangeDataList GenerateUpdateChangeForViewUninstall(Guid[] viewIds);
        LayoutChangeData GenerateCreateFragmentsChange(EntityFragment[] fragments);
        IEnumerable<LayoutChangeData> GenerateUpdateAudienceChange(ConfigurationProjectLayoutChange change);
    }
}
