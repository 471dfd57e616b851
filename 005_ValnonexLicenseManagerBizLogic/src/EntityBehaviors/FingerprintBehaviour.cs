/*
 * Handles deletion of fingerprint records. Each time a record is removed, it asks the license
 * demand service to remove invalid demands, then lets the base behavior finish the removal.
 */
using Valnonex.Hosting.Contracts;
using Valnonex.LicenseManager.BizLogic.Entites;
using Valnonex.LicenseManager.BizLogic.Helpers;
using talnerex.LicenseManager.BizLogic.Common.ServiceContracts;
using Valnonex.Persistence;
using Valnonex.Persistence.Contracts;

namespace Valnonex.LicenseManager.BizLogic.EntityBehaviors
{
    public class FingerprintBehaviour : GenericEntityBehavior<FingerprintRecord>
    {
        protected IDependencyResolver DependencyResolver { get; private set; }

        public FingerprintBehaviour(IDependencyResolver dependencyResolver)
        {
            DependencyResolver = Valnonex.Common.Guard.NullArgument(dependencyResolver, "dependencyResolver");
        }

        public override void OnRemoved(FingerprintRecord dbRecord, BehaviorActionContext context)
        {
            // The service is looked up through ServiceProviderManager on every removal. The
            // injected resolver is not used for it.
            ServiceProviderManager.GetService<ILicenseDemand>().RemoveInvalidDemandsAsync();
            base.OnRemoved(dbRecord, context);
        }
    }
}
