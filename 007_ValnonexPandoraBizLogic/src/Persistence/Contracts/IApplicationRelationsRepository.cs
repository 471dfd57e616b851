using System;
using System.Collections.Generic;

namespace Valnonex.Pandora.Persistence.Contracts
{
    /// <summary>The applications and the widgets they show (through their navigation items).</summary>
    public interface IApplicationRelationsRepository
    {
        /// <summary>Reads the applications and their widgets again.</summary>
        void Init();

        /// <summary>The applications by object ID, with their names.</summary>
        IDictionary<Guid, string> GetApplications();

        /// <summary>The applications whose navigation items open the widget.</summary>
        IEnumerable<Guid> GetWidgetUsedInAppsList(Guid widgetId);
    }
}
