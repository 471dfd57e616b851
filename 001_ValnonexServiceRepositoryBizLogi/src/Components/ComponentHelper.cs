/*
 * Provides an extension that fetches a component's version by id and turns a missing version into
 * an exception.
 */
using System;

namespace Valnonex.ServiceRepository.BizLogic.Components
{
    internal static class ComponentHelper
    {
        /// <summary>
        /// A null component gives ArgumentNullException, and an unknown versionId gives
        /// VersionNotFoundException carrying both ids, so callers never receive null.
        /// </summary>
        public static Persistence.XamlComponentVersionRecord GetAndCheckVersion(this Persistence.XamlComponentRecord component, Guid versionId)
        {
            if (component == null)
            {
                throw new ArgumentNullException("component");
            }
            var version = component.GetVersion(versionId);
            if (version == null)
            {
                throw new VersionNotFoundException { ComponentId = component.Id, VersionId = versionId };
            }
            return version;
        }
    }
}
