/*
 * Names the software and targets to register licence demands for. Both are Guid lists that start
 * empty, and an array form of the software IDs stays null unless set.
 */
using System;
using System.Collections.Generic;

namespace Valnonex.Contracts.LicenseManagement.DataContracts
{
    /// <summary>
    /// Licence demands to register.
    /// </summary>
    public class RegisterDemandsInfo
    {
        public List<Guid> SoftwareIDs { get; set; } = new List<Guid>();
        public Guid[] SoftwareIdsArray { get; set; }
        public List<Guid> TargetIDs { get; set; } = new List<Guid>();
    }
}
