/*
 * Returns the print layout, either the default one or the one for an application.
 */
using System;

namespace Valnonex.Pandora.Contracts
{
    public interface IPrintLayoutService
    {
        PrintLayoutInfo GetDefaultPrintLayout();
        PrintLayoutInfo GetPrintLayoutByApplication(Guid applicationId);
    }
}
