// Stand-in for the application platform: runs a block under the culture the workflow engine uses, then restores the caller's.
using System;
using System.Globalization;
using System.Threading;

namespace Valnonex.BizLogic.Common.Contexts
{
    public sealed class WorkflowSystemCultureContext : IDisposable
    {
        private readonly CultureInfo _culture;
        private readonly CultureInfo _uiCulture;

        public WorkflowSystemCultureContext()
        {
            _culture = Thread.CurrentThread.CurrentCulture;
            _uiCulture = Thread.CurrentThread.CurrentUICulture;
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            Thread.CurrentThread.CurrentUICulture = CultureInfo.InvariantCulture;
        }

        public void Dispose()
        {
            Thread.CurrentThread.CurrentCulture = _culture;
            Thread.CurrentThread.CurrentUICulture = _uiCulture;
        }
    }
}
