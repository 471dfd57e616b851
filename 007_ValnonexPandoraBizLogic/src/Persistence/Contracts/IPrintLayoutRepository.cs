using System;
using Valnonex.Pandora.Contracts;

namespace Valnonex.Pandora.Persistence.Contracts
{
    /// <summary>Stored print layouts (PDRPrintLayoutType).</summary>
    public interface IPrintLayoutRepository
    {
        /// <summary>The layout of an application; null: the default layout. An application without one gets the default layout.</summary>
        PrintLayoutInfo Get(Guid? applicationId);
    }
}
