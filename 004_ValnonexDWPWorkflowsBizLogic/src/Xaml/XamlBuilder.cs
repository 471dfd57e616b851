/*
 * Turns a flow document into workflow XAML text. Build first folds each parallel branch and each
 * ForEach loop body into a nested flowchart and removes those actions from document.Actions. It
 * then builds the top-level flowchart from the remaining actions, starting at the node linked to
 * the trigger. The ActivityBuilder is serialized, and the text is reparsed twice to add namespace
 * declarations, implementation namespaces and references when the text contains ":Guid", and a
 * Visual Basic settings element. Build changes the document passed in, so its Actions array no
 * longer holds the folded actions afterwards.
 */
using Valnonex.DWP.Workflows.Contracts.NewDocument;
using Valnonex.DWP.Workflows.Contracts.Xaml;
using System;
using System.Activities;
using System.Activities.Presentation.View;
using System.Activities.Statements;
using System.Activities.XamlIntegration;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Xml;
using System.Xaml;
using System.Reflection;
using Valnonex.DWP.Workflows.BizLogic.Extensions;
using Valnonex.DWP.Workflows.Contracts.DataContracts;
using Valnonex.DWP.Workflows.Contracts.NewDocument.Connections;
using Valnonex.DWP.Workflows.Contracts.NewDocument.Items;

namespace Valnonex.DWP.Workflows.BizLogic.Xaml
{
    /// <summary>
    /// Represents a builder for workflow graphics, used to generate the XAML class.
    /// </summary>
    public class XamlBuilder : IXamlBuilder
    {
        /// <summary>
        /// Creates the XAML of a workflow from a flow document.
        /// </summary>
        /// <param name="name">The name of the workflow.</param>
        /// <param name="document">The flow document to convert.</param>
        /// <returns>The workflow as XAML.</returns>
        public string Build(string name, FlowDocument document)
        {
            ActivityBuilder activityBuilder = new ActivityBuilder();
            // Both passes must run before the top-level flowchart is built, because they take
            // branch and loop-body actions out of document.Actions so those nodes are not also
            // added at the top level.
            ProcessParallels(document);
            ProcessForEachLoops(document);

            activityBuilder.Name = name;

            // The trigger id is the start point, so the top-level start node is the action whose
            // Previous connection targets the trigger.
            activityBuilder.Implementation = CreateFlowChartNew(document.Variables, document.Actions, document.Trigger.Id);

            return ToXaml(activityBuilder);
        }

        private static void ProcessParallels(FlowDocument document)
        {
            // The query is enumerated over the array held when the loop starts, so reassigning
            // document.Actions inside the loop does not change which parallel actions are visited.
            foreach (var parallelAction in document.Actions.Where(a => a.ActivityNode is FlowStep step && step.Action is Parallel))
            {
                var flowStep = (FlowStep)parallelAction.ActivityNode;
                var parallel = (Parallel)flowStep.Action;

                // Each action with a non-Merge Previous connection to the parallel starts a
                // branch; Merge connections are left out so the action after the join is not
                // treated as a branch.
                foreach (var action in document.Actions.Where(a => Array.Exists(a.Connections.Previous, c => c.Target == parallelAction.Id && c.Type != FlowItemConnectionType.Merge)))
                {
                    var branch = document.GetNextLinkedActions(action);
                    // The branch is built as a subflow whose start node is the action linked back
                    // to the parallel's id, and it gets no component id variable.
                    var branchFlowChart = CreateFlowChartNew(new(), branch.ToArray(), parallelAction.Id, isSubFlow: true);
                    parallel.Branches.Add(branchFlowChart);

                    // Removes the branch's actions so they are not added again to the top-level
                    // flowchart or to another branch.
                    document.Actions = document.Actions.Where(a => branch.Exists(b => b.Id == a.Id) is false).ToArray();
                }

                // Link the end node of the parallel
                var mergeAction = Array.Find(document.Actions, a => a.Id == parallelAction.Connections.Merge.FirstOrDefault()?.Target);
                // Flow continues after the parallel at the action whose Previous connection
                // targets the merge action, not at the merge action itself; if no action follows
                // it, Next is null.
                flowStep.Next = Array.Find(document.Actions, a => Array.Exists(a.Connections.Previous, c => c.Target == mergeAction?.Id))?.ActivityNode;
            }
        }

        private static void ProcessForEachLoops(FlowDocument document)
        {
            // ForEach is matched by its generic type name, so ForEach<T> with any element type is
            // found, e.g. ForEach<string> has the name "ForEach`1".
            foreach (var forEachAction in document.Actions.Where(a => a.ActivityNode is FlowStep fs && fs.Action.GetType().Name.StartsWith("ForEach`1")))
            {
                var action = ((FlowStep)forEachAction.ActivityNode).Action;
                // The first LoopStart connection of the ForEach action names the first action of
                // the loop body.
                var firstBodyAction = document.Actions.FirstOrDefault(a => a.Id == forEachAction.Connections.LoopStart.FirstOrDefault()?.Target);
                var bodyActions = document.GetNextLinkedActions(firstBodyAction);

                var bodyFlowChart = CreateFlowChartNew(new(), bodyActions.ToArray(), forEachAction.Id, isSubFlow: true);

                var forEachType = action.GetType();
                // The single generic argument is the loop's element type, e.g. string for
                // ForEach<string>.
                var elementType = forEachType.GetGenericArguments()[0];

                CreateForEachBody(elementType, forEachType, action, bodyFlowChart);

                // Remove the branch actions
                document.Actions = document.Actions.Where(a => bodyActions.Exists(b => b.Id == a.Id) is false).ToArray();
            }
        }
        /// <summary>
        /// Because the element type is only known at runtime, reflection builds
        /// ActivityAction&lt;T&gt;, sets its Argument to a DelegateInArgument&lt;T&gt; named
        /// "LoopItem" and its Handler to the body flowchart, then assigns it to the ForEach Body.
        /// For string this gives ActivityAction&lt;string&gt; with
        /// DelegateInArgument&lt;string&gt;("LoopItem"). If a property lookup returns null, that
        /// assignment is skipped without an error.
        /// </summary>
        internal static void CreateForEachBody(Type elementType, Type forEachType, Activity resultActivity, Flowchart flowChart)
        {
            var delegateInArgumentType = typeof(DelegateInArgument<>).MakeGenericType(elementType);
            var delegateInArgumentInstance = Activator.CreateInstance(delegateInArgumentType, new object[] { "LoopItem" });

            var activityActionType = typeof(ActivityAction<>).MakeGenericType(elementType);
            var activityActionInstance = Activator.CreateInstance(activityActionType);
            activityActionType.GetProperty("Argument")?.SetValue(activityActionInstance, delegateInArgumentInstance);
            activityActionType.GetProperty("Handler")?.SetValue(activityActionInstance, flowChart);
            forEachType.GetProperty("Body")?.SetValue(resultActivity, activityActionInstance);
        }

        private static Flowchart CreateFlowChartNew(List<FlowVariable> variables, FlowAction[] actions, string startPointId, bool isSubFlow = false)
        {
            Flowchart flowchart;
            // Only the top-level flowchart gets the component id variable, and its default is a
            // new Guid on each build.
            if (isSubFlow is false)
            {
                flowchart = new Flowchart();
                flowchart.Variables.Add(new Variable<string>() { Name = "_m42WorkflowComponentId", Default = Guid.NewGuid().ToString() });
            }
            else
            {
                flowchart = new Flowchart();
            }

            foreach (var item in variables)
            {
                flowchart.Variables.Add(item.XamlVariable);
            }

            // Actions without an activity node are skipped. Each added node gets a "ShapeLocation"
            // view state built from the action's X and Y, which stores its position in the
            // diagram.
            foreach (var item in actions.Where(a => a.ActivityNode != null))
            {
                flowchart.Nodes.Add(item.ActivityNode);

                FlowNode node = item.ActivityNode;

                Dictionary<string, object> viewState = new Dictionary<string, object>
                {
                    { "ShapeLocation", new Point(item.X, item.Y) }
                };
                WorkflowViewStateService.SetViewState(node, viewState);
            }

            // The start node is the first action with a Previous connection to startPointId; a
            // null Previous list counts as no match. If nothing matches, StartNode stays null.
            var startNode = actions.FirstOrDefault(a => a.Connections.Previous?.Any(c => c.Target == startPointId) == true)?.ActivityNode;

            flowchart.StartNode = startNode;

            return flowchart;
        }

        private static string ToXaml(ActivityBuilder activityBuilder)
        {
            var output = new StringBuilder();
            using (var tw = new StringWriter(output))
            {
                // The builder writer makes the ActivityBuilder serialize as an Activity root with
                // its class name and implementation.
                using (var builderWriter = ActivityXamlServices.CreateBuilderWriter(new XamlXmlWriter(tw, new XamlSchemaContext())))
                {
                    XamlServices.Save(builderWriter, activityBuilder);

                    var xaml = output.ToString();

                    // AddVbSettings reparses what AddNamespacesForImplementationNode returns, so
                    // the first step must leave well-formed XML.
                    xaml = AddNamespacesForImplementationNode(xaml);
                    xaml = AddVbSettings(xaml);

                    return xaml;
                }
            }
        }
        

        private static string AddNamespacesForImplementationNode(string xaml)
        {
            // Nothing is added when the elements are already present, the text does not end with
            // "</Activity>" (so the insert offset would be wrong), or no ":Guid" occurs.
            if (xaml.Contains("<TextExpression.NamespacesForImplementation>") || !xaml.EndsWith("</Activity>") || !xaml.Contains(":Guid"))
            {
                return xaml;
            }

            var doc = new XmlDocument();
            doc.LoadXml(xaml);
            // The sco prefix is declared on the root through the DOM, because the collection
            // elements inserted below use it.
            doc.DocumentElement?.SetAttribute("xmlns:sco", "clr-namespace:System.Collections.ObjectModel;assembly=mscorlib");

            var sw = new StringWriter();
            using (var xmlWriter = XmlWriter.Create(sw))
            {
                doc.Save(xmlWriter);
            }

            xaml = sw.ToString();
            // The elements are inserted as text just before the closing "</Activity>" after the
            // DOM round-trip, so this fragment is not parsed again in this method.
            xaml = xaml.Insert(xaml.Length - "</Activity>".Length, "<TextExpression.NamespacesForImplementation>\r\n" +
                "\t<sco:Collection x:TypeArguments=\"x:String\">\r\n" +
                "\t\t<x:String>System</x:String>\r\n" +
                "\t\t<x:String>System.Globalization</x:String>\r\n" +
                "\t</sco:Collection>\r\n" +
                "</TextExpression.NamespacesForImplementation>\r\n" +
                "<TextExpression.ReferencesForImplementation>\r\n" +
                "\t<sco:Collection x:TypeArguments=\"AssemblyReference\">\r\n" +
                "\t\t<AssemblyReference>mscorlib</AssemblyReference>\r\n" +
                "\t\t<AssemblyReference>System</AssemblyReference>\r\n" +
                "\t\t<AssemblyReference>System.Core</AssemblyReference>\r\n" +
                "\t\t<AssemblyReference>System.Globalization</AssemblyReference>\r\n" +
                "\t</sco:Collection>\r\n" +
                "</TextExpression.ReferencesForImplementation>");

            return xaml;
        }
        
        /// <summary>
        /// Runs on every build. It declares the mv and mva prefixes on the root, reserializes, then
        /// inserts a mva:VisualBasic.Settings element with fixed text.
        /// </summary>
        private static string AddVbSettings(string xaml)
        {
            var doc = new XmlDocument();
            doc.LoadXml(xaml);

            var documentElements = new Dictionary<string, string>
            {
                { "xmlns:mv", "clr-namespace:Microsoft.VisualBasic;assembly=System" },
                { "xmlns:mva", "clr-namespace:Microsoft.VisualBasic.Activities;assembly=System.Activities" },
            };
            foreach (var pair in documentElements)
            {
                doc.DocumentElement?.SetAttribute(pair.Key, pair.Value);
            }

            var sw = new StringWriter();
            using (var xmlWriter = XmlWriter.Create(sw))
            {
                doc.Save(xmlWriter);
            }

            xaml = sw.ToString();
            // The offset is taken from the length of "</Activity>", so the element lands right
            // before that tag only when the text ends with it.
            xaml = xaml.Insert(xaml.Length - "</Activity>".Length, "<mva:VisualBasic.Settings>Assembly references and imported namespaces for internal implementation</mva:VisualBasic.Settings>\r\n");
            return xaml;
        }
    }
}
