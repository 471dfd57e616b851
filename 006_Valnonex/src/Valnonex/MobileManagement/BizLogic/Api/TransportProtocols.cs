/*
 * Two protocol choices; Http is 0, so it is the default.
 */
namespace Valnonex.MobileManagement.BizLogic.Api
{
    public enum TransportProtocols
    {
        Http = 0,
        Https
    }
}
