/*
 * Component exception whose message is formatted with the component name, or the id when the name
 * is null. Each instance resolves a user provider from the service locator when it is constructed.
 */
using System.Collections;
using Valnonex.Hosting.Contracts.DependencyResolver;
using Valnonex.ServiceRepository.Contracts.Components;
using talnerex.SPS.Portal;

namespace Valnonex.ServiceRepository.BizLogic.Components
{
    public class ComponentSystemException : ComponentException
    {
        #region properties

        public IUserProvider UserProvider { get; set; } = ServiceLocator.Current.GetInstance<IUserProvider>();

        #endregion

        protected override IEnumerable GetMessageFormatParams()
        {
            return new[] {ComponentName ?? ComponentId.ToString()};
        }
    }
}
