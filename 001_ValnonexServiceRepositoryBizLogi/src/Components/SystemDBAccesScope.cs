/*
 * Temporarily replaces the thread principal with a SYSTEM identity and opens a business-logic
 * security context for a using block; Dispose disposes the context and restores the saved
 * principal.
 */
using System;
using System.Security.Principal;
using System.Threading;
using talnerex.SPS.Security;

namespace Valnonex.ServiceRepository.BizLogic.Components
{
	class SystemDbAccesScope : IDisposable
	{
		public SystemDbAccesScope()
		{
			ThreadPrincipal = Thread.CurrentPrincipal;

			SecurityContext = new SpsBizLogicSecurityContext();
			Thread.CurrentPrincipal = new SpsPrincipal(new SpsIdentity("SYSTEM", Guid.Empty, Guid.Empty, Guid.Empty, Guid.Empty), new[] { "c94b9fd8-f594-4720-97b2-99a0edbfc7aa" });
		}


		private IPrincipal ThreadPrincipal { get; set; }

		private SpsBizLogicSecurityContext SecurityContext { get; set; }


		public void Dispose()
		{
			// Clearing ThreadPrincipal after restoring makes a second Dispose do nothing.
			if (ThreadPrincipal != null)
			{
				SecurityContext.Dispose();

				Thread.CurrentPrincipal = ThreadPrincipal;
				ThreadPrincipal = null;
			}
		}
	}
}
