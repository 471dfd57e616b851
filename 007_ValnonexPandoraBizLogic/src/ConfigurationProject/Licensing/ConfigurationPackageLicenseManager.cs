/*
 * Marks configuration packages in the database as licensed or not, based on the license expression
 * stored with each package. The constructor starts a one-shot timer. When it fires, the timer
 * resolves the license provider, runs Init once and then subscribes Init to the provider's change
 * event, so every later license change checks all packages again. Init reads each package row
 * whose RequiredLicenses value is not empty, evaluates the expression, and writes LicensingStatus
 * through UpdateStatus when the stored value differs.
 */
using System;
using System.Data;
using System.Linq;
using Valnonex.Common;
using Valnonex.Contracts.Common;
using Valnonex.Contracts.Platform.Licensing;
using Valnonex.Hosting.Contracts;
using Valnonex.Persistence.Contracts;
using talnerex.SPS.DataLayer;
using talnerex.SPS.DataLayer.Command;
using talnerex.SPS.DataLayer.Schema;

namespace Valnonex.Pandora.BizLogic.ConfigurationProject.Licensing
{
    internal class ConfigurationPackageLicenseManager
    {
        private readonly ILog _log;
        private readonly IDependencyResolver _resolver;
        /// <summary>
        /// A due time of 2000 ms with period -1 makes the timer fire once; Callback clears the
        /// field afterwards.
        /// </summary>
        private System.Threading.Timer _timerDelay;
        /// <summary>
        /// Assigned only in Callback, and Init uses it to evaluate rows, so it must be set before
        /// any package row is checked.
        /// </summary>
        private ILicenseProvider _licenseProvider;

        public ConfigurationPackageLicenseManager(ILog log, IDependencyResolver resolver)
        {
            _log = log;
            _resolver = resolver;
            //timer should initiate only after IHost is initialized
            _timerDelay = new System.Threading.Timer(Callback, null, 2000, -1);
        }

        private void Callback(object state)
        {
            _licenseProvider = _resolver.Get<ILicenseProvider>();
            _timerDelay = null;
            // The first check runs before the subscription, so the initial status is written even
            // if no change event ever fires.
            Init();
            _licenseProvider.OnChange += Init;
        }
        public void Init()
        {
            _log.Info("Checking Configuration package licensing");
            try
            {
                var dbProvider = _resolver.Get<IDbProvider>();
                using (_resolver.Get<IBizLogicSecurityContext>())
                {
                    var configPackages = dbProvider.GetData("PDRConfigurationPackageClassBase", "ID, RequiredLicenses, LicensingStatus",
                        "RequiredLicenses is not null and RequiredLicenses <> ''");

                    foreach (DataRow configRow in configPackages.Rows)
                    {
                        var requiredLicenses = ConvertHelper.ParseString(configRow["RequiredLicenses"], "EMPTY");
                        var id = ConvertHelper.ParseGuid(configRow["ID"], Guid.Empty);
                        var status = ConvertHelper.ParseInt(configRow["LicensingStatus"], 0);
                        var licensed = false;
                        // The expression is an OR of AND groups: '|' separates alternatives, and
                        // '&' or ',' separates licenses that must all be present. For example,
                        // "A&B|C" counts as licensed when A and B are both licensed, or when C is.
                        foreach (var licenseExpressionOR in requiredLicenses.Split('|'))
                        {
                            //match all for AND licenses
                            if (licenseExpressionOR.Trim().Split('&', ',').All(a => _licenseProvider.IsLicensed(a.Trim())))
                            {
                                // as soon as we find at least one license package where all requirements(AND) are met, we set it to true and end any further lookup
                                licensed = true;
                                break;
                            }
                        }

                        // this is to lower traffic with update querys... only do update if status actually changes and save time polling DB.
                        if (licensed && status != 1)
                        {
                            //active;
                            UpdateStatus(id, 1);
                        }
                        else if (!licensed && status != 2)
                        {
                            //Deactivated;
                            UpdateStatus(id, 2);
                        }
                    }
                }
            }
            catch (SPSDataEngineException)
            {
                // Nothing is scheduled here to try again; the next call of Init, such as one from
                // the provider's change event, checks again.
                _log.Debug("Data Layer have not yet intialized! Going to retry initialization...");
            }
            catch (Exception exc)
            {
                _log.Error("Error Checking Configuration package licensing", exc);
            }
        }

        private void UpdateStatus(Guid connectorObjId, int state)
        {
            // Writes the new status to the row whose ID matches, looking up the class id by its
            // name on each call.
            var updateQuery = new UpdateQueryCommand(SPSDataEngineSchemaReader.ClassGetIDFromName("PDRConfigurationPackageClassBase"),
                "LicensingStatus", state + " As LicensingStatus", string.Format("ID = '{0}'", connectorObjId));
            updateQuery.Execute();
        }
    }
}
