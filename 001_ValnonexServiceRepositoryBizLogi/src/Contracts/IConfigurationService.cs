/*
 * Declares configuration queries and commands: license checks, help links, developer mode, console
 * cultures, per-object allowed actions, tab permissions, reloads of pickup tables and global
 * configuration, and invalidation of a user by id.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Valnonex.ServiceRepository.Contracts;
using Valnonex.ServiceRepository.Contracts.DataContracts;
using Valnonex.ServiceRepository.Contracts.Components.Monitoring;
using Valnonex.ServiceRepository.Contracts.Workflows;

namespace Valnonex.ServiceRepository.Contracts
{
    public interface IConfigurationService
    {
        bool IsLicensed(string productName);
        string GetHelpUrl(string lang);
        bool IsDeveloperMode();
        SupportedCultureInfo[] SupportedConsoleCultures();
        void SetUserConsoleCulture(SupportedCultureInfo culture);
        ActionTaskInfo[] GetObjectAllowedActions(Guid objectId, Guid objectTypeId);
        TabulatorSecurityInfo[] GetTabulatorPermissions(Guid[] tabulatorIds);
        void ReloadPickupTable(string pickupName);
        void ReloadGlobalConfiguration();
        void InvalidateUser(Guid id);
        /// <summary>
        /// Checks a license by certificate name, where IsLicensed takes a product name.
        /// </summary>
        bool IsLicensed2ss(string certificateName);
    }
}
