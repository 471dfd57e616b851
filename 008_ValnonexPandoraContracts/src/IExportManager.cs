/*
 * Exports entity objects, fragments and relations as results, XML bytes or DataSets, and builds
 * delete packages. An export can run directly, or in two steps: PrepareExportToken takes the same
 * inputs as the direct Export and returns a string, which the token-only Export overload accepts.
 * The ExportXml and ExportToDataSet overloads form ladders that add, in turn, removed data
 * columns, included relations and a project id. Conflict detection and project-related id lookup
 * work on the DataSet and DataTable forms.
 */
using Valnonex.Pandora.Contracts.Entity;
using Valnonex.Pandora.Contracts.ConfigurationProject;
using Valnonex.Pandora.Contracts.DataQuery;
using Valnonex.Pandora.Contracts.DataQuery.Filter;
using Valnonex.Pandora.Contracts.ExportEntity;
using System;
using System.Collections.Generic;
using System.Data;

namespace Valnonex.Pandora.Contracts
{
    public interface IExportManager
    {
        ExportResult Export(ExportData exportData, string userAgent);
        string PrepareExportToken(ExportData exportData, string userAgent);
        /// <summary>
        /// Takes no export data or user agent, only the string that PrepareExportToken returns.
        /// </summary>
        ExportResult Export(string exportToken);
        ExportResult ExportObjectRelations(DataQueryRelationInfo relationInfo, string userAgent);
        ExportResult ExportObjectFragments(ExportFragmentsRequest request, string userAgent);
        /// <summary>
        /// Every overload that takes an EntityObject array also takes loadTemplate. The
        /// fragment-based forms do not.
        /// </summary>
        byte[] ExportXml(EntityObject[] selected, ExportOptions options, bool loadTemplate);
        byte[] ExportXml(EntityObject[] selected, ExportOptions options, bool loadTemplate, string[] removeDataColumns, Dictionary<string, Guid[]> includeRelations);
        byte[] ExportXml(EntityObject[] selected, ExportOptions options, bool loadTemplate, string[] removeDataColumns, Dictionary<string, Guid[]> includeRelations, Guid projectId);
        /// <summary>
        /// Exports chosen fragments of one object. includeRelations maps each string key to an
        /// array of related ids.
        /// </summary>
        byte[] ExportXml(EntityObject entityObject, EntityFragment[] selected, ExportOptions options, Dictionary<string, Guid[]> includeRelations);
        DataSet ExportToDataSet(EntityObject[] selected, ExportOptions options, bool loadTemplate, string[] removeDataColumns, Dictionary<string, Guid[]> includeRelations);
        DataSet ExportToDataSet(EntityObject[] selected, ExportOptions options, bool loadTemplate, string[] removeDataColumns, Dictionary<string, Guid[]> includeRelations, Guid projectId);
        byte[] ExportXml(EntityObject[] selected, ExportOptions options, bool loadTemplate, string[] removeDataColumns);
        byte[] MakeDelete(EntityObject[] selectedObjects);
        byte[] MakeDeleteFragments(EntityObject[] selectedObjects);
        byte[] MakeDeleteFragments(EntityObject entityObject, EntityFragment[] selectedFragments, Dictionary<string, Guid[]> includeRelations);
        DataSet ExportToDataSet(EntityFragment[] fragments, ExportOptions exportOptions);
        byte[] ExportXml(EntityFragment[] fragments);
        byte[] ExportXml(EntityFragment[] fragments, ExportOptions options);
        byte[] ExportXml(EntityFragment[] fragments, ExportOptions options, string[] removeDataColumns);

        /// <summary>
        /// Задается значительно раньше, чем Export - текущие условия - чтение из базы, Export исключительно в другом потоке (например воркфлоу)
        /// </summary>
        bool CustomizationProjectContext { get; set; }

        /// <summary>
        /// Returns ExternalReference items, the same element type
        /// IConfigurationProjectService.GetConflicts yields for a project.
        /// </summary>
        IEnumerable<Export.ExternalReference> DetectConflicts(DataSet ds, Guid projectObjectId, IConfigurationProjectChange change);

        /// <summary>
        /// Get a serializable filter with parameters, what can be placed in data_qry_filter node in DataQuery.defn for example
        /// </summary>
        /// <param name="filterExpression">filter expression for what a parametrized and parameter filters should be created</param>
        /// <returns>serializable parametrized filter</returns>
        string GetParameterizedFilter(DataQueryFilterExpression filterExpression);

        /// <summary>
        /// Reads project-related ids from a single DataTable, for example one table of a DataSet
        /// produced by ExportToDataSet.
        /// </summary>
        IEnumerable<Guid> GetProjectRelatedGuids(DataTable table);
    }
}
