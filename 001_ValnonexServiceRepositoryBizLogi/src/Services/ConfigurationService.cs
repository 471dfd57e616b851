/*
 * Answers licensing, help-link, developer-mode and console-culture queries and triggers
 * configuration and pickup-table reloads. Each call delegates to a global singleton: the license
 * provider, the help URL helper, the global configuration provider, the user profile manager or
 * the pickup broker. The class holds no state of its own. Several members return fixed results or
 * do nothing instead of querying anything.
 */
using Valnonex.Resources;
using talnerex.SPS.BizLayer.Client;
using talnerex.SPS.Licensing;
using talnerex.SPS.Utility.GlobalConfiguration;
using talnerex.SPS.Utility.HelpConfiguration;

using Valnonex.ServiceRepository.Contracts;
using Valnonex.ServiceRepository.Contracts.DataContracts;
using Valnonex.ServiceRepository.Common;

namespace Valnonex.ServiceRepository.BizLogic.Services
{
    using System;
    using System.Linq;
    using Valnonex.Contracts.Platform.Globalization;
    using Valnonex.BizLogic.Common.UserProfile;

    public class ConfigurationService : IConfigurationService
    {

        #region IConfigurationService Members

        public bool IsLicensed(string productName)
        {
            return Provider.Instance.IsLicensed(productName);
        }

        public string GetHelpUrl(string lang)
        {
            return HelpConfigurationUrlHelper.GetWorkflowDesignerManualUrl(lang);
        }

        public bool IsDeveloperMode()
        {
            return GlobalConfigurationProvider.Instance.GlobalConfiguration.IsDeveloperMode;
        }

        public SupportedCultureInfo[] SupportedConsoleCultures()
        {
            // Builds one entry per console language. IsDefault is true only when a default culture
            // with a language is configured and its LCID matches; for example, with default LCID
            // 1033, entries 1033 and 1031 give true and false. The null checks keep a missing
            // default from throwing.
            return GlobalConfigurationProvider.Instance.GlobalConfiguration.CultureConfiguration.ConsoleSupportLanguages.ToList().ConvertAll(a =>
                new SupportedCultureInfo
                {
                    Id = a.ID,
                    Image = a.FlagImagePath,
                    IsDefault = GlobalConfigurationProvider.Instance.GlobalConfiguration.CultureConfiguration.DefaultCulture != null
                        && GlobalConfigurationProvider.Instance.GlobalConfiguration.CultureConfiguration.DefaultCulture.Language != null
                        && GlobalConfigurationProvider.Instance.GlobalConfiguration.CultureConfiguration.DefaultCulture.Language.LCID == a.Language.LCID,
                    LCID = a.Language.LCID,
                    Name = a.Name,
                    TwoLetterISOName = a.Language.TwoLetterISOLanguageName,
                    CultureString = a.Culture.Name,
                }).ToArray();
        }

        public void SetUserConsoleCulture(SupportedCultureInfo culture)
        {
            // Only the Id of the supplied culture is used.
            UserProfileManager.Instance.ChangeUserLanguage(culture.Id);
        }

        public ActionTaskInfo[] GetObjectAllowedActions(Guid objectId, Guid objectTypeId)
        {
            // This member throws for every input.
            throw new NotSupportedException();
        }

        public TabulatorSecurityInfo[] GetTabulatorPermissions(Guid[] tabulatorIds)
        {
            // A null or empty array is rejected before any result is built.
            if (tabulatorIds == null || tabulatorIds.Length == 0)
            {
                throw new ArgumentException("tabulatorIds are not defined");
            }

            // Each id yields one entry with IsAllowed set to false, keeping input order and any
            // duplicate ids.
            var result = tabulatorIds.Select(tabulatorId => new TabulatorSecurityInfo
            {
                Id = tabulatorId,
                IsAllowed = false,
            }).ToArray();

            return result;
        }

        public void ReloadPickupTable(string pickupName) {
            // The named pickup table is reloaded through the pickup broker singleton.
            talnerex.SPS.DataLayer.PickupBroker.Instance.ReloadPickupTable(pickupName);
        }

        public void ReloadGlobalConfiguration()
        {
            // Settings are reloaded on the shared configuration provider, so later reads, such as
            // IsDeveloperMode, see the new values.
            GlobalConfigurationProvider.Instance.ReloadSettings();
        }

        /// <summary>
        /// The id is ignored and nothing happens.
        /// </summary>
        public void InvalidateUser(Guid id)
        {
            
        }

        public bool IsLicensed2ss(string certificateName)
        {
            // Returns true whatever certificate name is given.
            return true;
        }

        #endregion
    }
}
