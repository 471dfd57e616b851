/*
 * Extends the general validator with checks tied to the XAML component life cycle: release and
 * undo of release, checkout and check-in, reverting to a version, deleting a component or one
 * version, creation, saving changes and visual groups. Like the base checks, each of these returns
 * a bool.
 */
using System;
using Valnonex.ServiceRepository.Contracts.DataContracts;
using Valnonex.ServiceRepository.BizLogic.Persistence;

namespace Valnonex.ServiceRepository.BizLogic.Components
{
    public interface IXamlComponentValidator : IComponentValidator
    {
        bool CanRelease(XamlComponentRecord component, Guid versionId, bool throwException = false);
        bool CanUndoRelease(Guid componentId, Guid versionId, Guid targetVersionId, bool throwException = false);
        bool CanCheckout(XamlComponentRecord component, bool throwException = false);
        bool CanCheckIn(XamlComponentRecord component, bool throwException = false);
        /// <summary>
        /// Unlike its neighbours, this check gives throwException no default value, so every caller
        /// must pass it.
        /// </summary>
        bool CanRevertToVersion(XamlComponentRecord component, Guid targetVersionId, bool throwException);
        /// <summary>
        /// These overloads narrow the base CanDeactivate and CanActivate to a loaded XAML record.
        /// </summary>
        bool CanDeactivate(XamlComponentRecord component, bool throwException = false);
        bool CanActivate(XamlComponentRecord component, bool throwException = false);
        bool CanRegisterComponent(RegisterXamlComponentInfo component, bool throwException = false);
        bool CanDelete(XamlComponentRecord component, bool throwException = false);
        bool CanDeleteVersion(XamlComponentRecord component, Guid versionId, bool throwException = false);
        bool CanCreate(RegisterXamlComponentInfo component, bool throwException = false);
        /// <summary>
        /// Besides the bool, this check hands back through the out parameter the dependency ids it
        /// found in the given XAML.
        /// </summary>
        bool CheckDependencies(string xaml, bool throwException, out Guid[] dependencies);
        bool CanRegisterVersion(XamlComponentRecord component, bool throwException = false);
        bool CanSaveChanges(UpdateXamlComponentInfo component, bool throwException = false);
        bool CanCreateVisualGroup(XamlComponentRecord component, bool throwException = false);
        /// <summary>
        /// Takes a dependency id array of the same type that CheckDependencies returns through its
        /// out parameter.
        /// </summary>
        bool CheckIntegrationContext(XamlComponent component, Guid[] dependencies, bool throwException = false);
    }
}
