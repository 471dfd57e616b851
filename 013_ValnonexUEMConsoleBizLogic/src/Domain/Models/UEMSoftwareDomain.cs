/*
 * Describes a software package of the service store and its optional link to the matching
 * distribution server object.
 */
using System;

namespace Valnonex.UEMConsole.Domain.Models
{
    public class UEMSoftwareDomain : UEMBaseObjectDomain
    {
        public string Name { get; set; }

        public string Description { get; set; }

        public Guid? EmpirumObjectId { get; set; }

        /// <summary>
        /// Nullable, so "unknown" is told apart from false.
        /// </summary>
        public bool? InstallReady { get; set; }
    }
}
