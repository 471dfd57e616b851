/*
 * Loads workflow XAML into an ActivityBuilder and builds a designer model tree over it, whose
 * first Flowchart becomes Root. Callers can then add or read variables and properties, list
 * activity types, validate and serialize back to XAML. Loading tries the builder reader first and,
 * if that throws, rebuilds a builder from the XAML loaded as a DynamicActivity. Construction also
 * hooks an AssemblyResolve handler that finds referenced assemblies by simple name in the storage
 * folders, loading them in place or from a copy in a temporary folder. AddProperty edits the
 * builder directly, AddVariable goes through the model tree loaded from it, and Save serializes
 * that builder.
 */
using System;
using System.Activities;
using System.Activities.Presentation;
using System.Activities.Presentation.Model;
using System.Activities.Statements;
using System.Activities.Validation;
using System.Activities.XamlIntegration;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Xaml;
using Microsoft.VisualBasic.Activities;

namespace Valnonex.ServiceRepository.BizLogic.Components.Xaml
{
    internal class DynamicActivityManager
    {
        /// <summary>
        /// Save falls back to the original XAML text while this is null.
        /// </summary>
        private ActivityBuilder _workflow;

        /// <summary>
        /// Searched in order; the first non-empty file with the requested name is used.
        /// </summary>
        private readonly string[] _assemblyStorage;
        /// <summary>
        /// Null or empty means assemblies load straight from storage; otherwise they are copied
        /// here first and loaded from the copy.
        /// </summary>
        private readonly string _assemblyTempFolder;
        private readonly string _xaml;

        public DynamicActivityManager(string xaml, string[] assemblyStorage)
            : this(xaml, assemblyStorage, null)
        {
        }

        public DynamicActivityManager(string xaml, string[] assemblyStorage, string assemblyTempFolder)
        {
            //Force loading of presentation assemblies to avoid various problem with workflow's load
            Assembly.Load("PresentationCore, Version=4.0.0.0, Culture=neutral, PublicKeyToken=31bf3856ad364e35");
            Assembly.Load("WindowsBase, Version=4.0.0.0, Culture=neutral, PublicKeyToken=31bf3856ad364e35");
            _assemblyStorage = assemblyStorage;
            _assemblyTempFolder = assemblyTempFolder;
            if (string.IsNullOrEmpty(assemblyTempFolder))
            {
                // Each instance adds a handler to its domain's AssemblyResolve event for later calls;
                // it is removed when loading fails, else when the isolated domain unloads.
                AppDomain.CurrentDomain.AssemblyResolve += AssemblyResolveHandler;
            }
            else
            {
                // Created when missing so the temp-folder handler can copy into it.
                if (!Directory.Exists(_assemblyTempFolder))
                {
                    Directory.CreateDirectory(_assemblyTempFolder);
                }
                AppDomain.CurrentDomain.AssemblyResolve += AssemblyResolveHandlerTemp;
            }
            _xaml = xaml;
            try
            {
                LoadXaml(xaml);
            }
            catch
            {
                // Both handlers are removed whichever one was added; removing a delegate that was
                // never subscribed does nothing.
                AppDomain.CurrentDomain.AssemblyResolve -= AssemblyResolveHandler;
                AppDomain.CurrentDomain.AssemblyResolve -= AssemblyResolveHandlerTemp;
                throw;
            }
        }

        private void LoadXaml(string xaml)
        {
            using (var sr = new StringReader(xaml))
            {
                var xamlSettings = new XamlXmlReaderSettings();
                using (var xamlReader = new XamlXmlReader(sr, xamlSettings))
                {
                    try
                    {
                        // Any exception here switches to rebuilding from a DynamicActivity, and
                        // exceptions raised by that path reach the constructor.
                        _workflow = XamlServices.Load(ActivityXamlServices.CreateBuilderReader(xamlReader)) as ActivityBuilder;
                    }
                    catch
                    {
                        _workflow = null;
                        _workflow = CreateBuilderFromXamlString(xaml);
                        if (_workflow == null) return;
                    }

                    // Reached when the builder reader loads something other than an
                    // ActivityBuilder.
                    if (_workflow == null) throw new InvalidOperationException("Unable to load workflow.");

                    var editingContext = new EditingContext();
                    // The model tree wraps the builder so activities can be searched and edited as
                    // ModelItems.
                    var modelManager = new ModelTreeManager(editingContext);
                    modelManager.Load(_workflow);

                    // First Flowchart in breadth-first order; it stays null for a workflow without
                    // one, which Validate and GetAllActivitiesType allow for.
                    Root = Find(modelManager.Root, typeof(Flowchart)).FirstOrDefault();
                }
            }
        }

        /// <summary>
        /// Copies implementation, name, attributes, constraints, properties and Visual Basic
        /// settings from the loaded DynamicActivity into a new ActivityBuilder. Implementation is
        /// invoked once for a single activity instance, and property values are reset to null, so
        /// values set in the XAML are not carried over.
        /// </summary>
        private ActivityBuilder CreateBuilderFromXamlString(string xaml)
        {
            using (var sr = new StringReader(xaml))
            {
                var untypedWorkflow = ActivityXamlServices.Load(sr) as DynamicActivity;
                if (untypedWorkflow == null) throw new Exception("Could not load DynamicActivity from Xaml.");

                var typedWorkflow = new ActivityBuilder
                {
                    Implementation = untypedWorkflow.Implementation != null ? untypedWorkflow.Implementation() : null,
                    Name = untypedWorkflow.Name,
                };

                foreach (var attr in untypedWorkflow.Attributes)
                {
                    typedWorkflow.Attributes.Add(attr);
                }

                foreach (var constraint in untypedWorkflow.Constraints)
                {
                    typedWorkflow.Constraints.Add(constraint);
                }

                foreach (var property in untypedWorkflow.Properties)
                {
                    var newProperty =
                                    new DynamicActivityProperty()
                                    {
                                        Name = property.Name,
                                        Type = property.Type,
                                        Value = null,
                                    };
                    foreach (var attr in property.Attributes)
                        newProperty.Attributes.Add(attr);
                    typedWorkflow.Properties.Add(newProperty);
                }

                // Carries over the Visual Basic settings so the builder keeps the imports its
                // expressions rely on.
                VisualBasic.SetSettings(typedWorkflow, VisualBasic.GetSettings(untypedWorkflow));

                return typedWorkflow;
            }
        }

        public ModelItem Root { get; private set; }

        /// <summary>
        /// For an existing variable of the same name, only Default is replaced; its type and object
        /// stay. Otherwise the given variable is added. Throws when the scope is null or has no
        /// Variables collection.
        /// </summary>
        public void AddVariable(ModelItem scope, Variable var)
        {
            var vars = CheckVariables(scope);
            var existVar = GetVariable(scope, var.Name);
            if (existVar != null)
            {
                existVar.Default = var.Default;
            }
            else
            {
                vars.Add(var);
            }
        }


        /// <summary>
        /// Names are checked against the builder's Properties; a duplicate returns false when
        /// ignoreExisiting is set and otherwise throws.
        /// </summary>
        public bool AddProperty(DynamicActivityProperty value, bool ignoreExisiting)
        {
            if (!_workflow.Properties.Contains(value.Name))
            {
                _workflow.Properties.Add(value);
                return true;
            }
            if (!ignoreExisiting)
            {
                throw new InvalidOperationException(
                    string.Format("The property with name '{0}' already exisits in Workflow.", value.Name));
            }
            return false;
        }

        /// <summary>
        /// Names are compared case-sensitively, and the first match is returned; a scope without
        /// Variables throws through CheckVariables.
        /// </summary>
        public Variable GetVariable(ModelItem scope, string name)
        {
            var modelItemCollection = CheckVariables(scope);
            if (modelItemCollection != null)
            {
                foreach (var variable in modelItemCollection)
                {
                    var value = variable.GetCurrentValue() as Variable;
                    if (value != null && value.Name == name)
                    {
                        return value;
                    }
                }
            }
            return null;
        }

        public ValidationResults Validate()
        {
            // The Flowchart Root is validated when there is one; a workflow without a Flowchart,
            // such as a sequence-based one, has its implementation validated instead.
            return ActivityValidationServices.Validate(Root != null ? (Activity)Root.GetCurrentValue() : _workflow.Implementation);
        }

        /// <summary>
        /// Throws rather than returning null when the scope is null or lacks a Variables
        /// collection, so callers can use the result directly.
        /// </summary>
        private static ModelItemCollection CheckVariables(ModelItem scope)
        {
            var variablesProperty = scope != null ? scope.Properties["Variables"] : null;
            if (variablesProperty == null || variablesProperty.Collection == null)
            {
                throw new InvalidOperationException("Specified cope '{0}' doesn't support Variables.");
            }
            return variablesProperty.Collection;
        }

        /// <summary>
        /// Full type names of every Activity-derived item reachable from Root in breadth-first
        /// order, repeated when a type appears more than once; empty when Root is null, because a
        /// null start item is skipped.
        /// </summary>
        public string[] GetAllActivitiesType()
        {
            return Find(Root, typeof (Activity)).Select(a => a.ItemType.FullName).ToArray();
        }

        private static IEnumerable<ModelItem> Find(ModelItem startingItem, Type type)
        {
            return Find(startingItem, _ => type.IsAssignableFrom(_.ItemType));
        }

        /// <summary>
        /// Breadth-first walk; the visited set keeps items that are shared or reachable more than
        /// once from being expanded again.
        /// </summary>
        private static IEnumerable<ModelItem> Find(ModelItem startingItem, Predicate<ModelItem> matcher)
        {
            var items = new List<ModelItem>();

            var queue = new Queue<ModelItem>();
            queue.Enqueue(startingItem);

            var visited = new HashSet<ModelItem>();

            while (queue.Count > 0)
            {
                ModelItem item = queue.Dequeue();
                if (item != null)
                {
                    if (matcher(item))
                    {
                        items.Add(item);
                    }

                    foreach (ModelItem neighbor in GetNeighbors(item))
                    {
                        if (!visited.Contains(neighbor))
                        {
                            visited.Add(neighbor);
                            queue.Enqueue(neighbor);
                        }
                    }
                }
            }

            return items;
        }

        /// <summary>
        /// Neighbors are collection items, dictionary keys and values, and the set values of
        /// properties whose type is neither Type nor a value type. Items whose own type is a Type
        /// get none, and a dictionary's ItemsCollection property is skipped because its entries are
        /// reached through the key and value pairs.
        /// </summary>
        private static List<ModelItem> GetNeighbors(ModelItem currentModelItem)
        {
            var neighbors = new List<ModelItem>();
            if (!typeof (Type).IsAssignableFrom(currentModelItem.ItemType))
            {
                var collection = currentModelItem as ModelItemCollection;
                if (collection != null)
                {
                    foreach (ModelItem item in collection)
                    {
                        if (item != null)
                        {
                            neighbors.Add(item);
                        }
                    }
                }
                else
                {
                    var dictionary = currentModelItem as ModelItemDictionary;
                    if (dictionary != null)
                    {
                        foreach (var keyValuePair in dictionary)
                        {
                            var key = keyValuePair.Key;
                            if (key != null)
                            {
                                neighbors.Add(key);
                            }
                            var value = keyValuePair.Value;
                            if (value != null)
                            {
                                neighbors.Add(value);
                            }
                        }
                    }
                }

                foreach (ModelProperty property in currentModelItem.Properties)
                {
                    //NOTE: The second check here is to prevent stack dives into new
                    //variable and argument types since types require circular definitions
                    if ((!(currentModelItem is ModelItemDictionary) || !string.Equals(property.Name, "ItemsCollection")) &&
                        (!typeof (Type).IsAssignableFrom(property.PropertyType)
                         &&
                         !property.PropertyType.IsValueType
                         &&
                         (property.Value != null)))
                    {
                        neighbors.Add(property.Value);
                    }
                }
            }
            return neighbors;
        }

        public string Save()
        {
            if (_workflow == null)
                return _xaml;
            // Writes through the builder writer so the output is ActivityBuilder XAML that
            // LoadXaml can read back.
            var builder = new StringBuilder();
            using (var writer = new StringWriter(builder))
            using (var xw = ActivityXamlServices.CreateBuilderWriter(new AdaptedXamlXmlWriter(writer, new XamlSchemaContext())))
            {
                XamlServices.Save(xw, _workflow);
                return builder.ToString();
            }
        }

        public DynamicActivityProperty[] GetArguments()
        {
            // Keeps properties whose type derives from Argument, e.g. InArgument<string>; a
            // property of plain type such as string is left out.
            return _workflow.Properties.Where(x => x.Type.IsSubclassOf(typeof(Argument))).ToArray();
        }

        #region Custom resolver

        /// <summary>
        /// Returns null when no storage folder has the file or LoadFrom throws, so resolution
        /// continues as if this handler had no answer.
        /// </summary>
        private Assembly AssemblyResolveHandler(object sender, ResolveEventArgs args)
        {
            var asmName = GetAsmName(args);

            string asmPath;
            if (GetAssemblyPath(asmName, out asmPath))
            {
                try
                {
                    return Assembly.LoadFrom(asmPath);
                }
                catch
                {
                    return null;
                }
            }
            return null;
        }

        /// <summary>
        /// Copies from storage only when the temp folder has no file of that name, so an existing
        /// copy is reused even if storage changed. A LoadFrom failure here is not caught.
        /// </summary>
        private Assembly AssemblyResolveHandlerTemp(object sender, ResolveEventArgs args)
        {
            var asmName = GetAsmName(args);
            var fullName = Path.Combine(_assemblyTempFolder, asmName);
            if (!File.Exists(fullName))
            {
                string asmPath;
                if (GetAssemblyPath(asmName, out asmPath))
                {
                    try
                    {
                        File.Copy(asmPath, fullName);
                    }
                    catch
                    {
                        return null;
                    }
                }
                else
                {
                    return null;
                }
            }
            return Assembly.LoadFrom(fullName);
        }

        private string GetAsmName(ResolveEventArgs args)
        {
            return new AssemblyName(args.Name).Name + ".dll";
        }

        private bool GetAssemblyPath(string assemblyName, out string asmPath)
        {
            foreach (var folder in _assemblyStorage)
            {
                var assemblyPath = Path.Combine(folder, assemblyName);
                if (File.Exists(assemblyPath))
                {
                    var info = new FileInfo(assemblyPath);
                    // Zero-length files are skipped so a later folder can supply the assembly.
                    if (info.Length > 0L)
                    {
                        asmPath = assemblyPath;
                        return true;
                    }
                }
            }
            asmPath = null;
            return false;
        }

        #endregion Custom resolver
    }
}
