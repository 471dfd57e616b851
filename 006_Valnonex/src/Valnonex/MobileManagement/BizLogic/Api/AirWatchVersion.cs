/*
 * Two named versions numbered from 1, so AirWatch_6_1 is 2.
 */
namespace Valnonex.MobileManagement.BizLogic.Api
{
    public enum AirWatchVersion
    {
        AirWatch_5_17 = 1,
        AirWatch_6_1
    }
}
