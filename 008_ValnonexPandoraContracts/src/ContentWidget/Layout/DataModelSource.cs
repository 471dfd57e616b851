/*
 * Settings for one data source in a layout data model: its identity, how and where data is
 * fetched, refresh and load behaviour, save hooks, and filtering options. It implements
 * IDataModelItem and holds plain settable values with no logic.
 */
using System;
using System.ComponentModel;

namespace Valnonex.Pandora.Contracts.ContentWidget.Layout
{
    public class DataModelSource : IDataModelItem
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public Guid OperationId { get; set; }
        public Guid WorkflowId { get; set; }

        public int Direction { get; set; }
        public string BaseUrl { get; set; }
        /// <summary>
        /// DefaultValue(0) is metadata only, so an unset RefreshInterval is null, not 0.
        /// </summary>
        [DefaultValue(0)]
        public int? RefreshInterval { get; set; }
        public bool Reloadable { get; set; }
        public bool LoadOnInit { get; set; }
        public string Path { get; set; }
        public string RelativePath { get; set; }
        public string HttpMethod { get; set; }
        public string EntityName { get; set; }
        public Guid DataQueryId { get; set; }
        public string DataDefinition { get; set; }
        public bool IsArray { get; set; }
        public bool RewriteResponse { get; set; }
        public bool OnSaving { get; set; }
        public bool OnSaved { get; set; }
        public bool Download { get; set; }
        public string Filter { get; set; }
        public string FilterExpression { get; set; }
        public bool AllowUnsafeFilter { get; set; }
    }
}
