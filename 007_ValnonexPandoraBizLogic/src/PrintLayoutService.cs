/*
 * Passes print layout lookups to the repository. The default layout is requested with a null
 * application ID, and a per-application layout with that application's ID. Nothing is cached or
 * checked here.
 */
using Valnonex.Pandora.Contracts;
using Valnonex.Pandora.Persistence.Contracts;
using System;
using System.Diagnostics;

namespace Valnonex.Pandora.BizLogic
{
    public class PrintLayoutService : IPrintLayoutService
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly IPrintLayoutRepository printLayoutRepository;

        public PrintLayoutService(IPrintLayoutRepository printLayoutRepository)
        {
            this.printLayoutRepository = printLayoutRepository;
        }

        public PrintLayoutInfo GetDefaultPrintLayout()
        {
            return printLayoutRepository.Get(null);
        }

        public PrintLayoutInfo GetPrintLayoutByApplication(Guid applicationId)
        {
            return printLayoutRepository.Get(applicationId);
        }
    }
}
