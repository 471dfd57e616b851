/*
 * Decides whether XAML component operations may proceed, including release, undo of release,
 * checkout, check-in, revert, activation, deletion, creation and saving. Most checks follow one
 * pattern: a rule is tested against the component record or a database query. On failure the
 * method returns false, or, when throwException is true, throws a typed exception carrying the
 * component id, name and a localized detail text. Lock, activation and registration checks come
 * from the ComponentValidator base. The XAML and binary repositories supply integration contexts
 * and client-capable activities. Several checks call CheckObjectLock only after their own rules
 * pass, so a lock problem is reported last.
 */
using System;
using System.Linq;
using Valnonex.Common;
using Valnonex.ServiceRepository.BizLogic.Components.Repositories;
using Valnonex.ServiceRepository.BizLogic.Components.Xaml;
using Valnonex.ServiceRepository.BizLogic.Persistence;
using Valnonex.ServiceRepository.Contracts.Components;
using Valnonex.ServiceRepository.Contracts.DataContracts;
using System.Data;
using talnerex.SPS.DataLayer;

namespace Valnonex.ServiceRepository.BizLogic.Components
{
    public class XamlComponentValidator : ComponentValidator, IXamlComponentValidator
    {
        /// <summary>
        /// Used only to look up integration contexts in CheckIntegrationContext.
        /// </summary>
        private readonly IXamlComponentRepository _repository;

        /// <summary>
        /// Queried in CheckIntegrationContext for binary components allowed to run on the client;
        /// it can be set only inside this class.
        /// </summary>
        public IBinaryComponentRepository BinaryRepository { get; private set; }

        public XamlComponentValidator(IUserProvider userProvider, IDbProvider dbProvider, IXamlComponentRepository repository, IBinaryComponentRepository binaryRepository)
            : base(userProvider, dbProvider)
        {
            _repository = repository;
            BinaryRepository = binaryRepository;
        }

        /// <summary>
        /// Release requires, in order, that the version exists and is in Review, that none of its
        /// dependencies is an Inactive component, that every XAML component it depends on already
        /// has a released version, and that the component passes the object-lock check. The first
        /// rule that fails decides the result or the exception.
        /// </summary>
        public bool CanRelease(XamlComponentRecord component, Guid versionId, bool throwException = false)
        {
            // GetAndCheckVersion throws VersionNotFoundException for an unknown id rather than
            // returning null.
            var version = component.GetAndCheckVersion(versionId);
            if (version == null)
            {
                throw new VersionNotFoundException { VersionId = versionId, ComponentId = component.Id };
            }
            var currentState = component.GetVersion(versionId).State;
            if (currentState != ComponentVersionState.Review)
            {
                if (throwException)
                {
                    throw new VersionInInvalidStateException()
                    {
                        Details = LocalizationHelper.GetResourceString(this, "Error.Release.NotInReviewState"),
                        ComponentId = component.Id,
                        ComponentName = component.Name,
                        VersionId = version.Id,
                        Version = new Version(version.MajorVersion, version.MinorVersion).ToString(),
                        CurrentState = currentState
                    };
                }
                return false;
            }

            // Selects the names of Inactive components referenced by this version's
            // DependsOnComponents. The placeholders are {0} for the version id, {1} for the owning
            // component's object id, and {2} for the integer value of ComponentState.Inactive.
            var dependedOnComponentsData = DbProvider.GetData("PLSLComponentClassBase", "Name AS Name",
                string.Format(@"T(SpsCommonClassBase).State = {2}
							AND EXISTS(SUBQUERY(PLSLXamlComponentClassVersion as Dep, Dep.ID, 
									Dep.DependsOnComponents.ID = base.ID AND Dep.ID = '{0}' AND Dep.[Expression-ObjectID] = '{1}'))", versionId, component.Id, (int)ComponentState.Inactive));
            if (dependedOnComponentsData != null && dependedOnComponentsData.Rows.Count > 0)
            {
                if (throwException)
                {
                    // The names are joined with ", " into the detail text; for example, two
                    // inactive components A and B give "A, B".
                    var inactiveNames = dependedOnComponentsData.Rows.Cast<DataRow>().Select(row => ConvertHelper.ParseString(row["Name"], string.Empty)).ToArray();
                    throw new ComponentOperationNotAllowedException()
                    {
                        ComponentId = component.Id,
                        Details = LocalizationHelper.GetResourceString(this, "Error.DependsOnInactive", string.Join(", ", inactiveNames))
                    };
                }
                return false;
            }

            // if this version depends on any component that is not yet released -> we cannot release this version.
            var dependedOnXamlComponentsData = DbProvider.GetData("PLSLComponentClassBase", "Name AS Name",
                string.Format(@"T(PLSLXamlComponentClassBase).ID IS NOT NULL 
							AND T(PLSLXamlComponentClassBase).ReleasedVersion.ID IS NULL
							AND EXISTS(SUBQUERY(PLSLXamlComponentClassVersion as Dep, Dep.ID, 
									Dep.DependsOnComponents.ID = base.ID AND Dep.ID = '{0}' AND Dep.[Expression-ObjectID] = '{1}'))", versionId, component.Id));
            // This point is reached only if no dependency is inactive. Any row here means at least
            // one depended-on XAML component has no released version yet.
            if (dependedOnXamlComponentsData != null && dependedOnXamlComponentsData.Rows.Count > 0)
            {
                if (throwException)
                {
                    var notReleasedNames = dependedOnXamlComponentsData.Rows.Cast<DataRow>().Select(row => ConvertHelper.ParseString(row["Name"], string.Empty)).ToArray();
                    throw new ComponentOperationNotAllowedException()
                    {
                        Details = LocalizationHelper.GetResourceString(this, "Error.DependsOnNotReleased", string.Join(", ", notReleasedNames)),
                        ComponentId = component.Id
                    };
                }
                return false;
            }
            // The lock state is checked only after all dependency rules pass, so its result
            // becomes the final answer.
            return CheckObjectLock(component, throwException);
        }

        /// <summary>
        /// Undo is allowed only for a Released version. When no target version is given, it is also
        /// refused if released XAML versions still depend on the component.
        /// </summary>
        public bool CanUndoRelease(Guid componentId, Guid versionId, Guid targetVersionId, bool throwException = false)
        {
            // The state is read from the database by version id, not from a loaded record; see
            // GetComponentVersionState.
            var currentState = GetComponentVersionState(versionId);
            if (currentState != ComponentVersionState.Released)
            {
                if (throwException)
                {
                    throw new VersionInInvalidStateException()
                    {
                        ComponentId = componentId,
                        VersionId = versionId,
                        CurrentState = currentState,
                        Details = LocalizationHelper.GetResourceString(this, "Error.UndoRelease.NotReleased")
                    };
                }
                return false;
            }

            // The dependent-version check runs only when targetVersionId is Guid.Empty. With a
            // target version, the method returns true right after the state check.
            if (targetVersionId == Guid.Empty)
            {
                // Lists the names of Released XAML versions that appear in the
                // DependedXamlVersions of the component whose object id is {0}; {1} is the integer
                // value of ComponentVersionState.Released.
                var activeVersionsData = DbProvider.GetData("PLSLXamlComponentClassVersion", "T(PLSLComponentClassBase).Name AS Name",
                    string.Format(@"
							State = {1}
							AND EXISTS(SUBQUERY(PLSLComponentClassBase as Dep, Dep.ID, 
									Dep.DependedXamlVersions.ID = base.ID AND Dep.[Expression-ObjectID] = '{0}'))", componentId, (int)ComponentVersionState.Released));
                if (activeVersionsData != null && activeVersionsData.Rows.Count > 0)
                {
                    if (throwException)
                    {
                        var releasedVersions = activeVersionsData.Rows.Cast<DataRow>().Select(row => ConvertHelper.ParseString(row["Name"], string.Empty)).ToArray();
                        throw new ComponentOperationNotAllowedException()
                        {
                            ComponentId = componentId,
                            Details = LocalizationHelper.GetResourceString(this, "Error.UndoRelease.DependentReleasedVersions", string.Join(", ", releasedVersions))
                        };
                    }
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Checkout of a system component is refused unless the global configuration is in
        /// developer mode. Otherwise the base CanLock check must pass and the component must not
        /// already carry a lock.
        /// </summary>
        public bool CanCheckout(XamlComponentRecord component, bool throwException)
        {
            var isDeveloperMode = talnerex.SPS.Utility.GlobalConfiguration.GlobalConfigurationProvider.Instance.GlobalConfiguration.IsDeveloperMode;
            if (component.IsSystem && !isDeveloperMode)
            {
                if (throwException)
                {
                    throw new ComponentSystemException { ComponentName = component.Name, ComponentId = component.Id };
                }
                return false;
            }
            // The Lock test raises no exception of its own: a non-null Lock yields false once
            // CanLock has passed, even when throwException is true.
            return CanLock(component, throwException) && component.Lock == null;
        }

        /// <summary>
        /// Check-in adds no rule beyond the base CanLock check.
        /// </summary>
        public bool CanCheckIn(XamlComponentRecord component, bool throwException)
        {
            return CanLock(component, throwException);
        }

        public bool CanRevertToVersion(XamlComponentRecord component, Guid targetVersionId, bool throwException)
        {
            // This call is made only for its throw: an unknown target version raises
            // VersionNotFoundException before the lock check, whatever throwException says.
            component.GetAndCheckVersion(targetVersionId);
            return CanLock(component, throwException);
        }
        private ComponentVersionState GetComponentVersionState(Guid versionId)
        {
            // Reads the State column of the version record and parses it as an int, with 1 given
            // as ParseInt's second argument, before casting it to ComponentVersionState.
            var s = DbProvider.GetClassValue(XamlComponentRepository.PLSLXamlComponentClassVersionId, versionId, "State");
            return (ComponentVersionState)ConvertHelper.ParseInt(s, 1);
        }


        public bool CanDeactivate(XamlComponentRecord component, bool throwException = false)
        {
            // Resolves the XAML component type id by name and passes it to the base overload
            // together with the record.
            return CanDeactivate(DbProvider.TypeGetIdFromName(XamlComponentRepository.PLSLXamlComponentType), component, throwException);
        }

        public bool CanActivate(XamlComponentRecord component, bool throwException = false)
        {
            // The cast binds the call to the overload that takes a ComponentRecord, not back to
            // this method, which requires a XamlComponentRecord.
            return CanActivate((ComponentRecord)component, throwException);
        }

        public bool CanRegisterComponent(RegisterXamlComponentInfo component, bool throwException = false)
        {
            // Delegates to the base check, passing only the component argument.
            return base.CanRegisterComponent(component);
        }

        /// <summary>
        /// Deletion requires the component to be Active or Inactive and to pass the lock check.
        /// Every one of its versions must also pass CanDeleteVersion, which in turn requires each
        /// version to be in Review.
        /// </summary>
        public bool CanDelete(XamlComponentRecord component, bool throwException = false)
        {
            if (component.State != ComponentState.Active && component.State != ComponentState.Inactive)
            {
                if (throwException)
                {
                    throw new ComponentInInvalidStateException
                    {
                        ComponentId = component.Id,
                        ComponentName = component.Name,
                        CurrentState = component.State,
                        Details = LocalizationHelper.GetResourceString(this, "Error.Delete.InvalidStatus")
                    };
                }
                return false;
            }
            var result = CheckObjectLock(component, throwException);
            if (result)
            {
                // Example: with three versions where index 1 is Released, index 0 passes, index 1
                // fails, and the loop returns false (or throws) without looking at index 2.
                var versionCount = component.VersionCount;
                for (var i = 0; i < versionCount; i++)
                {
                    var version = component.GetVersion(i);
                    var current = CanDeleteVersion(component, version.Id, throwException);
                    if (!current)
                    {
                        return false;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// A version may be deleted only while it is in Review and the component passes the lock
        /// check; an unknown id throws VersionNotFoundException.
        /// </summary>
        public bool CanDeleteVersion(XamlComponentRecord component, Guid versionId, bool throwException = false)
        {
            var version = component.GetAndCheckVersion(versionId);
            if (version.State != ComponentVersionState.Review)
            {
                if (throwException)
                {
                    throw new VersionInInvalidStateException
                    {
                        ComponentId = component.Id,
                        ComponentName = component.Name,
                        VersionId = version.Id,
                        Version = new Version(version.MajorVersion, version.MinorVersion).ToString(),
                        CurrentState = version.State,
                        Details = LocalizationHelper.GetResourceString(this, "Error.DeleteVersion.NotInReview")
                    };
                }
                return false;
            }
            return CheckObjectLock(component, throwException);
        }

        /// <summary>
        /// Creation through this validator is refused for binary components; every other type
        /// passes.
        /// </summary>
        public bool CanCreate(RegisterXamlComponentInfo component, bool throwException)
        {
            if (component.Type == ComponentType.Binary)
            {
                if (throwException)
                {
                    throw new InvalidComponentTypeException(LocalizationHelper.GetResourceString(this, "Error.Create.OprationNotForBinaryComponent"));
                }
                return false;
            }
            return true;
        }

        /// <summary>
        /// Parses the XAML for referenced components. The out array is assigned only when no
        /// exception is thrown, and the result is true exactly when nothing is missing.
        /// </summary>
        public bool CheckDependencies(string xaml, bool throwException, out Guid[] dependencies)
        {
            var dependenciesParser = new XamlDependenciesParser(xaml);

            // Without throwException the missing names are not reported; the caller learns only of
            // the false result.
            if (throwException && dependenciesParser.MissingDependencies.Length != 0)
            {
                var missing = dependenciesParser.MissingDependencies.Select(info => info.Name).ToArray();
                throw new ComponentValidationException
                {
                    MissingDependencies = missing
                };
            }

            dependencies = dependenciesParser.Dependencies;
            return dependenciesParser.MissingDependencies.Length == 0;
        }

        /// <summary>
        /// A component is constrained only if its integration context executes on the client. Such
        /// a component may depend only on binary activities that can run on the client.
        /// </summary>
        public bool CheckIntegrationContext(XamlComponent component, Guid[] dependencies, bool throwException = false)
        {
            var hasConstraint = false;
            // A context value of 0 skips the lookup, leaving the component unconstrained.
            if (component.IntegrationContext != 0)
            {
                // First throws InvalidOperationException if no known integration context has this
                // value.
                var context = _repository.GetIntegrationContexts().First(t => t.Value == component.IntegrationContext);
                hasConstraint = context.ExecuteOnClient == WorkflowContextType.Client;
            }
            // With no constraint, or no dependencies, there is nothing to check.
            if (!hasConstraint || dependencies == null || dependencies.Length == 0)
            {
                return true;
            }
            // Maps each dependency record id to its object id, which the binary repository query
            // and the comparison below both use.
            var fullTypeNames = talnerex.SPS.DataLayer.FragmentRequestBase.SimpleLoad(
                talnerex.SPS.DataLayer.SPSDataEngineSchemaReader.ClassGetIDFromName("PLSLComponentClassBase"),
                "[Expression-ObjectID] as ObjId", Valnonex.Common.AsqlHelper.BuildInCondition("ID", dependencies))
                .Rows.Cast<DataRow>().Select(row => (Guid)row["ObjId"]).ToArray();
            // Loads the binary components that can run on the client, limited to the dependency
            // object ids.
            var clientActivities = BinaryRepository.GetComponents(new AdvancedComponentSearchCreteria()
            {
                CanBeExecutedOnClient = true,
                Type = ComponentType.Binary,
                AdditionalFilter = Valnonex.Common.AsqlHelper.BuildInCondition("[Expression-ObjectID]", fullTypeNames)
            });
            // Fails if any dependency object id has no matching Id among the client-capable
            // binaries. For example, dependencies {X, Y} with only X returned fails on Y. A
            // dependency that is not a binary component also fails here, because the search covers
            // binaries only.
            if (fullTypeNames.Any(dp => clientActivities.All(ca => ca.Id != dp)))
            {
                if (throwException)
                {
                    throw new ComponentContainsNotAllowedActivities()
                    {
                        ComponentName = component.Name, ComponentId = component.CategoryId
                    };
                }
                return false;
            }
            return true;
        }

        /// <summary>
        /// Registering a new version follows the same system-component and developer-mode rule as
        /// checkout, and then requires the lock check to pass.
        /// </summary>
        public bool CanRegisterVersion(XamlComponentRecord component, bool throwException = false)
        {
            var isDeveloperMode = talnerex.SPS.Utility.GlobalConfiguration.GlobalConfigurationProvider.Instance.GlobalConfiguration.IsDeveloperMode;
            if (component.IsSystem && !isDeveloperMode)
            {
                if (throwException)
                {
                    throw new ComponentSystemException { ComponentName = component.Name, ComponentId = component.Id };
                }
                return false;
            }
            return CheckObjectLock(component, throwException);
        }

        /// <summary>
        /// Applies the same type rule and localized message key as CanCreate, here to an update
        /// request.
        /// </summary>
        public bool CanSaveChanges(UpdateXamlComponentInfo component, bool throwException)
        {
            if (component.Type == ComponentType.Binary)
            {
                if (throwException)
                {
                    throw new InvalidComponentTypeException(LocalizationHelper.GetResourceString(this, "Error.Create.OprationNotForBinaryComponent"));
                }
                return false;
            }
            return true;
        }

        /// <summary>
        /// Creating a visual group requires only the lock check.
        /// </summary>
        public bool CanCreateVisualGroup(XamlComponentRecord component, bool throwException)
        {
            return CheckObjectLock(component, throwException);
        }
    }
}
