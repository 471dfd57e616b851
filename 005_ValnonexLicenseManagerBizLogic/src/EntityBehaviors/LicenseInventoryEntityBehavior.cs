/*
 * Validates a license inventory record on save, keeps its derived settings and mail flags in step
 * with its dates, and passes what changed on to the license service once the save completes.
 * OnAdding or OnModifing sets _isNew. OnSaving then validates, recomputes the maintenance settings
 * and mail-sent flags, throws if any validation message was gathered, and stores the record's
 * detected changes in _usersChanges under a key built from the user id and the record id. OnSaved
 * takes that entry back out, decides whether a reinit is required and hands both to
 * ApplyChangesAsync on the ILicense service. OnGetting and OnAdding discard any entry left over
 * for the same key. Removal notifies the license manager before the base removal runs and starts
 * the deleted-license post-processing after it.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Reflection;
using Valnonex.Common;
using Valnonex.Contracts.LicenseManagement;
using Valnonex.DataLayer.Persistence;
using Valnonex.Hosting.Contracts;
using Valnonex.LicenseManager.BizLogic.Entites;
using Valnonex.LicenseManager.BizLogic.Helpers;
using Valnonex.Persistence;
using Valnonex.Persistence.Contracts;
using Valnonex.Pandora.Contracts;
using Valnonex.Resources;
using talnerex.LicenseManager.BizLogic.Common.DataContracts;
using talnerex.LicenseManager.BizLogic.Common.ServiceContracts;
using talnerex.LicenseManager.BizLogic.Components;
using talnerex.SPS.DataLayer;

namespace Valnonex.LicenseManager.BizLogic.EntityBehaviors
{
    /// <summary>
    ///     The license inventory behavior
    /// </summary>
    public class LicenseInventoryEntityBehavior : GenericEntityBehavior<LicenseInventoryRecord>
    {
        /// <summary>
        /// Type codes compared with LicenseInventoryFragment.Type in CheckPeriodDiscrepancy to pick
        /// which date rule applies; records of any other type get no period check.
        /// </summary>
        private const int MaintenanceLicenseType = 35;
        private const int UpdateLicenseType = 40;
        private const int UsageLicenseType = 50;

        protected IDependencyResolver DependencyResolver { get; private set; }
        private readonly Dictionary<string, string> _warningMessages =
            new Dictionary<string, string>();
        /// <summary>
        /// Change sets waiting between OnSaving and OnSaved, keyed by CurrentKey, so entries for
        /// the same record saved under different user ids stay apart.
        /// </summary>
        private Dictionary<string, ObjectChanges> _usersChanges = new Dictionary<string, ObjectChanges>();

        private IPandoraUserProfile _userProfile;

        [ExcludeFromCodeCoverage]
        public LicenseInventoryEntityBehavior(IDependencyResolver resolver)
        {
            this.DependencyResolver = resolver.NullArgument("dependencyResolver");
        }

        [ExcludeFromCodeCoverage]
        protected IPandoraUserProfile UserProfile => _userProfile ?? (_userProfile = DependencyResolver.Get<IPandoraUserProfile>());

        /// <summary>
        /// Set by OnAdding and cleared by OnModifing. CollectChanges reads it to skip the
        /// comparison with the old value, and IsReinitRequired reads it to rule out a reinit for
        /// new records.
        /// </summary>
        private bool _isNew;

        /// <summary>   
        /// Called when [adding].
        /// </summary>
        /// <param name="dbRecord">The database record.</param>
        /// <param name="context">The context.</param>
        public override void OnAdding(LicenseInventoryRecord dbRecord, BehaviorActionContext context)
        {
            _isNew = true;
            base.OnAdding(dbRecord, context);

            // A new record starts without any change set left under this user and id.
            _usersChanges.Remove(CurrentKey(dbRecord));
        }

        /// <summary>
        /// Called when [modifing].
        /// </summary>
        /// <param name="dbRecord">The database record.</param>
        /// <param name="context">The context.</param>
        public override void OnModifing(LicenseInventoryRecord dbRecord, BehaviorActionContext context)
        {
            _isNew = false;
            base.OnModifing(dbRecord, context);
        }

        /// <summary>
        ///  Occurs when the license inventory behavior is called on modified.
        /// </summary>
        /// <param name="dbRecord">the database record</param>
        /// <param name="context">the behavior action context</param>
        public override void OnModified(LicenseInventoryRecord dbRecord, BehaviorActionContext context)
        {
            base.OnModified(dbRecord, context);
        }

        public override void OnGetting(Guid id, DataDescriptor descriptor)
        {
            base.OnGetting(id, descriptor);

            // Reading a record drops its pending change set, so an entry from a save that never
            // reached OnSaved is not kept.
            _usersChanges.Remove(CurrentKey(id));
        }

        public override void OnSaved(LicenseInventoryRecord dbRecord, BehaviorActionContext context)
        {
            base.OnSaved(dbRecord, context);

            // The change set collected in OnSaving is handed to the license service only after the
            // base save has run.
            ApplyChanges(dbRecord, context);
        }

        public override void OnSaving(LicenseInventoryRecord dbRecord, BehaviorActionContext context)
        {
            // Validate does not throw. It appends messages to ValidationError, which is checked
            // only after the settings and mail flags below have been recalculated.
            Validate(dbRecord);
            SetDatesBySubscriptioAndMaintenance(dbRecord);
            // A null OldValue is tolerated: without an old fragment, any watched property that is
            // set on the new record counts as changed.
            RecalculateExpirationFlags(dbRecord, (LicenseInventoryRecord)context.OldValue);

            if (!string.IsNullOrWhiteSpace(dbRecord.ValidationError))
            {
                // All gathered messages are raised together, and the throw comes before
                // CollectChanges and the base save.
                throw new PandoraException(dbRecord.ValidationError);
            }

            // Must run before the base save, because ApplyChanges in OnSaved finds the change set
            // only through the entry stored here.
            CollectChanges(dbRecord, context);

            base.OnSaving(dbRecord, context);
        }

        public override void OnRemoving(
            LicenseInventoryRecord dbRecord,
            BehaviorActionContext context)
        {

            // Reports the software, the unlimited flag and the available count of the license
            // being removed before the base removal runs.
            talnerex.LicenseManager.BizLogic.Components.License.LicenseManager.Instance.ProcessDeletedLicense(
                dbRecord.LicenseInventoryFragment.Software,
                dbRecord.LicenseStateFragment.Unlimited,
                dbRecord.LicenseStateFragment.AvailableCount);


            base.OnRemoving(dbRecord, context);
        }

        public override void OnRemoved(
            LicenseInventoryRecord dbRecord,
            BehaviorActionContext context)
        {

            // Start post process for removed license
            ServiceProviderManager.GetService<ILicense>().StartPostProcessDeletedLicense();

            base.OnRemoved(dbRecord, context);
        }

        /// <summary>
        /// Reculate Expiration Flags
        /// </summary>
        /// <param name="newRecord">Current dbRecord</param>
        /// <param name="oldRecord">Old dbRecord</param>
        [ExcludeFromCodeCoverage]
        private void RecalculateExpirationFlags(LicenseInventoryRecord newRecord, LicenseInventoryRecord oldRecord)
        {
            // A change to the usage period on the inventory fragment clears ProvisionMailSent.
            if (IsAnyPropertyChanged(newRecord.LicenseInventoryFragment, oldRecord?.LicenseInventoryFragment,
                new[] { "UsageValidUntil", "UsageValidFrom" }))
            {
                newRecord.LicenseInventoryFragment.ProvisionMailSent = false;
            }

            // A change to the maintenance period clears the inventory fragment's
            // ExpirationMailSent flag.
            if (IsAnyPropertyChanged(newRecord?.LicenseMaintenanceFragment, oldRecord?.LicenseMaintenanceFragment,
                new[] { "ValidFrom", "ValidUntil" }))
            {
                newRecord.LicenseInventoryFragment.ExpirationMailSent = false;
            }

            // This rule clears a different flag, the maintenance fragment's own
            // ExpirationMailSent, and also fires when only the ExpirationMailRecipient changes.
            if (IsAnyPropertyChanged(newRecord?.LicenseMaintenanceFragment, oldRecord?.LicenseMaintenanceFragment,
                new[] { "ValidUntil", "ExpirationMailRecipient" }))
            {
                newRecord.LicenseMaintenanceFragment.ExpirationMailSent = false;
            }
        }

        /// <summary>
        /// Sets the dates by Subscriptio and Maintenance.
        /// </summary>
        /// <param name="dbRecord">The database record.</param>
        [ExcludeFromCodeCoverage]
        private void SetDatesBySubscriptioAndMaintenance(LicenseInventoryRecord dbRecord)
        {
            // Looks up the IsSubscription and IsMaintenance pickup values for this license Type;
            // false is passed to ParseBool as the fallback.
            bool isSubscription = ConvertHelper.ParseBool(PickupBroker.Instance.GetPickupValue("SPSAssetPickupLicenseType", "IsSubscription", "Value", dbRecord.LicenseInventoryFragment.Type), false);
            bool isMaintenance = ConvertHelper.ParseBool(PickupBroker.Instance.GetPickupValue("SPSAssetPickupLicenseType", "IsMaintenance", "Value", dbRecord.LicenseInventoryFragment.Type), false);
            // Settings is rebuilt from an empty value on every save, so any other bits stored
            // there are overwritten. For example, subscription true and maintenance false store
            // only SubscriptionActive.
            LicenseSettings settings = 0;

            if (isSubscription)
                settings = settings | LicenseSettings.SubscriptionActive;
            if (isMaintenance)
                settings = settings | LicenseSettings.MaintenanceActive;

            dbRecord.LicenseMaintenanceFragment.Settings = (int)settings;
        }

        /// <summary>
        /// Determines whether [is reinit required] [the specified database record].
        /// </summary>
        /// <param name="dbRecord">The database record.</param>
        /// <returns>
        /// <c>true</c> if [is reinit required] [the specified database record]; otherwise, <c>false</c>.
        /// </returns>
        [ExcludeFromCodeCoverage]
        private bool IsReinitRequired(LicenseInventoryRecord dbRecord)
        {
            // New records never require a reinit.
            if (_isNew)
                return false;

            // A reinit needs no associated contracts and no contract items. Then either both
            // invoice and order number must be empty, or the supplier must be unset. For example,
            // no contracts, invoice number set and an empty supplier gives true.
            if (dbRecord.AssetFragment.AssociatedContracts.Count() == 0 &&
                dbRecord.AssetFragment.AssociatedContractItems.Count() == 0)
            {
                if (string.IsNullOrEmpty(dbRecord.OrderFragment.InvoiceNumber) &&
                    string.IsNullOrEmpty(dbRecord.OrderFragment.OrderNumber))
                {
                    return true;
                }

                if (dbRecord.AssetFragment.Supplier == Guid.Empty)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Get a property value form objectSource by name
        /// </summary>
        /// <param name="obj">source Object</param>
        /// <param name="name">name object or property in dot notation</param>
        /// <returns>Property value, if property not found return null</returns>
        [ExcludeFromCodeCoverage]
        private object GetPropValue(object obj, string name)
        {
            // Walks a dotted path one property at a time; "A.B" reads A from obj and then B from
            // that value. It returns null as soon as an object is null or a property is missing,
            // so a missing property and a null value look the same.
            foreach (var part in name.Split('.'))
            {
                if (obj == null) { return null; }

                var type = obj.GetType();
                var info = type.GetProperty(part);
                if (info == null) { return null; }

                obj = info.GetValue(obj, null);
            }
            return obj;
        }

        /// <summary>
        /// Compare properties between of newValue and oldValue
        /// </summary>
        /// <param name="newValue">New changes DbFragment</param>
        /// <param name="oldValue">Old property value</param>
        /// <param name="properties">Properties couple in new and old value!!! </param>
        /// <returns>True the old value is difference from property value of new changes!</returns>
        [ExcludeFromCodeCoverage]
        private bool IsAnyPropertyChanged(DbFragment newValue, DbFragment oldValue, IEnumerable<string> properties)
        {
            // For each name, both values null counts as equal, exactly one null counts as changed,
            // and otherwise Equals on the boxed values decides. The first difference returns true.
            // Because a null fragment yields null values, a null old fragment makes any set new
            // value a change.
            foreach (var property in properties)
            {
                if (GetPropValue(newValue, property) == null && GetPropValue(oldValue, property) == null)
                    continue;
                if (GetPropValue(newValue, property) != null && GetPropValue(oldValue, property) == null)
                    return true;
                if (GetPropValue(newValue, property) == null && GetPropValue(oldValue, property) != null)
                    return true;
                if (!GetPropValue(newValue, property).Equals(GetPropValue(oldValue, property)))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Determines whether [has base license changed] [the specified new base license].
        /// </summary>
        /// <param name="newValue">New base licenses.</param>
        /// <param name="oldValue">Old base licenses.</param>
        /// <returns>
        ///   <c>true</c> if [is base license has changed] [the specified new base license]; otherwise, <c>false</c>.
        /// </returns>
        [ExcludeFromCodeCoverage]
        private bool BaseLicensesChanged(IEnumerable<Guid> newValue, IEnumerable<Guid> oldValue)
        {
            // The lists are compared as sets once their counts match, so duplicates matter only
            // through the count. For example, {A,A,B} against {A,B,B} has equal counts and an
            // empty symmetric difference, so it gives false.
            if (newValue == null && oldValue != null)
                return true;

            if (newValue != null && oldValue == null)
                return true;

            if (newValue == null && oldValue == null)
                return false;

            if (newValue.Count() != oldValue.Count())
                return true;

            return newValue.Except(oldValue).Union(oldValue.Except(newValue)).Any();
        }

        /// <summary>
        /// Validates the specified license inventory record.
        /// </summary>
        /// <param name="liRecord">The LicenseInventoryRecord object.</param>
        [ExcludeFromCodeCoverage]
        private void Validate(LicenseInventoryRecord liRecord)
        {
            // Each failed rule appends its message instead of stopping, so one save can report
            // several problems.
            if (string.IsNullOrEmpty(liRecord.AssetFragment.Name))
            {
                SetValidationError(liRecord, GetLocalizationString("Validation.LicenseDescription"));
            }

            // A quantity of zero is an error only when the count is not infinite. The negative
            // check below runs whatever the infinite flag is, so an infinite count of -1 still
            // adds the negative-quantity message.
            if (!liRecord.LicenseInventoryFragment.PurchasedCountInfinite && liRecord.LicenseInventoryFragment.PurchasedCount == 0)
                SetValidationError(liRecord, GetLocalizationString("Validate.UsagerightsQuantity"));

            if (liRecord.LicenseInventoryFragment.PurchasedCount < 0)
                SetValidationError(liRecord, GetLocalizationString("Validate.NegativeQuantity"));

            if (liRecord.LicenseInventoryFragment.PurchasedCountInfinite)
            {
                // For an infinite count, PurchasedCount is stored as null through the adapter.
                liRecord.LicenseInventoryFragment.Adapter.SetNullValue("PurchasedCount");
            }

            if (liRecord.LicenseInventoryFragment.LicensePool == Guid.Empty)
                SetValidationError(liRecord, GetLocalizationString("Validate.UndefinedLicensePool"));

            // Groups the reservations that are not deleted by Target; any target with more than
            // one reservation fails.
            if (liRecord.ReservartionFragments.Where(r => !r.IsDeleted).GroupBy(r => r.Target).Where(r => r.Count() > 1).Any())
            {
                SetValidationError(liRecord, GetLocalizationString("Validate.ReservationsAdded"));
            }

            CheckPeriodDiscrepancy(liRecord);
        }

        /// <summary>
        /// Checks the period discrepancy.
        /// </summary>
        /// <param name="liRecord">The li record.</param>
        [ExcludeFromCodeCoverage]
        private void CheckPeriodDiscrepancy(LicenseInventoryRecord liRecord)
        {
            // The ids of base licenses that are not deleted are gathered once for the maintenance
            // and usage checks below.
            var baseLicenses = liRecord.BaseLicenseFragments.Where(blFragment => !blFragment.IsDeleted).Select(blFragment => blFragment.BaseLicense).ToList();

            #region Wartung

            //check datum bis license + wartung für wartungslicense
            if (liRecord.LicenseInventoryFragment.Type == MaintenanceLicenseType)
            {
                if (liRecord.BaseLicenseFragments != null)
                {
                    if (baseLicenses.Count > 0)
                    {
                        // Loads ValidUntil from the maintenance class for the rows whose license
                        // id is in the base license list.
                        var baseMaintenanceStatement = FragmentRequestBase.SimpleLoad(SPSDataEngineSchemaReader.ClassGetIDFromName("SPSAssetClassLicenseMaintenance"), "ValidUntil", DataLayerHelper.BuildInCondition("T(SPSAssetClassLicense).ID", baseLicenses));
                        var baseMaintenaceUntilDates = baseMaintenanceStatement.Rows.Cast<DataRow>().Select(row => ConvertHelper.ParseDateTime(row["ValidUntil"], DateTime.MinValue));

                        // Fails when this record's maintenance ValidUntil is earlier than any base
                        // license's ValidUntil. A MinValue on either side, meaning unset or
                        // unparsable, skips that comparison.
                        if (baseMaintenaceUntilDates.Any(baseMaintenaceUntilDate => liRecord.LicenseMaintenanceFragment.ValidUntil != DateTime.MinValue && baseMaintenaceUntilDate != DateTime.MinValue && liRecord.LicenseMaintenanceFragment.ValidUntil < baseMaintenaceUntilDate))
                        {
                            SetValidationError(liRecord, GetLocalizationString("Validate.ExpirationDateRange"));
                        }
                    }
                }
            }
            #endregion
            #region Lizenz

            //check datum bis basislicense für lizenz
            if (liRecord.LicenseInventoryFragment.Type == UsageLicenseType)
            {
                if (liRecord.BaseLicenseFragments != null)
                {
                    if (baseLicenses.Count > 0)
                    {
                        // Loads the same ValidUntil column as the maintenance check, but compares
                        // it with this record's ValidFrom.
                        var baseLicenseStatement = FragmentRequestBase.SimpleLoad(SPSDataEngineSchemaReader.ClassGetIDFromName("SPSAssetClassLicenseMaintenance"), "ValidUntil", DataLayerHelper.BuildInCondition("T(SPSAssetClassLicense).ID", baseLicenses));
                        var baseLicenseUntilDates = baseLicenseStatement.Rows.Cast<DataRow>().Select(row => ConvertHelper.ParseDateTime(row["ValidUntil"], DateTime.MinValue));

                        // Fails when this record's ValidFrom is earlier than any loaded ValidUntil
                        // and both dates are set.
                        if (baseLicenseUntilDates.Any(baseLicenseUntilDate => liRecord.LicenseMaintenanceFragment.ValidFrom != DateTime.MinValue && baseLicenseUntilDate != DateTime.MinValue && liRecord.LicenseMaintenanceFragment.ValidFrom < baseLicenseUntilDate))
                        {
                            SetValidationError(liRecord, GetLocalizationString("Validate.ValidityBaseLicense"));
                        }
                    }
                }
            }
            #endregion
            #region Update

            //check datum von license für update
            if (liRecord.LicenseInventoryFragment.Type == UpdateLicenseType && liRecord.LicenseMaintenanceFragment.ValidUntil != DateTime.MinValue)
            {
                // Loads ValidFrom for the rows whose base license is this record's LicenseID.
                var updateLicenseStatement =
                    FragmentRequestBase.SimpleLoad(
                            SPSDataEngineSchemaReader.ClassGetIDFromName("SPSAssetClassLicenseMaintenance"),
                            "ValidFrom AS ValidFrom",
                            $"T(SPSAssetClassLicenseBaseLicense).BaseLicense = '{liRecord.LicenseInventoryFragment.LicenseID}'");

                var updateLicenseFromDates = updateLicenseStatement.Rows.Cast<DataRow>().Select(row => ConvertHelper.ParseDateTime(row["ValidFrom"], DateTime.MinValue));
                // Fails when any of those rows starts before this record's ValidUntil; rows whose
                // ValidFrom is MinValue are ignored.
                if (updateLicenseFromDates.Any(updateLicenseFromDate => updateLicenseFromDate != DateTime.MinValue && updateLicenseFromDate < liRecord.LicenseMaintenanceFragment.ValidUntil))
                {
                    SetValidationError(liRecord, GetLocalizationString("Validate.ValidityRenewalLicense"));
                }
            }
            #endregion
        }

        [ExcludeFromCodeCoverage]
        private void SetValidationError(LicenseInventoryRecord dbRecord, string errorString)
        {
            // Null becomes empty so that IndexOf and the append below work.
            dbRecord.ValidationError = dbRecord.ValidationError ?? string.Empty;
            string validationError = GetLocalizationString("Validation.Caption");
            errorString = " " + errorString + "!";

            // The caption is added only once. The first message gives "Caption: msg1!", and a
            // second one appends " msg2!", giving "Caption: msg1! msg2!".
            if (dbRecord.ValidationError.IndexOf(validationError, StringComparison.Ordinal) < 0)
            {
                errorString = validationError + ":" + errorString;
            }

            dbRecord.ValidationError += errorString;
        }

        [ExcludeFromCodeCoverage]
        private string GetLocalizationString(string id)
        {
            return GRM.GetString(typeof(LicenseInventoryEntityBehavior), id);
        }

        [ExcludeFromCodeCoverage]
        private void CollectChanges(LicenseInventoryRecord dbRecord, BehaviorActionContext context)
        {
            // Change detection needs the record's adapter to be a SpsDataRelationBaseAdapter whose
            // Source is an SPSObject.
            var adapter = dbRecord.Adapter as SpsDataRelationBaseAdapter<SPSObject>;
            var spsObject = adapter.Source as SPSObject;

            ObjectChanges dataChange = spsObject.DetectSPSObjectChanges();
            var key = CurrentKey(dbRecord);
            if (!_isNew)
            {
                // For an existing record, the OemComputers relation changes come from comparing
                // the old and new RestrictedOnDevices lists.
                var dbRecordOld = context.OldValue as LicenseInventoryRecord;
                dataChange.AddRelationsChanges(
                    "SPSAssetClassLicense",
                    "OemComputers",
                    dbRecordOld.LicenseInventoryFragment.RestrictedOnDevices,
                    dbRecord.LicenseInventoryFragment.RestrictedOnDevices);
            }

            // Remove before Add replaces an earlier entry for the key; Add alone would throw on a
            // duplicate.
            _usersChanges.Remove(key);
            _usersChanges.Add(key, dataChange);
        }

        [ExcludeFromCodeCoverage]
        private void ApplyChanges(LicenseInventoryRecord dbRecord, BehaviorActionContext context)
        {
            // Nothing is sent when OnSaving stored no entry, or a null one, for this user and
            // record.
            if (_usersChanges.TryGetValue(CurrentKey(dbRecord), out var changes) && changes != null)
            {
                var adapter = dbRecord.Adapter as SpsDataRelationBaseAdapter<SPSObject>;
                var spsObject = adapter.Source as SPSObject;

                // if license not in contract, pool et cetera
                bool isReinitRequired = IsReinitRequired(dbRecord);

                // The record id is copied into the change set before it is scheduled.
                changes.ObjectID = dbRecord.Id;

                // schedule for futher internal processing
                ServiceProviderManager.GetService<ILicense>().ApplyChangesAsync(changes, isReinitRequired);

                // Dropping the entry means a later OnSaved cannot send the same change set again.
                _usersChanges.Remove(CurrentKey(dbRecord));
            }
        }

        [ExcludeFromCodeCoverage]
        private string CurrentKey(Guid id) => UserProfile.UserId + id.ToString();

        [ExcludeFromCodeCoverage]
        private string CurrentKey(DbRecord record) => CurrentKey(record.Id);
    }
}
