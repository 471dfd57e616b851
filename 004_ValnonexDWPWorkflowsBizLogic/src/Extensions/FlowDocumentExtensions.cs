/*
 * Query and edit helpers over a FlowDocument. They treat the trigger plus the actions as one item
 * list, find items and their parameters by id and name, and follow action chains through Previous
 * connections. They also insert actions and bind activity arguments to workflow variables that are
 * found or created. Item lookups go through GetAllFlowItems, so every lookup rebuilds the item
 * array.
 */
using System.Activities;
using System.Collections.Generic;
using System.Linq;
using Valnonex.DWP.Workflows.BizLogic.NewTransformation;
using Valnonex.DWP.Workflows.Contracts.DataContracts.Actions;
using Valnonex.DWP.Workflows.Contracts.NewDocument;
using Valnonex.DWP.Workflows.Contracts.NewDocument.Connections;
using Valnonex.DWP.Workflows.Contracts.NewDocument.Items;
using Valnonex.DWP.Workflows.Contracts.NewDocument.Parameters;
using Valnonex.Workflows.Activities;

namespace Valnonex.DWP.Workflows.BizLogic.Extensions
{
    internal static class FlowDocumentExtensions
    {
        public static FlowItem[] GetAllFlowItems(this FlowDocument document)
        {
            var trigger = document.Trigger;
            var actions = document.Actions;
            // The trigger always sits at index 0, followed by the actions in document order.
            var flowItems = new FlowItem[1 + actions.Length];
            var index = 0;
            flowItems[index] = trigger;
            ++index;
            foreach (var action in actions)
            {
                flowItems[index] = action;
                ++index;
            }

            return flowItems;
        }

        public static FlowItemParameter GetParameter(this FlowDocument document, string itemId, string propertyName)
        {
            return document.GetItem(itemId)?.Parameters?.FirstOrDefault(p => p.Name == propertyName);
        }

        public static FlowItemParameter GetParameterByVariable(this FlowDocument document, string variableName)
        {
            // A variable name is read as an item id plus a parameter name, split at the last
            // underscore. For example, "Action__1_Subject" gives parts Action, "", 1, Subject; the
            // first three recompose to item id "Action__1" and the parameter is "Subject".
            var parts = variableName?.Split('_');
            if (parts == null || parts.Length < 2)
            {
                return null;
            }

            return document.GetParameter(VariableService.ComposeName(parts.Take(parts.Length - 1).ToArray()), parts.Last());
        }

        public static FlowItem GetItem(this FlowDocument document, string itemId)
        {
            // Returns null when no item, the trigger included, has the id.
            return document.GetAllFlowItems().FirstOrDefault(a => a.Id == itemId);
        }

        public static FlowAction GetNextAction(this FlowDocument document, FlowAction currentAction, FlowItemConnectionType? connectionType = null)
        {
            // The next action is the first one that has a Previous connection targeting the
            // current action's id, optionally limited to one connection type; null if none
            // matches.
            return document.Actions.FirstOrDefault(a => a.Connections.Previous.Any(p => p.Target == currentAction.Id && (!connectionType.HasValue || p.Type == connectionType.Value)));
        }

        public static void AddAction(this FlowDocument document, FlowAction newAction, FlowAction previousAction)
        {
            var actions = document.Actions.ToList();
            // Inserts directly after previousAction. If previousAction is not in the list, IndexOf
            // returns -1 and the new action goes to position 0.
            actions.Insert(actions.IndexOf(previousAction) + 1, newAction);
            document.Actions = actions.ToArray();
        }

        public static List<FlowAction> GetNextLinkedActions(this FlowDocument document, FlowAction startAction)
        {
            var result = new List<FlowAction>(1) { startAction };

            // Follows next links of any connection type; the result always starts with startAction
            // itself.
            for (var next = document.GetNextAction(startAction); next != null; next = document.GetNextAction(next))
            {
                result.Add(next);
            }

            return result;
        }

        public static FlowVariable GetVariable(this FlowDocument document, string name)
        {
            // A null or empty name returns null without searching the variables.
            return name.IsNullOrEmpty() ? null : document.Variables.Find(v => v.Name == name);
        }

        public static (string, Argument) AddVariableArgument<T>(this FlowDocument document, string variableName, ParameterDataType variableType, ActivityBase activity, string customArgumentKey = null)
        {
            var argumentKey = customArgumentKey ?? ArgumentUtils.GenerateName();
            // Reuses a variable of that name if one exists, otherwise creates one whose CLR type
            // is mapped from variableType. T is chosen separately by the caller.
            var argument = new InArgument<T>(VariableService.GetOrAddVariable(document, variableName, variableType).XamlVariable);
            // The argument is registered on the activity under the key, and both the key and the
            // argument are returned.
            activity.InternalArguments.Add(argumentKey, argument);
            return (argumentKey, argument);
        }
    }
}
