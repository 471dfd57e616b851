namespace Valnonex.LicenseManager.BizLogic
{
    using System;
    using System.Threading.Tasks;

    /// <summary>
    /// Licence demand rules: switching a rule's demand creation on or off and cleaning up after a deleted rule.
    /// </summary>
    public interface ILicenseDemandRule
    {
        Task ActivateDemandCreationAsync(Guid ruleObjId, bool isActive);
        void ProcessDeleteDemandRule(Guid ruleObjId);
    }
}
