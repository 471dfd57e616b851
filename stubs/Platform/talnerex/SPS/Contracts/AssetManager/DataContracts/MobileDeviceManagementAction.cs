// Stand-in for the application platform: the remote actions a client can ask for on a mobile device.
namespace talnerex.SPS.Contracts.AssetManager.DataContracts
{
    public enum MobileDeviceManagementAction
    {
        RetrieveCurrentInfo = 0,
        Lock = 1,
        ClearPasscode = 2,
        FullWipe = 3,
        CorporateWipe = 4,
        Message = 5,
        Locate = 6,
    }
}
