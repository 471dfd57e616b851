/*
 * Applies the license global settings dialog to the configuration object and reacts to what it
 * changed. OnModifing works on the data set for that dialog. It stores numeric forms of network IP
 * ranges and keeps status 0 paired with status 160. OnSaving detects the changes, encrypts the
 * secrets typed in the UI into their stored attributes, and files the changes under a key made
 * from the user and the record. OnSaved reads that entry back and turns engine activations on or
 * off. This only works if OnSaving ran first for the same user and record.
 */
using Valnonex.Common;
using Valnonex.Contracts.Common.Security;
using Valnonex.DataLayer.Persistence;
using Valnonex.Engines.Contracts.Services;
using Valnonex.Pandora.Contracts;
using Valnonex.Pandora.Contracts.Dialog;
using Valnonex.Persistence;
using Valnonex.Persistence.Contracts;
using Newtonsoft.Json.Linq;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using talnerex.LicenseManager.BizLogic.Common.DataContracts;
using talnerex.LicenseManager.BizLogic.Components;
using talnerex.SPS.DataLayer;
using talnerex.SPS.Security.Cryptography;
using Valnonex.Hosting.Contracts;
using Valnonex.LicenseManager.BizLogic.Helpers;
using System.Net;
using System.Collections.Generic;

namespace Valnonex.LicenseManager.BizLogic.EntityBehaviors
{
    [ExcludeFromCodeCoverage]
    public class LicenseGlobalConfigurationEntityBehavior : GenericEntityBehavior<DbRecord>
    {
        /// <summary>
        /// Only contexts from this dialog are handled. The two activation IDs below are passed to
        /// the engine service in OnSaved.
        /// </summary>
        private readonly Guid _licenseGlobalSettingsDialogId = new Guid("89e2f801-6513-c3ef-040e-08d500bea7e8");
        private readonly Guid _runReconciliationWorkflowAtivationId = new Guid("e21c6c2c-cc4f-ce02-0daf-08d7635be0d5");
        private readonly Guid _remoteUsageConfigManagerAtivationId = new Guid("4bc20223-fec1-e111-15aa-70f1a151ae71");

        protected IDependencyResolver _dependencyResolver { get; private set; }

        /// <summary>
        /// Resolved on first use and then cached. It supplies the user ID that goes into the change
        /// keys.
        /// </summary>
        protected IPandoraUserProfile UserProfile
        {
            get { return (this._userProfile ?? (this._userProfile = _dependencyResolver.Get<IPandoraUserProfile>())); }
        }

        private IPandoraUserProfile _userProfile;
        /// <summary>
        /// Passes detected changes from OnSaving to OnSaved. It is shared by all calls to this
        /// instance, so every access is locked.
        /// </summary>
        private Dictionary<string, ObjectChanges> _usersChanges = new Dictionary<string, ObjectChanges>();

        public LicenseGlobalConfigurationEntityBehavior(IDependencyResolver dependencyResolver)
        {
            _dependencyResolver = Valnonex.Common.Guard.NullArgument(dependencyResolver, "dependencyResolver");
        }

        public override void OnModifing(DbRecord dbRecord, BehaviorActionContext context)
        {
            var dialogContext = context as DialogActionContext;
            if (dialogContext != null && dialogContext.DialogId == _licenseGlobalSettingsDialogId)
            {
                // Assumes the record's adapter wraps an SPSObject. Otherwise these casts produce
                // null.
                var dataRelationAdapter = dbRecord.Adapter as SpsDataRelationBaseAdapter<SPSObject>;
                var obj = dataRelationAdapter.Source as SPSObject;

                var networkRowTable = obj.ObjectDataSet.Tables["SPSGlobalConfigurationClassNetworkSettings"];
                if (networkRowTable != null)
                {
                    foreach (System.Data.DataRow row in networkRowTable.Rows)
                    {
                        // Only added or modified rows are recomputed. Unchanged rows keep the
                        // numbers they already have.
                        if (row.RowState == System.Data.DataRowState.Modified || row.RowState == System.Data.DataRowState.Added)
                        {
                            row["StartIPAddressNum"] = ConvertIPAddressToNum(ConvertHelper.ParseString(row["StartIPAddress"], "0.0.0.0"));
                            row["EndIPAddressNum"] = ConvertIPAddressToNum(ConvertHelper.ParseString(row["EndIPAddress"], "255.255.255.255"));
                        }
                    }
                }
                
                var managementTable = obj.ObjectDataSet.Tables["SPSGlobalConfigurationClassLicenseManagement"];
                if (managementTable != null)
                {
                    // Only the first row of the license management table is read and rewritten.
                    var licenseManagementRow = managementTable.Rows[0];
                    string relevantForSoftwareStatuses = ConvertHelper.ParseString(licenseManagementRow["RelevantForSoftwareStatuses"], string.Empty);
                    if (!string.IsNullOrWhiteSpace(relevantForSoftwareStatuses))
                    {
                        List<int> statusList = ParseStringData(relevantForSoftwareStatuses);
                        // Keeps 0 in the list exactly when 160 is there. For example, "160,5"
                        // becomes "160,5,0" and "0,5" becomes "5". Duplicates are already removed
                        // by ParseStringData.
                        if (statusList.Contains(160) && !statusList.Contains(0))
                        {
                            statusList.Add(0);
                        }
                        else if (!statusList.Contains(160) && statusList.Contains(0))
                        {
                            statusList.Remove(0);
                        }
                        licenseManagementRow["RelevantForSoftwareStatuses"] = string.Join(",", statusList);
                    }
                }
                
            }
            base.OnModifing(dbRecord, context);
        }


        public override void OnSaving(DbRecord dbRecord, BehaviorActionContext context)
        {
            var dialogContext = context as DialogActionContext;
            if (dialogContext != null && dialogContext.DialogId == _licenseGlobalSettingsDialogId)
            {
                var dataRelationAdapter = dbRecord.Adapter as SpsDataRelationBaseAdapter<SPSObject>;
                var obj = dataRelationAdapter.Source as SPSObject;

                // Changes are detected before the encrypted values are written. Because of that,
                // the snapshot does not include those two assignments.
                var objectChanges = DataLayerHelper.DetectSPSObjectChanges(obj);

                string changesKey = CurrentKey(dbRecord);

                string encryptedValue;
                // If the UI field is missing or empty, Encrypt returns false and the stored value
                // stays as it was.
                if (Encrypt(dialogContext, "RemoteUsageNetworkPasswordUI", out encryptedValue))
                {
                    obj["SPSGlobalConfigurationClassLicenseManagement"]["RemoteUsageNetworkCredentialsPassword"] = encryptedValue;
                }

                if (Encrypt(dialogContext, "RemoteUsageAPITokenUI", out encryptedValue))
                {
                    obj["SPSGlobalConfigurationClassLicenseManagement"]["RemoteUsageAPIToken"] = encryptedValue;
                }
                lock (_usersChanges)
                {
                    // Removing and then adding replaces an older entry from an earlier save by the
                    // same user on the same record.
                    _usersChanges.Remove(changesKey);
                    _usersChanges.Add(changesKey, objectChanges);
                }
            }
            base.OnSaving(dbRecord, context);
        }

        public override void OnSaved(DbRecord dbRecord, BehaviorActionContext context)
        {
            ObjectChanges changes = null;
            bool found;
            lock (_usersChanges)
            {
                found = _usersChanges.TryGetValue(CurrentKey(dbRecord), out changes);
            }
            if (found && changes != null &&
                changes.Classes.ContainsKey("SPSGlobalConfigurationClassLicenseManagement"))
            {
                ClassChanges settingsChanges = changes.Classes["SPSGlobalConfigurationClassLicenseManagement"];
                // A change to any attribute whose name starts with RemoteUsage triggers one
                // activation. This includes the encrypted credentials.
                bool anyRemoteUsageChanges = settingsChanges.Changes.Keys.Any(k => k.StartsWith("RemoteUsage"));
                if (anyRemoteUsageChanges)
                {
                    _dependencyResolver.Get<IEngineService>().Activate(_remoteUsageConfigManagerAtivationId);
                }

                if (settingsChanges.Changes.ContainsKey("UseComplianceReconciliationWorkflow"))
                {
                    // The new value decides the direction. True enables the reconciliation
                    // workflow activations, and anything else disables them.
                    if (ConvertHelper.ParseBool(settingsChanges.Changes["UseComplianceReconciliationWorkflow"].NewValue))
                    {
                        _dependencyResolver.Get<IEngineService>().EnableActivations(_runReconciliationWorkflowAtivationId);
                    }
                    else
                    {
                        _dependencyResolver.Get<IEngineService>().DisableActivations(_runReconciliationWorkflowAtivationId);
                    }
                }

                // The entry is cleared only on this branch. Otherwise it stays until the next
                // OnSaving for the same user and record replaces it.
                lock (_usersChanges)
                {
                    _usersChanges.Remove(CurrentKey(dbRecord));
                }
            }
            base.OnSaved(dbRecord, context);
        }

        private static int ConvertIPAddressToNum(string address)
        {
            return BitConverter.ToInt32(Enumerable.Reverse(IPAddress.Parse(address).GetAddressBytes()).ToArray(), 0);
        }

        /// <summary>
        /// The key is the user ID text followed directly by the record ID text. This keeps the
        /// saves of different users on the same record apart.
        /// </summary>
        private string CurrentKey(Guid id)
        {
            return UserProfile.UserId.ToString() + id.ToString();
        }

        private string CurrentKey(DbRecord record)
        {
            return CurrentKey(record.Id);
        }

        private bool Encrypt(DialogActionContext dialogContext, string attrName, out string encryptedValue)
        {
            bool res = false;
            encryptedValue = null;
            // A plain substring test on the raw JSON runs first, so nothing is parsed unless the
            // name appears somewhere in the text.
            if(dialogContext.RawData != null && dialogContext.RawData.Contains(attrName))
            {
                string value = JObject.Parse(dialogContext.RawData)?[attrName].ToString();
                if (!string.IsNullOrEmpty(value))
                {
                    string key = "<ENCRYPTION_KEY>";
                    SymmetricCryptographer cryptographer = new SymmetricCryptographer(key);
                    encryptedValue = cryptographer.Encrypt(value);
                    res = true;
                }
            }

            return res;
        }

        /// <summary>
        /// Splits on commas and keeps each integer once, in the order it first appears. Empty or
        /// non-numeric parts are skipped. For example, "160, 5,x,5" gives [160, 5].
        /// </summary>
        private List<int> ParseStringData(string values)
        {
            if (string.IsNullOrWhiteSpace(values))
            {
                return new List<int>();
            }
            string[] stringValues = values.Split(',');
            List<int> newIntValue = new List<int>();
            foreach (string stageString in stringValues)
            {
                int stage;
                if (!string.IsNullOrEmpty(stageString) && int.TryParse(stageString, out stage))
                {
                    if (!newIntValue.Contains(stage))
                    {
                        newIntValue.Add(stage);
                    }
                }
            }

            return newIntValue;
        }
    }
}
