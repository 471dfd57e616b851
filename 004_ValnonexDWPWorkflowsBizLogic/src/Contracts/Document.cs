using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Valnonex.DWP.Workflows.Contracts.Document.ActivityItems;

namespace Valnonex.DWP.Workflows.Contracts.Document
{
    /// <summary>
    /// The designer's flow document: one trigger and the actions, each with its property values
    /// (Inputs: property technical name to stored value) and the ids of the actions before it (Prev).
    /// </summary>
    public class FlowDocumentModel
    {
        public FlowTriggerItem Trigger { get; set; }

        public List<FlowActivityItem> Actions { get; set; } = new List<FlowActivityItem>();

        /// <summary>The trigger or the action with the id; null when none has it.</summary>
        public FlowActionItemBase GetAction(string id) =>
            id == null ? null : Trigger?.Id == id ? Trigger : Actions.FirstOrDefault(a => a.Id == id);
    }

    /// <summary>A trigger or an action of the flow document.</summary>
    public abstract class FlowActionItemBase
    {
        public string Id { get; set; }

        /// <summary>The technical name of the action (FlowActionInfo.TechnicalName).</summary>
        public string Name { get; set; }

        public string CustomTitle { get; set; }

        /// <summary>One-based place of the action in the document (set on load).</summary>
        [JsonIgnore]
        public int Position { get; set; }

        public Dictionary<string, object> Inputs { get; set; } = new Dictionary<string, object>();

        public List<string> Prev { get; set; } = new List<string>();

        public bool TryGetValue(string propertyName, out object value)
        {
            value = null;
            return propertyName != null && Inputs != null && Inputs.TryGetValue(propertyName, out value);
        }

        public object GetValue(string propertyName) => TryGetValue(propertyName, out var value) ? value : null;

        /// <summary>The stored value of the property (KeyNotFoundException when the action has none).</summary>
        public object this[string propertyName] => Inputs[propertyName];

        public bool ContainsProperty(string propertyName) => propertyName != null && Inputs?.ContainsKey(propertyName) == true;

        /// <summary>True when the property has a value that is not empty.</summary>
        public bool ContainsPropertyValue(string propertyName) =>
            TryGetValue(propertyName, out var value) && value != null && !string.IsNullOrEmpty(value.ToString());
    }

    public class FlowTriggerItem : FlowActionItemBase
    {
    }

    public class FlowActivityItem : FlowActionItemBase
    {
    }
}

namespace Valnonex.DWP.Workflows.Contracts.Document.ActivityItems
{
    using Valnonex.DWP.Workflows.Contracts.Document;

    public class IfElseFlowActivityItem : FlowActivityItem
    {
        public string Then { get; set; }
        public string Else { get; set; }
    }

    public class ParallelFlowActivityItem : FlowActivityItem
    {
        public List<string> ParallelActionHeads { get; set; } = new List<string>();
    }

    public class ForEachActivityItem : FlowActivityItem
    {
        public string LoopStart { get; set; }
    }

    public class TranslateActivityItem : FlowActivityItem
    {
    }
}

namespace Valnonex.DWP.Workflows.Contracts.Document.Context
{
    using Valnonex.DWP.Workflows.Contracts.Document;

    /// <summary>A loaded flow document.</summary>
    public class DocumentContext : Valnonex.DWP.Workflows.Contracts.Xaml.Transformation.TransformationContext
    {
        public DocumentContext(FlowDocumentModel document)
        {
            Document = document;
        }
    }

    public interface IDocumentContextLoader
    {
        DocumentContext Load(string document);
    }
}

namespace Valnonex.DWP.Workflows.Contracts.Extensions
{
    public static class EnumerableIndexExtensions
    {
        /// <summary>Pairs each item with its zero-based index.</summary>
        public static IEnumerable<(T Item, int Index)> WithIndex<T>(this IEnumerable<T> source) => source.Select((item, index) => (item, index));

        /// <summary>True when the value is one of the values.</summary>
        public static bool IsIn<T>(this T value, params T[] values) => values.Contains(value);
    }
}

namespace Valnonex.DWP.Workflows.Contracts.Document.ActivityItems
{
    public static class ActivityConstants
    {
        /// <summary>The triggers whose inputs take configuration items (objects of a type) only.</summary>
        public static readonly HashSet<string> ActivitiesSupportingOnlyCiArguments = new HashSet<string> { "OnRecordCreation", "OnRecordUpdate" };
    }
}
