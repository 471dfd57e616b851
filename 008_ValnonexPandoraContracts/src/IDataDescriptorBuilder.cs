/*
 * Builds a data descriptor from a widget template, starting at a given node. It keeps cached
 * results that can be dropped for one template or refreshed for the controls.
 */
using Valnonex.Persistence.Contracts;
using System;
using System.Collections.Generic;

namespace Valnonex.Pandora.Contracts
{
    /// <summary>
    /// DataDescriptor builder. Depends of widget controls.
    /// </summary>
    public interface IDataDescriptorBuilder
    {
        DataDescriptor Build(ContentWidgetTemplateInfo template, string startNode, string alias = null, IEnumerable<string> additionalPaths = null);
        void RemoveFromCache(Guid templateId);
        void UpdateControlsCache();
    }
}
