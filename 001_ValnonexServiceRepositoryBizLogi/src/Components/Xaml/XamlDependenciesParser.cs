/*
 * Reads workflow XAML to collect the activity types it instantiates, plus the WorkflowName values
 * of RunWorkflow activities, and resolves each one to a repository component ID through SimpleLoad
 * queries. Parsing is lazy: it runs once, on first access to any public property, and the results
 * are cached. A reference that matches exactly one component goes into Dependencies; anything else
 * goes into MissingDependencies. Components and DependentAssemblies run a new query on every
 * access, mapping the cached IDs to distinct related IDs. Types that are not activities, or that
 * come from the global assembly cache, are ignored.
 */
using System;
using System.Activities;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Valnonex.Common;
using Valnonex.ServiceRepository.Contracts.DataContracts;
using talnerex.SPS.DataLayer;
using talnerex.SPS.Security;
using Type = System.Type;
using System.Xaml;
using System.Data;
#pragma warning disable 618

namespace Valnonex.ServiceRepository.BizLogic.Components.Xaml
{
    internal class XamlDependenciesParser
    {
        /// <summary>
        /// Filters resolved CLR types down to activity types.
        /// </summary>
        private static readonly Type ActivityType = typeof(Activity);

        /// <summary>
        /// These three constants identify RunWorkflow. They are compared ignoring case.
        /// </summary>
        private const string RunWorkflowAssembly = "Valnonex.Activities";
        private const string RunWorkflowType = "Valnonex.Activities.RunWorkflow";
        private const string RunWorkflowName = "WorkflowName";

        private readonly string _xaml;

        /// <summary>
        /// Null means not parsed yet; EnsureParsed uses it as its flag. After parsing it holds an
        /// array, possibly empty, so parsing is not repeated.
        /// </summary>
        private Guid[] _dependencies;
        private ComponentDependency[] _missingDependencies;

        public XamlDependenciesParser(string xaml)
        {
            _xaml = xaml;
        }

        public Guid[] Dependencies
        {
            get
            {
                EnsureParsed();
                return _dependencies;
            }
        }

        public ComponentDependency[] MissingDependencies
        {
            get
            {
                EnsureParsed();
                return _missingDependencies;
            }
        }

        /// <summary>
        /// Recomputed with a database query on every access.
        /// </summary>
        public Guid[] Components => GetDependentComponents();

        public Guid[] DependentAssemblies => GetDependentAssemblies();

        private Guid[] GetDependentAssemblies()
        {
            EnsureParsed();

            if (this._dependencies == null || this._dependencies.Length < 1)
                return Array.Empty<Guid>();

            // Example: two dependency IDs give the filter id in ('<guid1>','<guid2>'). The query
            // reads each binary component's Assembly, and Distinct removes duplicate assembly IDs.
            var components = FragmentRequestBase.SimpleLoad(SPSDataEngineSchemaReader.ClassGetIDFromName("PLSLComponentClassBase"),
                    "T(PLSLBinaryComponentClassBase).Assembly as Assembly", "id in (" + String.Join(",", this._dependencies.AsEnumerable().Select(dependency => String.Format("'{0}'", dependency))) + ")"
                );

            return components.AsEnumerable().Select(row => row.Field<Guid>("Assembly")).Distinct().ToArray();
        }

        private Guid[] GetDependentComponents()
        {
            EnsureParsed();

            if (this._dependencies == null || this._dependencies.Length < 1)
                return Array.Empty<Guid>();

            // Same ID filter, but it selects Expression-ObjectID under the alias Assembly, so the
            // row projection below is unchanged.
            var components = FragmentRequestBase.SimpleLoad(SPSDataEngineSchemaReader.ClassGetIDFromName("PLSLComponentClassBase"),
                    "[Expression-ObjectID] as Assembly", "id in (" + String.Join(",", this._dependencies.AsEnumerable().Select(dependency => String.Format("'{0}'", dependency))) + ")"
                );

            return components.AsEnumerable().Select(row => row.Field<Guid>("Assembly")).Distinct().ToArray();
        }

        private void EnsureParsed()
        {
            if (_dependencies != null)
                return;

            var dependencies = new List<Guid>();
            var missingDependencies = new List<ComponentDependency>();

            foreach (var reference in GetXamlReferences(_xaml))
            {
                // An empty assembly name marks a workflow-name reference from
                // ParseComponentReference, which is looked up as a XAML component. Any other
                // reference is looked up as a binary activity. The same type appearing twice adds
                // its ID twice.
                Guid? id = string.IsNullOrEmpty(reference.AssemblyName) ? GetComponent(reference) : GetActivity(reference);
                if (id != null)
                {
                    dependencies.Add(id.Value);
                }
                else
                {
                    missingDependencies.Add(reference);
                }
            }

            // Assigning _dependencies last here is what marks parsing as done.
            _dependencies = dependencies.ToArray();
            _missingDependencies = missingDependencies.ToArray();
        }

        /// <summary>
        /// A lazy iterator: the XAML is read only as references are enumerated.
        /// </summary>
        private static IEnumerable<ComponentDependency> GetXamlReferences(string xaml)
        {
            var rd = new XamlXmlReader(new StringReader(xaml));
            while (rd.Read())
            {
                // Only object starts whose XAML type is known are examined.
                if (rd.NodeType != XamlNodeType.StartObject || rd.Type == null)
                    continue;

                var reference = ParseActivityReference(rd.Type);
                if (reference == null)
                    continue;

                // RunWorkflow is first yielded as an activity itself, then its target workflow
                // name is looked up.
                yield return reference;

                //If found Run Workflow
                if (RunWorkflowAssembly.Equals(reference.AssemblyName, StringComparison.InvariantCultureIgnoreCase) && 
                    RunWorkflowType.Equals(reference.TypeName, StringComparison.InvariantCultureIgnoreCase))
                {
                    // ReadSubtree limits the WorkflowName search to this RunWorkflow object.
                    var compReference = ParseComponentReference(rd.ReadSubtree());
                    if(compReference != null)
                        yield return compReference;
                }
            }
        }

        /// <summary>
        /// Takes one of two paths: a type that resolved to a CLR type, or an unresolved type
        /// described only by its clr-namespace URI. Anything else returns null.
        /// </summary>
        private static ComponentDependency ParseActivityReference(XamlType type)
        {
            var underlyingType = type.UnderlyingType;
            if (underlyingType != null)
            {
                if (underlyingType.IsGenericType)
                {
                    // Generic activities are reduced to their definition, so Foo<int> is recorded
                    // as Foo`1.
                    underlyingType = underlyingType.GetGenericTypeDefinition();
                }

                if (ActivityType.IsAssignableFrom(underlyingType) && !underlyingType.Assembly.GlobalAssemblyCache)
                {
                    // Example: module "Valnonex.Activities.dll" gives assembly name
                    // "Valnonex.Activities".
                    var assemblyName = Path.GetFileNameWithoutExtension(underlyingType.Assembly.ManifestModule.Name);
                    // Example: "Valnonex.Activities.RunWorkflow, Valnonex.Activities".
                    var typeName = underlyingType.FullName + ", " + assemblyName;
                    return new ComponentDependency
                           {
                               Name = underlyingType.Name,
                               AssemblyName = assemblyName,
                               TypeName = typeName
                           };
                }
            }
            else
            {
                // Example: "clr-namespace:My.Acts;assembly=My.Lib" with a one-argument generic
                // type Foo gives the TypeName "My.Acts.Foo`1, My.Lib" and the AssemblyName
                // "My.Lib".
                var ns = new Uri(type.PreferredXamlNamespace);
                if (ns.Scheme == "clr-namespace")
                {
                    var options = ns.LocalPath.Split(';');
                    if (options.Length < 2)
                        return null;
                    // Appends the CLR generic arity suffix so the name matches how binary types
                    // are stored.
                    var typeBaseName = type.Name + (type.IsGeneric ? $"`{type.TypeArguments.Count}" : string.Empty);
                    var typeName = options[0] + "." + typeBaseName;
                    // A namespace without an assembly part after ';' yields null.
                    var assemblyName = options[1].Split('=')[1];

                    return new ComponentDependency
                           {
                               Name = type.Name,
                               AssemblyName = assemblyName,
                               TypeName = $"{typeName}, {assemblyName}"
                           };
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the WorkflowName value only when it is a plain value node. If the member holds
        /// an object or expression, the next node is not a Value and the search moves on. The
        /// result has no AssemblyName, which sends it to GetComponent.
        /// </summary>
        private static ComponentDependency ParseComponentReference(XamlReader reader)
        {
            while (reader.Read())
            {
                if(reader.NodeType == XamlNodeType.StartMember && 
                   reader.Member != null && 
                   RunWorkflowName.Equals(reader.Member.Name, StringComparison.InvariantCultureIgnoreCase))
                {
                    //Fast forward
                    reader.Read();

                    if (reader.NodeType == XamlNodeType.Value)
                        return new ComponentDependency { Name = reader.Value as string };
                }
            }
            return null;
        }

        /// <summary>
        /// Single quotes in the name are doubled inside the filter. The match is on component name
        /// and the XamlActivity type. Zero or several matches both return null.
        /// </summary>
        private static Guid? GetComponent(ComponentDependency reference)
        {
            var components = FragmentRequestBase.SimpleLoad(SPSDataEngineSchemaReader.ClassGetIDFromName("PLSLXamlComponentClassBase"),
                "T(PLSLComponentClassBase).ID AS ID",
                $"T(PLSLComponentClassBase).Name = '{reference.Name?.Replace("'", "''")}' AND T(PLSLComponentClassBase).Type = {(int)ComponentType.XamlActivity}");

            return components.Rows.Count == 1 ? (Guid?)Valnonex.Common.ConvertHelper.ParseGuid(components.Rows[0]["ID"]) : null;
        }

        /// <summary>
        /// Both filters are prefix LIKE matches; for example, the TypeName "A.B, Lib" matches any
        /// stored type starting with that text. More than one match counts as missing.
        /// </summary>
        private static Guid? GetActivity(ComponentDependency reference)
        {
            var components = FragmentRequestBase.SimpleLoad(
                    SPSDataEngineSchemaReader.ClassGetIDFromName("PLSLBinaryComponentClassBase"),
                    "T(PLSLComponentClassBase).ID AS ID, Type, Assembly",
                    "Assembly IS NOT NULL AND Type LIKE '" + reference.TypeName?.Replace("'", "''") + "%' AND Assembly.Name LIKE '" + reference.AssemblyName?.Replace("'", "''") + "%'"
                );
            return (components.Rows.Count == 1) ? (Guid?)Valnonex.Common.ConvertHelper.ParseGuid(components.Rows[0]["ID"]) : null;
        }
    }
}
