/*
 * A [Flags] set with one bit per reason, so Expired | Duplicated is 0b1000100, which is 68, and
 * None is 0.
 */
using System;
namespace Valnonex.Pandora.Contracts.Licensing
{
    [Flags]
    public enum LicenseCertificateInvalidTypes
    {
        None = 0b0,
        Corrupted = 0b1,
        NotSigned = 0b10,
        Expired = 0b100,
        ExceededLimit = 0b1000,
        ExpiredInSoon = 0b10000,
        ExceededLimitInSoon = 0b100000,
        Duplicated = 0b1000000,
    }
}
