/*
 * Loads the catalogue of flow actions with their properties, reads localization for both classes,
 * and resolves ids of XAML and binary components. GetActions runs two queries, properties first,
 * and joins them in memory on the owning action's object id. The component lookups accept either a
 * row ID or an object id, because their condition matches both columns.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Valnonex.Common;
using Valnonex.Common.Extensions;
using Valnonex.DWP.Workflows.Contracts.DataContracts.Actions;
using Valnonex.DWP.Workflows.Contracts.Persistence;
using Valnonex.Pandora.Contracts.Internationalization;
using Valnonex.Persistence.Contracts;

namespace Valnonex.DWP.Workflows.Persistence
{
    /// <summary>
    /// The workflow steps and triggers (class DWPWorkflowActionClassBase) with their properties
    /// (multi-fragment class DWPWorkflowActionClassProperty, ordered by Position).
    /// </summary>
    public class FlowActionRepository : IFlowActionRepository
    {
        /// <summary>
        /// Table of the action header rows; also the class whose localization
        /// GetActionsSchemaLocalization reads.
        /// </summary>
        private const string ActionClass = "DWPWorkflowActionClassBase";
        private const string PropertyClass = "DWPWorkflowActionClassProperty";
        private readonly IDbProvider _dbProvider;

        public FlowActionRepository(IDbProvider dbProvider)
        {
            _dbProvider = dbProvider;
        }

        public FlowActionInfo[] GetActions()
        {
            // Properties are read first and indexed by the object id of their owning action, with
            // Position kept beside each for sorting later. Name and TechnicalName both take the
            // TechnicalName column, and null flags read as false.
            var properties = _dbProvider.GetUnsecureData(PropertyClass,
                    "ID, [Expression-ObjectID] AS ActionId, TechnicalName, Title, EditorTitle, Description, DataType, Editor, EditorConfig, RequiredGroup, Required, Hidden, IsOutput, IsCi, IsMultiple, EntityName, TakeCiFromProperty, Position",
                    (string)null, r => (ActionId: r.GetField<Guid>("ActionId"), Position: r.GetField("Position", 0), Property: new FlowActionPropertyInfo
                    {
                        Id = r.GetField<Guid>("ID"),
                        Name = r.GetField<string>("TechnicalName"),
                        TechnicalName = r.GetField<string>("TechnicalName"),
                        Title = r.GetField<string>("Title"),
                        EditorTitle = r.GetField<string>("EditorTitle"),
                        Description = r.GetField<string>("Description"),
                        DataType = (ParameterDataType)r.GetField("DataType", 0),
                        Editor = (FlowActionPropertyEditorType)r.GetField("Editor", 0),
                        EditorConfig = r.GetField<string>("EditorConfig"),
                        RequiredGroup = r.GetField<string>("RequiredGroup"),
                        Required = r.GetField("Required", false),
                        Hidden = r.GetField("Hidden", false),
                        IsOutput = r.GetField("IsOutput", false),
                        IsCi = r.GetField("IsCi", false),
                        IsMultiple = r.GetField("IsMultiple", false),
                        EntityName = r.GetField<string>("EntityName"),
                        TakeCiFromProperty = r.GetField<string>("TakeCiFromProperty")
                    }))
                .ToLookup(p => p.ActionId);

            // Each action takes its properties from the lookup by its object id; an action with
            // none gets an empty array, because a lookup returns an empty sequence for a missing
            // key. Properties are sorted by Position with null read as 0, and OrderBy is stable,
            // so ties keep query order. Example: positions 2, null, 1 come out in the order null,
            // 1, 2.
            return _dbProvider.GetUnsecureData(ActionClass,
                "ID, [Expression-ObjectID] AS ObjectId, Name, TechnicalName, Description, CaptionTemplate, IsTrigger, Category, IntegrationContext, ImplementationType, WorkflowActivity, XamlWorkflow, PowershellScript",
                (string)null, r => new FlowActionInfo
                {
                    Id = r.GetField<Guid>("ID"),
                    Name = r.GetField<string>("Name"),
                    TechnicalName = r.GetField<string>("TechnicalName"),
                    Description = r.GetField<string>("Description"),
                    CaptionTemplate = r.GetField<string>("CaptionTemplate"),
                    IsTrigger = r.GetField("IsTrigger", false),
                    Category = r.IsNull("Category") ? (Guid?)null : r.GetField<Guid>("Category"),
                    IntegrationContext = r.IsNull("IntegrationContext") ? (int?)null : r.GetField<int>("IntegrationContext"),
                    ImplementationType = (FlowActionImplementationType)r.GetField("ImplementationType", 0),
                    WorkflowActivity = r.IsNull("WorkflowActivity") ? (Guid?)null : r.GetField<Guid>("WorkflowActivity"),
                    XamlWorkflow = r.IsNull("XamlWorkflow") ? (Guid?)null : r.GetField<Guid>("XamlWorkflow"),
                    PowershellScript = r.GetField<string>("PowershellScript"),
                    Properties = properties[r.GetField<Guid>("ObjectId")].OrderBy(p => p.Position).Select(p => p.Property).ToArray()
                });
        }

        public Dictionary<Guid, LocalizationDataAttribute[]> GetActionsSchemaLocalization() => LocalizationReader.Read(_dbProvider, ActionClass);

        public Dictionary<Guid, LocalizationDataAttribute[]> GetActionPropertiesSchemaLocalization() => LocalizationReader.Read(_dbProvider, PropertyClass);

        /// <summary>
        /// Matches the XAML component by its row ID or its object id and returns the
        /// ReleasedVersion of the first row, or null when no row matches or the column is DBNull.
        /// </summary>
        public Guid? GetXamlWorkflowReleasedVersionId(Guid xamlWorkflowId)
        {
            var rows = _dbProvider.GetUnsecureData("PLSLXamlComponentClassBase", "ReleasedVersion", "[Expression-ObjectID] = @id OR ID = @id", ("@id", xamlWorkflowId)).Rows;
            return rows.Count == 0 || rows[0]["ReleasedVersion"] is DBNull ? (Guid?)null : (Guid)rows[0]["ReleasedVersion"];
        }

        /// <summary>
        /// Maps each requested id to the Type of the binary component whose row ID or object id
        /// equals it.
        /// </summary>
        public Dictionary<Guid, string> GetActivityTypes(Guid[] activityIds)
        {
            // A null or empty request returns an empty map without querying.
            if (activityIds == null || activityIds.Length == 0)
                return new Dictionary<Guid, string>();
            // Each row yields two pairs, one per id column; pairs with an id that was not
            // requested are dropped, and grouping keeps ToDictionary from throwing when both
            // columns hold the same id or rows share one. Example: request A, row (ID A, ObjectId
            // B, Type T) gives (A, T) and (B, T); B is dropped, so the result is A to T.
            return _dbProvider.GetUnsecureData("PLSLBinaryComponentClassBase", "ID, [Expression-ObjectID] AS ObjectId, Type",
                    AsqlHelper.BuildInCondition("ID", activityIds.Cast<object>()) + " OR " + AsqlHelper.BuildInCondition("[Expression-ObjectID]", activityIds.Cast<object>()),
                    r => (Id: r.GetField<Guid>("ID"), ObjectId: r.GetField<Guid>("ObjectId"), Type: r.GetField<string>("Type")))
                .SelectMany(r => new[] { (Key: r.Id, r.Type), (Key: r.ObjectId, r.Type) })
                .Where(r => activityIds.Contains(r.Key))
                .GroupBy(r => r.Key)
                .ToDictionary(g => g.Key, g => g.First().Type);
        }
    }
}
