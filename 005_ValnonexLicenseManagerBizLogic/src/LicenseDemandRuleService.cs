/*
 * Forwards demand rule operations to the LicenseDemandManager singleton.
 * ActivateDemandCreationAsync runs its call on the thread pool through Task.Run, while
 * ProcessDeleteDemandRule runs on the caller's thread.
 */
namespace Valnonex.LicenseManager.BizLogic
{
    using System;
    using System.Threading.Tasks;
    using talnerex.LicenseManager.BizLogic.Components.LicenseDemand;

    /// <summary>
    /// Licence demand rules, handed to the legacy demand engine.
    /// </summary>
    public class LicenseDemandRuleService : ILicenseDemandRule
    {
        public Task ActivateDemandCreationAsync(Guid ruleObjId, bool isActive) => Task.Run(() => LicenseDemandManager.Instance.ActivateDemandCreation(ruleObjId, isActive));

        public void ProcessDeleteDemandRule(Guid ruleObjId) => LicenseDemandManager.Instance.ProcessDeleteDemandRule(ruleObjId);
    }
}
