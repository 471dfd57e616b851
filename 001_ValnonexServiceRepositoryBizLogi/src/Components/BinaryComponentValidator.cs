/*
 * Decides whether a batch of binary components may be registered. It checks that each component's
 * implementation assembly has a repository record, that every declared type can be found and
 * loaded from the assembly file, that no type is already registered, and that referenced child
 * activity types are registered or belong to the same batch. CanRegister gets assembly records
 * from a service-located manager, inspects files through AssemblyHelper, and queries existing
 * registrations through the inherited DbProvider. Each failure either returns false or, when
 * throwException is set, throws with a localized message. Single-assembly validation and
 * deactivation checks are passed on to AssemblyHelper and another CanDeactivate overload.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using Valnonex.Hosting.Contracts;
using Valnonex.ServiceRepository.BizLogic.Components.RepositoryAssemblies;
using Valnonex.ServiceRepository.BizLogic.Persistence;
using Valnonex.ServiceRepository.Contracts.Components;
using Valnonex.ServiceRepository.Contracts.DataContracts;

namespace Valnonex.ServiceRepository.BizLogic.Components
{
    public class BinaryComponentValidator : ComponentValidator, IBinaryComponentValidator
    {
        /// <summary>
        /// Used only to build the assembly file path when CanRegister receives no assembliesFolder.
        /// </summary>
        private readonly IRepositorySettings _repositorySettings;

        public BinaryComponentValidator(IUserProvider userProvider, IDbProvider dbProvider, IRepositorySettings repositorySettings)
            : base(userProvider, dbProvider)
        {
            _repositorySettings = repositorySettings;   
        }

        /// <summary>
        /// Returns true only when every check passes, and the first failure ends the call. The
        /// checks run in this order: an assembly record is missing, a type is already registered
        /// (when checkTypeUniquety is set), a referenced child activity is unregistered, a type is
        /// not found in its assembly, an assembly cannot be loaded. Each component's
        /// ImplementationType is overwritten with the type name the assembly validation reports, so
        /// callers see the resolved names afterwards.
        /// </summary>
        public bool CanRegister(RegisterBinaryComponentInfo[] binaryComponents, bool checkTypeUniquety, bool throwException = false, string assembliesFolder = null)
        {
            // An empty array is rejected the same way as null, with ArgumentNullException.
            if (binaryComponents == null || binaryComponents.Length == 0) throw new ArgumentNullException("binaryComponents");

            // Groups the batch by implementation assembly so each assembly file is validated once
            // with all of its types; three components spread over two assemblies give two entries.
            var implementationAssemblyComponents = new Dictionary<Guid, List<RegisterBinaryComponentInfo>>();

            foreach (var component in binaryComponents)
            {
                List<RegisterBinaryComponentInfo> assemblyComponents;
                if (!implementationAssemblyComponents.TryGetValue(component.ImplementationAssemblyId, out assemblyComponents))
                {
                    assemblyComponents = new List<RegisterBinaryComponentInfo>();
                    implementationAssemblyComponents.Add(component.ImplementationAssemblyId, assemblyComponents);
                }
                assemblyComponents.Add(component);
            }

            // Resolved from the global service locator rather than injected, so the manager must
            // be registered there before this call.
            var assemblyManager = Valnonex.Hosting.Contracts.DependencyResolver.ServiceLocator.Current.GetInstance<RepositoryAssembliesManager>();

            var assemblies =
                assemblyManager.GetAssemblies(
                    new AssemblySearchCriteria() {Ids = implementationAssemblyComponents.Keys.ToArray()});

            // These lists accumulate across all assemblies and are reported only after the loop,
            // unlike a missing assembly record, which ends the call at once.
            var notFoundAssemblies = new List<AssemblyType>();
            var noImplementationAssemblies = new List<AssemblyType>();
            var childActivities = new List<AssemblyType>();

            // Maps each child activity type name to the first batch component that referenced it,
            // so the error message can name the owner; later references to the same type are
            // ignored.
            var childActivitieComponents = new Dictionary<string, RegisterBinaryComponentInfo>();
            foreach (var components in implementationAssemblyComponents)
            {
                var assembly = assemblies.FirstOrDefault(info => info.Id == components.Key);

                // A missing assembly record fails immediately, before any further assembly is
                // checked.
                if (assembly == null)
                {
                    if (throwException)
                    {
                        throw new ComponentNotImplementedException(LocalizationHelper.GetResourceString(this,
                            "Error.CanRegister.AssemblyNotRegistered", components.Key));
                    }
                    return false;
                }

                // An explicit folder overrides the configured repository location; the file name
                // is the assembly's recorded name.
                string filePath = assembliesFolder != null
                    ? Path.Combine(assembliesFolder, assembly.Name)
                    : _repositorySettings.GetFullAssemblyPath(assembly.Name);

                var assemblyTypes = components.Value.Select(component => new AssemblyType
                {
                    TechnicalName = component.Name,
                    Assembly = assembly.Name,
                    Type = component.ImplementationType
                });

                // The third argument tells the helper whether the recorded assembly has a
                // non-empty version.
                var result = AssemblyHelper.ValidateTypes(filePath, assemblyTypes.ToArray(), !string.IsNullOrEmpty(assembly.Version), assembly.Name);

                notFoundAssemblies.AddRange(result.Where(f => f.NotFound));
                noImplementationAssemblies.AddRange(result.Where(f => !string.IsNullOrEmpty(f.UnableToLoadAssembly)));

                // The list is cumulative. Once any assembly has produced a not-found type, this
                // assembly and every later one skip type-name resolution, child activity
                // collection and the uniqueness query.
                if (notFoundAssemblies.Count != 0)
                {
                    continue;
                }

                var dataToSelect = new StringBuilder();
                foreach (var assemblyType in result)
                {
                    // Single throws if no component, or more than one, in this assembly carries
                    // the reported technical name, so names must be unique within an assembly.
                    var item = components.Value.Single(c => c.Name == assemblyType.TechnicalName);
                    // The child activity filter after the loop compares against this updated
                    // value.
                    item.ImplementationType = assemblyType.Type;

                    if (dataToSelect.Length > 0)
                    {
                        dataToSelect.Append(" OR ");
                    }

                    // Builds a filter such as Type = 'A.X' OR Type = 'A.Y', with embedded quotes
                    // escaped.
                    dataToSelect.AppendFormat("Type = '{0}'", EscapeSqlLiteral(assemblyType.Type));
                    if (assemblyType.ChildAcivityTypes != null)
                    {
                        foreach (var childActivity in assemblyType.ChildAcivityTypes)
                        {
                            if (!childActivitieComponents.ContainsKey(childActivity.Type))
                            {
                                childActivitieComponents.Add(childActivity.Type, item);
                                childActivities.Add(childActivity);
                            }
                        }
                    }
                }

                // Any existing row with one of these types means the implementation is already
                // registered, so the check fails.
                if (checkTypeUniquety)
                {
                    // Queries the Type column of the table named by
                    // BinaryComponentRepository.PLSLBinaryComponentClassBase, limited to this
                    // assembly's types.
                    var implementedTypes = DbProvider.GetData(BinaryComponentRepository.PLSLBinaryComponentClassBase,
                        "Type", dataToSelect.ToString());

                    if (implementedTypes.Rows.Count > 0)
                    {
                        if (!throwException)
                        {
                            return false;
                        }

                        // Joins the used types as "A", "B" for the message.
                        var usedTypes = implementedTypes.Rows.Cast<DataRow>().Aggregate(
                            string.Empty,
                            (current, row) => current + (current.Length > 0 ? ", " : "") + string.Format("\"{0}\"", row["Type"])
                        );

                        throw new ComponentException(
                            LocalizationHelper.GetResourceString(this,
                                "Error.CanRegister.ImplementationTypeIsUsed", usedTypes));
                    }
                }
            }

            // A child activity implemented by a component in this same batch needs no prior
            // registration, so it is dropped; the comparison uses the ImplementationType values
            // set in the loop.
            childActivities = childActivities
                .Where(ia =>
                    binaryComponents.All(
                        bc =>
                            bc.ImplementationType != ia.Type)).ToList();

            if (childActivities.Count > 0)
            {
                var classNames = "";

                foreach (AssemblyType at in childActivities)
                {
                    if (classNames.Length > 0)
                        classNames += " OR ";
                    // Each activity matches a stored Type by bare class name or by full name; for
                    // Ns.Act, Asm the condition is Type = 'Ns.Act' OR Type = 'Ns.Act, Asm'.
                    classNames += "Type = '" + EscapeSqlLiteral(at.Type.Split(',')[0]) + "' OR Type = '" + EscapeSqlLiteral(at.Type) + "'";
                }

                var types = DbProvider.GetData(BinaryComponentRepository.PLSLBinaryComponentClassBase, "Type",
                    classNames);

                if (types.Rows.Count > 0)
                {
                    foreach (DataRow row in types.Rows)
                    {
                        // A returned Type may be the full name or only the bare class name. The
                        // matched activity is marked as registered by nulling its Type.
                        var rowType = (string) row["Type"];
                        // The null check skips activities already matched by an earlier row.
                        var matched = childActivities.FirstOrDefault(ia => ia.Type != null && (ia.Type == rowType || ia.Type.Split(',')[0] == rowType));
                        if (matched != null)
                        {
                            matched.Type = null;
                        }
                    }

                    childActivities = childActivities.Where(ia => ia.Type != null).ToList();
                }

                if (childActivities.Count > 0)
                {
                    if (!throwException)
                    {
                        return false;
                    }

                    string notRegisteredActivitiesClass = string.Empty;

                    foreach (AssemblyType innerActivity in childActivities)
                    {
                        // The lookup succeeds because unmatched activities keep the type name they
                        // were keyed under when collected.
                        RegisterBinaryComponentInfo component = childActivitieComponents[innerActivity.Type];
                        // The substring test stops a component title from being listed twice when
                        // that component owns several unregistered activities.
                        if (notRegisteredActivitiesClass.IndexOf(component.Title, StringComparison.InvariantCulture) == -1)
                        {
                            if (notRegisteredActivitiesClass.Length > 0)
                            {
                                notRegisteredActivitiesClass += ", ";
                            }

                            notRegisteredActivitiesClass += "'" + component.Title + "'";
                        }
                    }

                    // The second format argument lists bare class names, each followed by a comma
                    // and a space.
                    throw new ComponentNotImplementedException(
                        LocalizationHelper.GetResourceString(this, "Error.CanRegister.RelatedActivitiesNotRegistered",
                            notRegisteredActivitiesClass,
                            childActivities.Aggregate(string.Empty,
                                (current, innerActivity) => current + innerActivity.Type.Split(',')[0] + ", ")));
                }
            }

            // Not-found types take precedence over unloadable assemblies. The message names only
            // the first not-found entry's assembly but lists all its types, each with a trailing
            // comma.
            if (notFoundAssemblies.Count > 0)
            {
                if (throwException)
                {
                    throw new ComponentNotImplementedException(
                        LocalizationHelper.GetResourceString(this, "Error.CanRegister.AssemblyMissingImplementation",
                            notFoundAssemblies[0].Assembly,
                            notFoundAssemblies.Aggregate(string.Empty,
                                (current, binaryComponent) => current + binaryComponent.Type + ",")));
                }

                return false;
            }
            else if (noImplementationAssemblies.Count > 0)
            {
                if (throwException)
                {
                    throw new ComponentNotImplementedException(
                        LocalizationHelper.GetResourceString(this, "Error.CanRegister.ComponentReferMissingAssembly",
                            noImplementationAssemblies.Aggregate(string.Empty,
                                (current, binaryComponent) => current + binaryComponent.Type + ","),
                            noImplementationAssemblies.Aggregate(string.Empty,
                                (current, binaryComponent) => current + binaryComponent.UnableToLoadAssembly + ",")));
                }

                return false;
            }

            return true;
        }

        /// <summary>
        /// Doubles single quotes so a value can sit inside a quoted SQL literal; O'Brien becomes
        /// O''Brien, and null stays null.
        /// </summary>
        private static string EscapeSqlLiteral(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        public bool ValidateAssembly(string assemblyPath)
        {
            return AssemblyHelper.ValidateAssembly(assemblyPath);
        }

        public bool CanDeactivate(BinaryComponentRecord component, bool throwException)
        {
            // Looks up the id of the binary component type by its name and passes it to the
            // general CanDeactivate overload.
            return CanDeactivate(DbProvider.TypeGetIdFromName(BinaryComponentRepository.PLSLBinaryComponentType),
                component, throwException);
        }
    }
}
