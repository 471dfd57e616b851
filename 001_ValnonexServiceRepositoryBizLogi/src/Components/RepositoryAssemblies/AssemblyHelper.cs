/*
 * Inspects workflow component assemblies by reflection. It checks that a file loads, reads its
 * version resource, lists the activity types it defines, describes the arguments of one activity
 * type, and resolves stored type names against the assembly. Most public entry points create an
 * AppDomainScope over the nested MarshalByRefObject validator and call it inside a using block, so
 * the scope is disposed when each call returns. The validator loads the assembly from its bytes
 * and does the reflection. ValidateTypes also has an in-process path for an assembly already
 * loaded in the current domain, and validation writes its findings back onto the AssemblyType
 * entries it was given.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Diagnostics;
using Valnonex.ServiceRepository.Contracts.DataContracts;
using System.Activities.Presentation;
using System.Activities;
using ArgumentDirection = Valnonex.ServiceRepository.Contracts.DataContracts.ArgumentDirection;

namespace Valnonex.ServiceRepository.BizLogic.Components.RepositoryAssemblies
{
    public static class AssemblyHelper
    {
        /// <summary>
        /// Returns true when the file's bytes load as an assembly; any load failure, including a
        /// missing file, gives false rather than an exception.
        /// </summary>
        public static Boolean ValidateAssembly(String assemblyPath)
        {
            using (var scope = new AppDomainScope<AssemblyTypeValidator>())
            {
                return scope.Value.ValidateAssembly(assemblyPath);
            }
        }

        public static AssemblyType[] ValidateTypes(String assemblyPath, AssemblyType[] types, bool assemblyVersionSpecified, String assemblyName)
        {
            AssemblyType[] resultTypes = new AssemblyType[] { };
            var asmbType = new AssemblyTypesDescriptor
            {
                AssemblyPath = assemblyPath,
                Types = types,
                AssemblyVersionSpecified = assemblyVersionSpecified
            };
            // A missing path is not an error by itself. The assembly is looked up by simple name
            // among those already loaded and validated in-process, with no scope and no check on
            // whether types is empty. A ComponentException is raised only when neither the file
            // nor a loaded assembly exists.
            if (!File.Exists(assemblyPath))
            {
                var loadedAssembly = FindLoadedAssembly(assemblyName);
                if (loadedAssembly != default(Assembly))
                {
                    return AssemblyTypeValidator.ValidateTypes(loadedAssembly, asmbType);
                }
                else
                {
                    throw new ComponentException(LocalizationHelper.GetResourceString(typeof(AssemblyHelper), "AssemblyNotFound", assemblyPath));
                }

            }

            
            // If the file exists but types is null or empty, no scope is created and the empty
            // resultTypes array is returned instead of the input.
            if (types != null && types.Length > 0)
            {
                using (var scope = new AppDomainScope<AssemblyTypeValidator>())
                {
                    resultTypes = scope.Value.ValidateTypes(asmbType);
                }
            }
            return resultTypes;
        }

        /// <summary>
        /// Returns null when the file cannot be loaded as an assembly.
        /// </summary>
        public static AssemblyInfo ReadAssemblyAttributes(String assemblyPath)
        {
            using (var scope = new AppDomainScope<AssemblyTypeValidator>())
            {
                return scope.Value.ReadAssemblyAttributes(assemblyPath);
            }
        }

        public static String[] FindWorkflowActivityTypes(String assemblyPath)
        {
            using (var scope = new AppDomainScope<AssemblyTypeValidator>())
            {
                return scope.Value.FindWorkflowActivityTypes(assemblyPath);
            }
        }

        /// <summary>
        /// A null assemblyPath means fqType is resolved in the current domain directly; otherwise
        /// the assembly is first loaded from the path through a scope.
        /// </summary>
        internal static WorkflowComponentPropertyInfo[] GetComponentProperties(string fqType, String assemblyPath = null)
        {
            if (assemblyPath == null)
                return AssemblyTypeValidator.GetComponentProperties(fqType);
            using (var scope = new AppDomainScope<AssemblyTypeValidator>())
            {
                return scope.Value.GetComponentProperties(assemblyPath, fqType);
            }
        }

        internal static String[] GetActivitiesFromAssembly(Assembly assembly)
        {
            return AssemblyTypeValidator.GetActivitiesFromAssembly(assembly);
        }

       

        /// <summary>
        /// Compares only the simple name, ignoring version and culture and case, against assemblies
        /// loaded in the current domain, and returns the first hit or null. assemblyName is an
        /// object and is compared through ToString.
        /// </summary>
        internal static Assembly FindLoadedAssembly(object assemblyName)
        {
            var loadedAssemblies = AppDomain.CurrentDomain.GetAssemblies();
            return loadedAssemblies.FirstOrDefault(ass => string.Compare(ass.GetName().Name, assemblyName.ToString(), StringComparison.InvariantCultureIgnoreCase) == 0);
        }

        #region Nested objects

        /// <summary>
        /// Does the reflection work; deriving from MarshalByRefObject lets callers reach an
        /// instance across an application domain boundary. Instance methods take a path and load
        /// the assembly themselves, while static ones work on an assembly or type the caller can
        /// already reach.
        /// </summary>
        private class AssemblyTypeValidator : MarshalByRefObject
        {
            public Boolean ValidateAssembly(String assemblyPath)
            {
                var assembly = LoadAssembly(assemblyPath);
                return assembly != default(Assembly);
            }

            /// <summary>
            /// Lists the full names of types that can be created with no arguments. These are
            /// public, non-nested, non-abstract classes that derive from Activity or implement
            /// IActivityTemplateFactory and have a public parameterless constructor.
            /// </summary>
            public static String[] GetActivitiesFromAssembly(Assembly assembly)
            {
                var activityType = typeof(Activity);
                var activityTemplateFactoryType = typeof(IActivityTemplateFactory);
                var fqTypes = new List<String>();
                Type[] definedActvityTypes = null;
                try
                {
                    definedActvityTypes = assembly.GetTypes();
                }
                catch (ReflectionTypeLoadException ex)
                {
                    // When some types fail to load, the ones that did load are still examined, so
                    // a missing dependency hides only the types that need it.
                    definedActvityTypes = ex.Types.Where(t => t != null).ToArray();
                }

                foreach (var type in definedActvityTypes)
                {
                    if (type.IsPublic && type.IsClass && !type.IsAbstract && (type.IsSubclassOf(activityType) || activityTemplateFactoryType.IsAssignableFrom(type)))
                    {
                        var constructor = type.GetConstructor(BindingFlags.Public | BindingFlags.Instance, null, Type.EmptyTypes, null);
                        if (constructor != default(ConstructorInfo))
                        {
                            fqTypes.Add(type.FullName);
                        }
                    }
                }
                return fqTypes.ToArray();
            }

            public WorkflowComponentPropertyInfo[] GetComponentProperties(String assemblyPath, string fqType)
            {
                Assembly assembly = LoadAssembly(assemblyPath);
                if (assembly != default(Assembly))
                {
                    // While this handler is attached, any request to resolve the loaded assembly's
                    // simple name returns the assembly loaded from bytes, so Type.GetType can find
                    // fqType in it. The handler is removed in finally even if reflection throws.
                    ResolveEventHandler resolve = (s, e) => String.Equals(new AssemblyName(e.Name).Name, assembly.GetName().Name, StringComparison.OrdinalIgnoreCase) ? assembly : null;
                    AppDomain.CurrentDomain.AssemblyResolve += resolve;
                    try
                    {
                        return GetComponentProperties(fqType);
                    }
                    finally
                    {
                        AppDomain.CurrentDomain.AssemblyResolve -= resolve;
                    }
                }

                // An unloadable file gives an empty array, not null.
                return new WorkflowComponentPropertyInfo[] { };
            }

            /// <summary>
            /// Builds one entry per property that has a public setter or counts as an output
            /// argument. The display name comes from DisplayNameAttribute, else from the property
            /// name, but only while custom attributes are scanned, so a property with no custom
            /// attributes at all is left out.
            /// </summary>
            public static WorkflowComponentPropertyInfo[] GetComponentProperties(string fqType)
            {
                var type = Type.GetType(fqType);

                var properties = new List<WorkflowComponentPropertyInfo>();

                var outArgumentTypes = new[] { typeof(OutArgument<>),
                                               typeof(OutArgument),
                                               typeof(InOutArgument<>),
                                               typeof(InOutArgument) };
                var props = type.GetProperties();
                for (var i = 0; i < props.Length; i++)
                {
                    PropertyInfo prop = props[i];
                    // True when the property type's generic definition is OutArgument<> or
                    // InOutArgument<>, or when one of its generic arguments is one of the four
                    // listed types. For example, OutArgument<int> and InOutArgument<string> both
                    // count, so InOutArgument properties are reported with Direction Out.
                    var isOutArgument = prop.PropertyType?.IsGenericType == true && outArgumentTypes.Any(a => a == prop.PropertyType?.GetGenericTypeDefinition() || outArgumentTypes.Any(b => prop.PropertyType?.GetGenericArguments().Contains(b) == true));

                    // find writable or non-writable out arguments
                    if (prop.SetMethod != null && prop.SetMethod.IsPublic || isOutArgument)
                    {

                        // find displayName
                        var attributes = prop.GetCustomAttributes(true);
                        string displayName = null;
                        var isRequired = false;
                        var isHidden = false;
                        foreach (var attribute in attributes)
                        {
                            var browesableAttrbiute = (attribute as System.ComponentModel.BrowsableAttribute);
                            // Browsable(false) marks the entry hidden but does not drop it.
                            if (browesableAttrbiute != null && !browesableAttrbiute.Browsable)
                            {
                                isHidden = true;
                            }

                            var displayNameAttribute = (attribute as System.ComponentModel.DisplayNameAttribute);
                            if (displayNameAttribute != null)
                            {
                                displayName = displayNameAttribute.DisplayName;
                            }
                            else if (displayName == null && !String.IsNullOrEmpty(prop.Name))
                            {
                                displayName = prop.Name;
                            }

                            if (attribute is RequiredArgumentAttribute)
                            {
                                isRequired = true;
                            }
                        }

                        if (displayName != default(String))
                        {
                            // Direction is Out when the property type derives directly from
                            // OutArgument or passed the output test above; everything else,
                            // including plain CLR properties, is In.
                            properties.Add(new WorkflowComponentPropertyInfo()
                            {
                                Name = prop.Name,
                                DisplayString = displayName,
                                Required = isRequired,
                                Direction = prop.PropertyType.BaseType == typeof(OutArgument) || isOutArgument ? ArgumentDirection.Out : ArgumentDirection.In,
                                TypeName = prop.PropertyType.FullName,
                                IsHidden = isHidden
                            });
                        }
                    }
                }

                return properties.ToArray();
            }

            public String[] FindWorkflowActivityTypes(String assemblyPath)
            {
                var assembly = LoadAssembly(assemblyPath);
                if (assembly != default(Assembly))
                {
                    return GetActivitiesFromAssembly(assembly);
                }

                return new String[] { };
            }

            /// <summary>
            /// Any exception while reading or loading yields null, which callers turn into false,
            /// an empty array or a null result.
            /// </summary>
            public static Assembly LoadAssembly(String assemblyPath)
            {
                try
                {
                    var assemblyBuffer = File.ReadAllBytes(assemblyPath);
                    return Assembly.Load(assemblyBuffer);
                }
                catch (Exception)
                {
                    return null;
                }

            }

            /// <summary>
            /// Loading serves only as a validity check here. The values come from the file's Win32
            /// version resource and its file system creation time, not from assembly attributes.
            /// </summary>
            public AssemblyInfo ReadAssemblyAttributes(String assemblyPath)
            {
                var assembly = LoadAssembly(assemblyPath);
                if (assembly == default(Assembly))
                    return null;

                var versionInfo = FileVersionInfo.GetVersionInfo(assemblyPath);

                var info = new AssemblyInfo
                {
                    Name = versionInfo.OriginalFilename,
                    Version = versionInfo.ProductVersion,
                    ProductName = versionInfo.ProductName,
                    CreatedDate = File.GetCreationTime(assemblyPath)
                };
                return info;
            }

            /// <summary>
            /// Works on the entries in place and returns the same array. Each Type string is cut at
            /// the first comma to get the namespace-qualified name. Entries with a null Type are
            /// skipped unchanged, and names the assembly does not contain get NotFound set.
            /// </summary>
            internal static AssemblyType[] ValidateTypes(Assembly assembly, AssemblyTypesDescriptor assemblyTypesDescriptor)
            {
                foreach (var type in assemblyTypesDescriptor.Types.Where(t => t.Type != null))
                {
                    var nameParts = type.Type.Split(',');
                    var typeName = nameParts[0];

                    var rType = assembly.GetType(typeName);
                    if (rType != default(Type))
                    {
                        if (assemblyTypesDescriptor.AssemblyVersionSpecified)
                        {
                            type.Type = rType.AssemblyQualifiedName;
                            var activityTemplateFactoryType = typeof(IActivityTemplateFactory);
                            if (activityTemplateFactoryType.IsAssignableFrom(rType))
                            {

                                // For a template factory, the template is built and its metadata
                                // cached so its child activities can be listed. A failure while
                                // creating the factory is swallowed, leaving the entry with only
                                // its qualified name.
                                try
                                {
                                    var templateFactory = (IActivityTemplateFactory)Activator.CreateInstance(rType);
                                    // The resolve handler is attached only around Create and
                                    // CacheMetadata, which may need to load the template's
                                    // dependencies.
                                    AppDomain.CurrentDomain.AssemblyResolve += AssemblyResolveHandler;
                                    Activity activity = null;
                                    try
                                    {
                                        activity = templateFactory.Create(new System.Windows.DependencyObject());
                                        WorkflowInspectionServices.CacheMetadata(activity);
                                    }
                                    catch (Exception ex)
                                    {
                                        // Only a missing file is recorded, by its file name. If
                                        // Create succeeded but CacheMetadata failed, activity is
                                        // already set, so its children are still collected below.
                                        if (ex is FileNotFoundException exception)
                                        {
                                            type.UnableToLoadAssembly = exception.FileName;
                                        }
                                    }
                                    AppDomain.CurrentDomain.AssemblyResolve -= AssemblyResolveHandler;


                                    if (activity != default(Activity))
                                    {
                                        var childActivities = new List<AssemblyType>();
                                        CollectChildActivitiesTypes(activity, childActivities);

                                        type.ChildAcivityTypes = childActivities.ToArray();

                                    }


                                }
                                catch
                                {
                                }

                            }
                        }
                        else
                        {
                            type.Type = $"{rType.FullName}, {assembly.GetName().Name}";

                        }
                    }
                    else
                    {
                        type.NotFound = true;
                    }
                }
                return assemblyTypesDescriptor.Types;
            }

            public AssemblyType[] ValidateTypes(AssemblyTypesDescriptor assemblyTypesDescriptor)
            {

                var assembly = LoadAssembly(assemblyTypesDescriptor.AssemblyPath);
                return ValidateTypes(assembly, assemblyTypesDescriptor);


            }

            /// <summary>
            /// Walks the activity tree depth first, adding one entry per visited public activity
            /// whose assembly is not in the global assembly cache. A non-public activity stops the
            /// walk for its whole subtree, while a GAC activity is skipped but its children are
            /// still visited. Repeated types are added again.
            /// </summary>
            private static void CollectChildActivitiesTypes(Activity activity, List<AssemblyType> childActivities)
            {
                var type = activity.GetType();
                if (type.IsNotPublic)
                {
                    return;
                }
                if (!type.Assembly.GlobalAssemblyCache)
                {
                    childActivities.Add(new AssemblyType()
                    {
                        Assembly = type.Assembly.GetName().Name,
                        Type = type.AssemblyQualifiedName,
                        TechnicalName = type.Name
                    });
                }

                foreach (var subActivity in WorkflowInspectionServices.GetActivities(activity))
                {
                    CollectChildActivitiesTypes(subActivity, childActivities);
                }
            }

            private static Assembly AssemblyResolveHandler(object sender, ResolveEventArgs args)
            {
                var assemblyName = new AssemblyName(args.Name).Name + ".dll";
                // Relative folders resolve against the process's current directory, so the first
                // two depend on where the process was started.
                var resolvePaths = new[] { Path.GetFullPath(@"..\bin"),
                                           Path.GetFullPath(@"..\svc\bin"),
                                           Path.GetFullPath(RepositorySettings.AssembliesFolder) };
                foreach (var path in resolvePaths)
                {
                    var resolvedAssemblyPath = Path.Combine(path, assemblyName);
                    // Empty files are skipped, and a file that fails to load falls through to the
                    // next folder. Returning null hands the failure back to the runtime.
                    if (File.Exists(resolvedAssemblyPath) && new FileInfo(resolvedAssemblyPath).Length > 0)
                    {
                        try
                        {
                            return Assembly.LoadFrom(resolvedAssemblyPath);
                        }
                        catch
                        {
                            continue;
                        }
                    }
                }
                return null;
            }
            
        }

        #region Nested types

        /// <summary>
        /// Carries one request to the validator: the path to load, the entries to resolve, and
        /// whether results should get full assembly-qualified names.
        /// </summary>
        [Serializable]
        private class AssemblyTypesDescriptor
        {
            public String AssemblyPath { get; set; }
            
            public AssemblyType[] Types { get; set; }

            public bool AssemblyVersionSpecified { get; set; }
        }

        #endregion

        #endregion
    }

    /// <summary>
    /// One requested or discovered activity type. Validation fills NotFound, the rewritten Type,
    /// child activity entries and the name of any missing dependency file.
    /// </summary>
    [Serializable]
    public class AssemblyType
    {
        public String TechnicalName { get; set; }
        public Boolean NotFound { get; set; }

        public String Assembly { get; set; }
        public String Type { get; set; }

        public AssemblyType[] ChildAcivityTypes { get; set; }
        /// <summary>
        /// Holds the FileName of the FileNotFoundException raised while building the template.
        /// </summary>
        public String UnableToLoadAssembly { get; set; }
    }
}
