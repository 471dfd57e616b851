/*
 * Each check has its own power-of-two bit, so several failures combine with | and are tested with
 * & or HasFlag. None (0) means no check failed; for example, Software | Maintenance is 10.
 */
using System;

namespace Valnonex.Contracts.LicenseManagement.DataContracts
{
    /// <summary>
    /// The checks a licence failed, as flags.
    /// </summary>
    [Flags]
    public enum LCMValidationResult
    {
        None = 0,
        NoLicense = 1,
        Software = 2,
        Oem = 4,
        Maintenance = 8,
        Evidence = 16,
        Availability = 32,
        Period = 64,
        Subscription = 128,
        LicenseModel = 256,
        SubscriptionNotAvailable = 512,
        InvalidCompanyCode = 1024,
        InvalidDeviceRestriction = 2048,
        LicensedSoftwareIsNotNonSpecificVersion = 4096,
    }
}
