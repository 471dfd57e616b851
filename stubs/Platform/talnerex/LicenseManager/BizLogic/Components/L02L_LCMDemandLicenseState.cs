// Stand-in for the application platform: the legacy licence-management engine's licence states of a demand.
namespace talnerex.LicenseManager.BizLogic.Components
{
    public enum L02L_LCMDemandLicenseState
    {
        L02L_LCMDemandLicenseState_DemandTask = 1,
        L02L_LCMDemandLicenseState_ManualLicenseAssignment = 2,
        L02L_LCMDemandLicenseState_OptimizationProposal = 3,
        L02L_LCMDemandLicenseState_LicenseAssigned = 4,
        L02L_LCMDemandLicenseState_AssetAlreadyAssigned = 5,
    }
}
