using System;
using System.IO;
using System.Data;
using System.Collections.Generic;

namespace Valnonex.Pandora.Contracts.ConfigurationProject
{
    /// <summary>
    /// Exports objects and fragments of a type to a stream, with a callback that can alter the
    /// DataSet before it is written.
    /// </summary>
    public interface IGenericDataExporter
    {
        /// <summary>
        /// Each fragment tuple names a class table, columns left out of the export, a filter on its
        /// rows and the n:m relations exported with it.
        /// </summary>
        void ExportObject(Stream output, string typeName, IEnumerable<Guid> objectIds, IEnumerable<(string tableName, string[] excludedColumns, string whereExpression, string[] includedN2MRelations)> fragments, Action<DataSet> beforeOutput);

        /// <summary>
        /// Overload taking fragment options as typed objects instead of tuples.
        /// </summary>
        void ExportObject(Stream output, string typeName, IEnumerable<Guid> objectIds, ObjectExportOptions[] fragments, Action<DataSet> beforeOutput);

        /// <summary>
        /// Builds the DataSet without writing it, so a caller can change it and then pass it to
        /// ExportDataToStream.
        /// </summary>
        DataSet PrepareExportObject(string typeName, IEnumerable<Guid> objectIds, ObjectExportOptions[] fragments);

        void ExportDataToStream(Stream output, DataSet set);

        /// <summary>
        /// allCultures exports every culture's rows; additionalWhere narrows the rows and
        /// includedNmRelations names the many-to-many relations to include.
        /// </summary>
        void ExportFragments(Stream output, IEnumerable<Guid> fragmentIds, string tableName, bool allCultures, IEnumerable<string> excludedColumns, string additionalWhere, IEnumerable<string> includedNmRelations, Action<DataSet> beforeOutput);
    }
}
