using Valnonex.Pandora.Contracts.DataQuery;
using System;

namespace Valnonex.Pandora.Contracts.Entity
{
    /// <summary>
    /// Export request. ExportFormatType is a plain int, so an unknown value is not rejected here.
    /// Objects and SelectedObjects carry the same documentation but are separate arrays, and either
    /// may be null. Filters holds ids of query filters, while ActiveFilter is the whole toolbar
    /// filter group. Columns and OrderBy are raw strings that are not parsed here. ClientTimeOffset
    /// and StructureNodeId are nullable, so null means the client sent no value.
    /// </summary>
    public class ExportData
    {
        /// <summary>
        /// Gets or sets a value of the ExportFormatTypes to determine the type of the content will be exported
        /// </summary>
        public int ExportFormatType { get; set; }

        /// <summary>
        /// Gets or sets a value of the export all rows, which specify user choice.
        /// </summary>
        public Boolean ExportAllRows { get; set; }

        /// <summary>
        /// Gets or sets a value indicates that what value user has selected for 
        /// exporting Many to Many relations in excel or xml
        /// </summary>
        public Boolean ExportMnRelations { get; set; }

        /// <summary>
        /// Gets or sets a value the unique id of the DatasetView
        /// </summary>
        public Guid DatasetViewId { get; set; }

        /// <summary>
        /// Gets or sets a value unique id of the object that is being exported, 
        /// if data is exported from popupview
        /// </summary>
        public EntityObject[] Objects { get; set; }

        /// <summary>
        /// Gets or sets a value unique id of the object that is being exported, 
        /// if data is exported from popupview
        /// </summary>
        public EntityObject[] SelectedObjects { get; set; }


        /// <summary>
        /// Gets or sets a QueryFilterGroup selected from the ui ToolBar filter drodown list
        /// </summary>
        public QueryFilterGroup ActiveFilter { get; set; }
       
        /// <summary>
        /// Gets or sets a value of the selected query filters (Advance filters on popupview)
        /// </summary>
        public Guid[] Filters { get; set; }

        /// <summary>
        /// Gets or sets selected colums to export, if exported from the data warehouse and structure manager
        /// </summary>
        public string Columns { get; set; }

        /// <summary>
        /// esc(SortOrder)
        /// </summary>
        public string OrderBy { get; set; }

        /// <summary>
        /// Gets or sets the keyword entered in the popupview to perform search 
        /// while exporting
        /// </summary>
        public string Keyword { get; set; }

        /// <summary>
        /// Gets or sets a value of the node id as the node has selected, if export from dataset view
        /// </summary>
        public Guid? StructureNodeId { get; set; }

        /// <summary>
        /// Timezone offset
        /// </summary>
        public int? ClientTimeOffset { get; set; }
    }
}
